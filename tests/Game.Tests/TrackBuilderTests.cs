using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Brivavel;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TrackBuilderTests
{
	// BattleManager picks the builder from the track's theme; theme 3 is the first European one.
	static TrackBuilderBase BuilderForTheme(int theme)
	{
		object manager = RuntimeHelpers.GetUninitializedObject(typeof(BattleManager));
		MethodInfo create = typeof(BattleManager).GetMethod("CreateTrackBuilder", BindingFlags.Instance | BindingFlags.NonPublic);
		return (TrackBuilderBase)create.Invoke(manager, new object[] { theme, 0 });
	}

	[Fact]
	public void ThemeBuilderMakesRoadMeshAlongClosedLoop()
	{
		if (ResourceManager.Instance == null)
			new GameObject("ResourceManager").AddComponent<ResourceManager>();
		TrackThemeTests.SceneLight();

		TrackBuilderBase builder = BuilderForTheme(3);
		Assert.IsType<TrackBuilder>(builder);

		// A closed loop of eight corners on a 600-unit circle, built in the builder's own data.
		TrackData data = builder.Track.Data;
		for (int i = 0; i <= 8; ++i)
		{
			float a = Mathf.PI * 2f * i / 8f;
			data.AppendPoint(new Vector2(Mathf.Cos(a) * 600f, Mathf.Sin(a) * 600f));
		}
		data.CloseLoop();
		data.RebuildDriftRegions();
		Assert.True(data.Length > 3000f);

		int percent = 0;
		int steps = 0;
		while (builder.BuildStep(ref percent))
			Assert.True(++steps < 10);

		List<Vector3> road = new List<Vector3>();
		int meshes = 0;
		foreach (MeshFilter mf in builder.TrackMeshGroup.GetComponentsInChildren<MeshFilter>(true))
		{
			if (!mf.gameObject.name.StartsWith("TrackMesh"))
				continue;
			meshes++;
			Mesh mesh = mf.sharedMesh;
			Vector3[] v = mesh.vertices;
			int[] t = mesh.triangles;
			Assert.True(t.Length > 0);
			Assert.Equal(0, t.Length % 3);
			foreach (int index in t)
				Assert.InRange(index, 0, v.Length - 1);
			Matrix4x4 toWorld = mf.transform.localToWorldMatrix;
			foreach (Vector3 p in v)
				road.Add(toWorld.MultiplyPoint3x4(p));
		}
		Assert.True(meshes > 0);

		// Every 50 units along the road stretch there is road surface within the road's width.
		TrackRange ranges = new EuroTrackTheme(data, 0).GetRoadRanges();
		foreach (TrackRange.Range r in ranges.Ranges)
		{
			for (float d = r.Start + 1f; d < r.End - 1f; d += 50f)
			{
				Vector3 centre = data.CanvasToWorld(data.PointAtDistanceFromStart(d));
				float best = float.MaxValue;
				foreach (Vector3 p in road)
					best = Mathf.Min(best, new Vector2(p.x - centre.x, p.z - centre.z).magnitude);
				Assert.True(best < data.RoadWidth + 6f, "no road near distance " + d + " (nearest " + best + ")");
			}
		}
	}
}

[Collection("Engine")]
public class TrackThemeTests
{
	/// <summary>The battle scene's light, which the builders cast the props' shadows by.</summary>
	public static void SceneLight()
	{
		if (GameObject.Find("Directional light") == null)
			((GameObject)Object.Instantiate(Resources.Load("Scenes/Battle/DirectionalLight"))).name = "Directional light";
	}

	// The seed's track in each theme the seed's races use: 3 Euro, 0 California, 9 circuit, 10
	// highway, 15 highway at night.
	[Theory]
	[InlineData(3)] [InlineData(0)] [InlineData(9)] [InlineData(10)] [InlineData(15)]
	public void SeedTrackBuildsWithBuildingsAndProps(int theme)
	{
		if (ResourceManager.Instance == null)
			new GameObject("ResourceManager").AddComponent<ResourceManager>();
		SceneLight();
		// A new light source manager, as each race scene has
		Object.DestroyImmediate(GameObject.Find("LightSourceManager"));
		((GameObject)Object.Instantiate(Resources.Load("Scenes/Battle/LightSourceManager"))).name = "LightSourceManager";
		Engine.Frame();

		GameServer.World world = GameServer.World.Load(System.IO.Path.Combine(System.AppContext.BaseDirectory, "seed.txt"));
		TrackInfo track = world.Table<S_TrackTable>().TrackList[0];
		object manager = RuntimeHelpers.GetUninitializedObject(typeof(BattleManager));
		MethodInfo create = typeof(BattleManager).GetMethod("CreateTrackBuilder", BindingFlags.Instance | BindingFlags.NonPublic);
		TrackBuilderBase builder = (TrackBuilderBase)create.Invoke(manager, new object[] { theme, 0 });
		try
		{
			builder.Track.trackData.Set(track);
			int percent = 0;
			while (builder.BuildStep(ref percent)) { }

			Assert.NotNull(builder.Track.goalTrigger);
			// the drift region of its bend: its start and end triggers
			Assert.Equal(2, builder.Track.driftActionTriggersList.Count);
			Assert.NotEmpty(builder.TrackMeshGroup.GetComponentsInChildren<MeshFilter>(true));
			// The theme's buildings and props along the road (placed under their track nodes)
			Assert.Contains(builder.BuildingGroup.GetComponentsInChildren<Transform>(true), t => t.name != "BuildingGroup" && !t.name.StartsWith("TrackNode"));
			Assert.Contains(builder.DecorationGroup.GetComponentsInChildren<Transform>(true), t => t.name != "Decorations" && !t.name.StartsWith("TrackNode"));
		}
		finally
		{
			Object.DestroyImmediate(builder.TrackRoot);
		}
	}
}

/// <summary>
/// The shadows cut into the road and the offroad: what lies in a shadow is drawn shadowed
/// (vertex alpha 0) and the rest lit, each part of the ground once; and the road segments that
/// the props are kept off.
/// </summary>
[Collection("Engine")]
public class TrackShadowTests : ISceneLightingInfo
{
	public List<IShadowPolygon> ShadowPolygons { get; } = new List<IShadowPolygon>();

	class Offroad : TrackOffroadShadowedMeshBuilder
	{
		public Offroad(TrackData data, ISceneLightingInfo sl) : base(new EuroTrackTheme(data, 0), null, null, null, sl)
		{
			this.data = data;
		}

		public ITrackGeometryCollector Build(TrackOffroadMeshRange range)
		{
			rangeData = new List<TrackOffroadMeshRange> { range };
			ProcessTriangles(0);
			return geomCollector;
		}
	}

	// A mesh of two triangles apart from each other (2 square units each), one unit above the
	// ground, inside the first 10 by 10 square of the ground; the light falls straight down.
	public TrackShadowTests()
	{
		Mesh mesh = new Mesh();
		mesh.vertices = new[] { new Vector3(2, 1, 2), new Vector3(3, 1, 4), new Vector3(4, 1, 2),
			new Vector3(6, 1, 6), new Vector3(7, 1, 8), new Vector3(8, 1, 6) };
		mesh.triangles = new[] { 0, 1, 2, 3, 4, 5 };
		ShadowPolygonTriMesh shadow = new ShadowPolygonTriMesh { transformMatrix = Matrix4x4.identity };
		shadow.Initialize(mesh);
		shadow.Build(Vector3.down, 0f);
		ShadowPolygons.Add(shadow);
	}

	// The ground area (x, z) of the lit and of the shadowed triangles.
	static float[] Areas(ITrackGeometryCollector c)
	{
		float[] areas = new float[2];
		for (int i = 0; i < c.triangles.Count; i += 3)
		{
			Vector3 a = c.vertices[c.triangles[i]], b = c.vertices[c.triangles[i + 1]], d = c.vertices[c.triangles[i + 2]];
			float area = Mathf.Abs((b.x - a.x) * (d.z - a.z) - (b.z - a.z) * (d.x - a.x)) * 0.5f;
			areas[c.colors[c.triangles[i]].a > 0.5f ? 0 : 1] += area;
		}
		return areas;
	}

	static Vector3 P(float x, float z) { return new Vector3(x, 0, z); }

	[Fact]
	public void RoadInTwoShadowsIsLitAroundThemAndShadowedInThem()
	{
		List<TrackPolygonQuad> quads = new List<TrackPolygonQuad> {
			new TrackPolygonQuad { QuadPts = new[] { P(0, 0), P(10, 0), P(0, 10), P(10, 10) }, QuadUVMax = Vector2.one },
			new TrackPolygonQuad { QuadPts = new[] { P(0, 10), P(10, 10), P(0, 20), P(10, 20) }, QuadUVMax = Vector2.one } };
		TrackGeometryCollector collector = new TrackGeometryCollector();
		new TrackShadowCutter(ShadowPolygons).Process(quads, collector);

		float[] areas = Areas(collector);
		Assert.Equal(196f, areas[0], 2);
		Assert.Equal(4f, areas[1], 2);
	}

	[Fact]
	public void OffroadInTwoShadowsIsLitAroundThemAndShadowedInThem()
	{
		TrackData data = ScriptableObject.CreateInstance<TrackData>();
		ITrackGeometryCollector collector = new Offroad(data, this).Build(new TrackOffroadMeshRange {
			Points = new List<Vector3> { P(0, 0), P(0, 10) },
			UpperPoints = new List<Vector3> { P(0, 0), P(0, 10) },
			OffRoadPoints = new List<Vector3> { P(10, 0), P(10, 10) },
			UV = new List<float> { 0f, 1f } });

		Assert.NotNull(collector);
		float[] areas = Areas(collector);
		Assert.Equal(96f, areas[0], 2);
		Assert.Equal(4f, areas[1], 2);
	}

	// A road segment (left, right, next left, next right): a square turned 45 degrees just past
	// its end is apart, though they overlap across the road and on the segment's diagonal; a
	// point near its left edge is on it.
	[Fact]
	public void RoadSegmentMeetsOnlyWhatLiesOnIt()
	{
		TrackQuadQTNode segment = new TrackQuadQTNode(new[] { P(0, 0), P(10, 0), P(0, 10), P(10, 10) });
		Assert.False(segment.RectIntersect(new[] { P(5, 10.5f), P(6.5f, 12), P(5, 13.5f), P(3.5f, 12) }));
		Assert.True(segment.RectIntersect(new[] { P(5, 9.5f), P(6.5f, 11), P(5, 12.5f), P(3.5f, 11) }));
		Assert.True(segment.RectIntersect(P(1, 5)));
		Assert.False(segment.RectIntersect(P(11, 5)));
	}
}
