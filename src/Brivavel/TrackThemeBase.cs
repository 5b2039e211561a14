/*
 * Abstract description of a track theme that builders and scatterers read for road dimensions,
 * materials, lighting and decoration. Subclasses must supply every abstract member; virtual
 * members carry defaults. The material-name properties read from Variation, which returns null by
 * default, so a theme that keeps those defaults must override Variation with a non-null value.
 */
using UnityEngine;

namespace Brivavel
{
public abstract class TrackThemeBase
{
	/// <summary>
	/// Public fields set from outside; the theme itself does not fill them.
	/// </summary>
	public TrackWeldingPoint StartZoneWeldingPoint;
	public TrackWeldingPoint EndZoneWeldingPoint;
	
	// core properties
	public abstract TrackRoadMeshType RoadType { get; }
	
	// road properties
	public abstract float RoadWidth { get; }	
	public abstract float RoadLeft { get; }		// road width for left side from the center.
	public abstract float RoadRight { get; }	// road width for right side from the center.
	/// <summary>
	/// TrackBuildingScatter caches this value at construction.
	/// </summary>
	public virtual float DistanceMapCellSize { get { return 10.0f; } }
	public virtual float ExtendRoadWidth { get { return 0.0f; } }				
	public virtual float RoadBias { get { return 0.1f; } }							// how high road should be from point.
	/// <summary>
	/// Half of this width is added to the simple wall's side offset.
	/// </summary>
	public abstract float RoadBlockWidth { get; }								// blocker wall width

	// off road properties
	public virtual float OffRoadWidth { get { return 40.0f; } }
	public virtual float OffRoadHeight { get { return 0.1f; } }
	
	// appearance properties
	public abstract TrackLighting Lighting { get; }
	public virtual string DashedTrackLineMaterial { get { return "Track/Common/Materials/TrafficLineMiddle"; } }
	public virtual TrackVariation Variation { get {	return null; } }	
	/// <summary>
	/// Requires a non-null Variation, as do the next four material properties.
	/// </summary>
	public virtual string RoadMaterial { get { return Variation.RoadMaterial; } } 
	public virtual string TerrainMaterial { get { return Variation.TerrainMaterial; }}
	public virtual string OffroadMaterial { get { return Variation.OffRoadMaterial; } }
	
	public virtual string RoadGuardMaterial { get { return Variation.RoadGuardMaterial; } }
	public virtual string DriftLineMaterial { get { return Variation.DriftLineMaterial; } }
	
	public virtual Vector2 FogDistances { get {	return new Vector2(100, 400); } }
	public virtual bool UseLensFlare { get { return true; } }
	public abstract float RoadBlockHeight { get; }
	
	// decoration props
	public virtual float StartZoneElevation { get { return -0.1f; } }
	/// <summary>
	/// Both scatterers skip distance-map cells with a track distance below this value.
	/// </summary>
	public virtual float StartZoneDistance { get { return 95.2f; } }
	public virtual float EndZoneElevation { get { return -0.1f; } }
	public virtual float EndZoneDistance { get { return -3.2f; } }
	/// <summary>
	/// Split into pieces by the simple wall builder, so each returned range becomes one or more
	/// wall meshes per side.
	/// </summary>
	public abstract TrackRange GetRoadRanges();
	public virtual string[] SafeBuildingList { get { return null; } }
	public virtual bool TwoSidedBuilding { get { return false; } }
	public virtual string[] BridgePrefabs { get { return null; } }
	public abstract string StartZonePrefab { get; }
	public abstract string EndZonePrefab { get; }
	public abstract string[] BuildingList { get; }
	public abstract float BuildingOffset { get; }
	public abstract float BuildingInterval { get; }
	public abstract TrackDecorationDescription[] Rules { get; }
	public virtual bool StaticShadows { get { return false; } }
	
	public virtual float LightingAngleShift { get { return 10.0f; } }
}
}
