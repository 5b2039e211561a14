/*
 * Loads the building prefabs named in BuildingPaths, then places at most one randomly chosen
 * building in each distance-map cell whose track distance lies between the theme's
 * StartZoneDistance and 60 short of GoalDistance. Scatter fills buildingPrefabs and buildingBounds
 * as parallel lists, so the same index picks a prefab and its mesh bounds, and ScatterInBound
 * depends on both being filled first. Each placement checks the shared quadtree for overlap,
 * reserves its footprint there, applies the theme's building material and parents the instance
 * under the track node for that cell's distance. BuildingPaths must be set before Scatter runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Brivavel
{
	
/// <summary>
/// TrackBuildingScatter
/// </summary>
public class TrackBuildingScatter {
	protected TrackData trackData;
	protected TrackThemeBase trackTheme;
	protected TrackQuadTree quadtree;
	protected TrackDistanceMap distanceMap;
	protected ITrackNodeAccess nodeAccess;
	protected float cellSize;
	
	public string[] BuildingPaths { get; set; }
	protected IList<GameObject> buildingPrefabs;
	protected IList<Bounds> buildingBounds;
	public float BaseElevation;
	public float RandomElevationRange;

	private Material buildingMaterial;
	
	private float treeRadius = 40.0f;
	private float treeTestRadius = 50.0f;
	
	public TrackBuildingScatter(TrackData data,
	                           TrackThemeBase theme,
	                           ITrackNodeAccess na, 
	                           TrackQuadTree quadtree,
	                           TrackDistanceMap dm)
	{
		trackData = data;
		trackTheme = theme;
		this.nodeAccess = na;
		this.quadtree = quadtree;
		distanceMap = dm;
		// Copied once here, so a later change to the theme's cell size does not reach this
		// instance.
		cellSize = theme.DistanceMapCellSize;
		string mat = theme.Variation.BuildingMaterial;

		// A null result is allowed: ApplyVariation then leaves every instance with its prefab
		// materials.
		buildingMaterial = ResourceManager.Instance.Load(mat) as Material;
	}
	
	public void Scatter()
	{
		// Rebuilt on each call, so a second Scatter reloads the prefabs instead of appending
		// duplicates.
		buildingPrefabs = new List<GameObject>();
		buildingBounds = new List<Bounds>();
	
		foreach (string path in BuildingPaths)
		{
			GameObject prefab = ResourceManager.Instance.Load(path) as GameObject;
			if (prefab == null)
				continue;
			
			if(ResourceManager.Instance != null && ResourceManager.IsLoadFromBundle)
			{
				if (prefab is GameObject)
					Utility.ReassignShaderUseSharedMaterial(prefab);
			}
			
			
			buildingPrefabs.Add(prefab);
			MeshFilter mf = prefab.GetComponent<MeshFilter>();
			// Added right after the prefab so the two lists keep matching indices.
			buildingBounds.Add(mf.sharedMesh.bounds);
		}
		
		IList<TrackDistanceMap.Cell> cells = distanceMap.GetCells(60, 140);
		
		foreach (TrackDistanceMap.Cell cell in cells)
		{
			float dist = cell.trackDistance;
			
			// Cells before the start zone, or within 60 of the goal, get no building.
			if (dist < trackTheme.StartZoneDistance ||
			    dist > trackData.GoalDistance - 60.0f)
				continue;
			
			ScatterInBound(cell.bound, cell.trackDistance);
		}
		
	}
	
	private void ScatterInBound(Bounds bnd, float trackDistance)
	{	
		// The loop body runs exactly once, and continue abandons the cell after a single failed
		// attempt.
		for (int i = 0; i < 1; ++i)
		{
			int index = Random.Range(0, buildingPrefabs.Count);
			
			Vector3 size = buildingBounds[index].size;
			
			// Keeps x within half the building's width of the cell centre: centre 100 and size.x
			// 20 give x in 90 to 110.
			float x = Random.Range(0.0f, 1.0f) * size.x + (bnd.center.x - size.x * 0.5f);
			float z = Random.Range(0.0f, 1.0f) * size.z + (bnd.center.z - size.z * 0.5f);
			
			// The test square spans the full size on each side, twice the building's extent:
			// size.x 20 tests x-20 to x+20.
			Vector3[] testBoundPoints = new Vector3[] {
				new Vector3(x - size.x, 0, z - size.z),
				new Vector3(x + size.x, 0, z - size.z),
				new Vector3(x + size.x, 0, z + size.z),
				new Vector3(x - size.x, 0, z + size.z)
			};
			
			if (quadtree.IntersectionTest(testBoundPoints))
				continue;
			
			// Reserves the same square, with the corners listed in row order rather than around
			// the loop.
			Vector3[] boundPoints = new Vector3[] {
				new Vector3(x - size.x, 0, z - size.z),
				new Vector3(x + size.x, 0, z - size.z),
				new Vector3(x - size.x, 0, z + size.z),
				new Vector3(x + size.x, 0, z + size.z)
			};
			
			quadtree.Insert(new TrackQuadQTNode(boundPoints));
			
			GameObject prefab = buildingPrefabs[index];
			GameObject tr = GameObject.Instantiate(prefab) as GameObject;

			ApplyVariation(tr);
			tr.name = "Building";
			tr.layer = LayerMask.NameToLayer("OcclusionCullee");
			Transform treetrans = tr.transform;
			// Final height is -0.45 plus BaseElevation plus a random 0 to RandomElevationRange
			// lift.
			treetrans.position = new Vector3(x, -0.45f, z) + Vector3.up * (BaseElevation + Random.Range(0.0f, RandomElevationRange));
			treetrans.localScale = Vector3.one * 1.5f;

			var node = nodeAccess.GetNode(trackDistance);
			tr.transform.parent = node.transform;
		}
	}
	
	private void ApplyVariation(GameObject GO)
	{
		if (buildingMaterial == null)
			return;		
		
		// The array is edited locally and takes effect only when assigned back below.
		Material[] mats = GO.renderer.sharedMaterials;
		bool isModfied = false;
		
		for (int i = 0, numMat = mats.Length; i < numMat; i++)
		{
			Material m = mats[i];
			
			if (m != null)
			{
				// Only slots using one of these two shader names are swapped; all other materials
				// stay as they are.
				if (m.shader.name == "DEngine Car2/ReflectiveBuilding" || m.shader.name == "DEngine Car2/ReflectiveBuilding HW")
				{
					mats[i] = buildingMaterial;
					isModfied = true;
				}
			}
		}
		
		if (isModfied)
			GO.renderer.sharedMaterials = mats;
	}
}
}
