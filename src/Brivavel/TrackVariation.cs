using UnityEngine;

namespace Brivavel
{
	/// <summary>
	/// TrackVariation
	/// </summary>
	public class TrackVariation
	{
		public int Index;
		
		// road
		public string RoadMaterial;
		
		// off-road
		public string OffRoadMaterial;
		
		// road guard
		public string RoadGuardMaterial;
		
		// wall
		public string WallMaterial;
		
		// drift line
		public string DriftLineMaterial;
		
		// terrain
		public string TerrainMaterial;
		
		// skybox
		public string SkyboxMaterial;
		public string SkyboxReflectionMaterial;
		public Color SkyboxColor;

		// building
		public string BuildingMaterial;
		
		// start and end
		public string[] StartingZonePrefab;
		public string[] EndingZonePrefab;
	}
}
