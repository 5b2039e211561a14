/*
 * Scatters roadside props of one kind over a band of the distance map and records each one in the
 * shared quad tree, so later scatters avoid them. Scatter loads the prefabs, then picks one random
 * point per band cell, tests a TestRadius square against the quad tree, reserves a Radius square
 * and puts a random prefab there under the parent that ParentFor picks. The subclasses set the
 * prefabs, band, radii and name, and the background hills group their props under one object per
 * 400 m.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Brivavel
{
	/// <summary>
	/// Places prefabs at random in the distance-map cells of a band beside the road, one try per
	/// cell, skipping spots whose clearance box meets the road or an earlier prop in the quad tree.
	/// Nothing is placed before the start zone or in the last 60 m before the goal, nor when no
	/// prefab loads.
	/// </summary>
	public abstract class TrackPrefabScatter
	{
		protected TrackData trackData;
		protected TrackThemeBase trackTheme;
		protected TrackQuadTree quadtree;
		protected TrackDistanceMap distanceMap;
		protected ITrackNodeAccess nodeAccess;

		protected abstract string[] PrefabPaths { get; }
		protected abstract string ObjectName { get; }
		protected abstract float BandLow { get; }
		protected abstract float BandHigh { get; }
		protected abstract float Radius { get; }
		/// <summary>
		/// By default the tested square is 1.5 times the reserved one, so a new prop also keeps a
		/// margin around earlier props. A hill reserves a 24 m square but tests a 36 m one.
		/// </summary>
		protected virtual float TestRadius { get { return Radius * 1.5f; } }
		protected virtual float Elevation { get { return 0f; } }
		protected virtual float Scale { get { return 1f; } }

		protected TrackPrefabScatter(TrackData data, TrackThemeBase theme, ITrackNodeAccess na, TrackQuadTree quadtree, TrackDistanceMap dm)
		{
			trackData = data;
			trackTheme = theme;
			nodeAccess = na;
			this.quadtree = quadtree;
			distanceMap = dm;
		}

		public void Scatter()
		{
			List<GameObject> prefabs = new List<GameObject>();
			foreach (string path in PrefabPaths)
			{
				GameObject prefab = ResourceManager.Instance.Load(path) as GameObject;
				if (prefab != null)
					prefabs.Add(prefab);
			}
			// With no prefab loaded, nothing is placed and the quad tree is left untouched.
			if (prefabs.Count == 0)
				return;

			float cellSize = trackTheme.DistanceMapCellSize;
			foreach (TrackDistanceMap.Cell cell in distanceMap.GetCells(BandLow, BandHigh))
			{
				float dist = cell.trackDistance;
				// Distances run along the track. Cells before the start zone, or within 60 m of
				// the goal, get no prop.
				if (dist < trackTheme.StartZoneDistance || dist > trackData.GoalDistance - 60.0f)
					continue;

				// Picks a point uniform over the cell's square: the center minus half a cell plus
				// a random fraction of a cell. A center x of 50 with a cell size of 10 gives x
				// between 45 and 55.
				float x = Random.Range(0.0f, 1.0f) * cellSize + (cell.bound.center.x - cellSize * 0.5f);
				float z = Random.Range(0.0f, 1.0f) * cellSize + (cell.bound.center.z - cellSize * 0.5f);
				// A spot that fails the test is dropped without a retry, so a crowded cell simply
				// stays empty.
				if (quadtree.IntersectionTest(Box(x, z, TestRadius)))
					continue;
				// The spot is reserved before the instance is made, so later cells in this pass,
				// and later scatters sharing the quad tree, see it.
				quadtree.Insert(new TrackQuadQTNode(Box(x, z, Radius)));

				// Random.Range with int bounds excludes the upper bound, so every index is valid.
				GameObject go = GameObject.Instantiate(prefabs[Random.Range(0, prefabs.Count)]) as GameObject;
				go.name = ObjectName;
				go.transform.position = new Vector3(x, Elevation, z);
				go.transform.rotation = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.up);
				go.transform.localScale = Vector3.one * Scale;
				// Setting the parent after the position keeps the world position, so the prop
				// stays where it was placed.
				go.transform.parent = ParentFor(dist).transform;
			}
		}

		protected virtual GameObject ParentFor(float trackDistance)
		{
			return nodeAccess.GetNode(trackDistance);
		}

		/// <summary>
		/// Returns the four corners of an axis-aligned square of half-size r on the ground plane,
		/// in order around it.
		/// </summary>
		private static Vector3[] Box(float x, float z, float r)
		{
			return new Vector3[] {
				new Vector3(x - r, 0, z - r),
				new Vector3(x + r, 0, z - r),
				new Vector3(x + r, 0, z + r),
				new Vector3(x - r, 0, z + r)
			};
		}
	}

	/// <summary>
	/// Hills behind the circuit's trees.
	/// </summary>
	public class TrackHillScatter : TrackPrefabScatter
	{
		private static readonly string[] paths = {
			"Track/CI/CI_Common/Props/CI_Hill_A001",
			"Track/CI/CI_Common/Props/CI_Hill_A002",
		};

		public TrackHillScatter(TrackData data, TrackThemeBase theme, ITrackNodeAccess na, TrackQuadTree quadtree, TrackDistanceMap dm)
			: base(data, theme, na, quadtree, dm)
		{
		}

		protected override string[] PrefabPaths { get { return paths; } }
		protected override string ObjectName { get { return "Hill"; } }
		protected override float BandLow { get { return 60f; } }
		protected override float BandHigh { get { return 80f; } }
		protected override float Radius { get { return 12f; } }
	}

	/// <summary>
	/// Power line towers far out from the circuit.
	/// </summary>
	public class TrackElectronincTowerScatter : TrackPrefabScatter
	{
		private static readonly string[] paths = {
			"Track/CI/CI_Common/Props/CI_ElectronicTower_A001",
		};

		public TrackElectronincTowerScatter(TrackData data, TrackThemeBase theme, ITrackNodeAccess na, TrackQuadTree quadtree, TrackDistanceMap dm)
			: base(data, theme, na, quadtree, dm)
		{
		}

		protected override string[] PrefabPaths { get { return paths; } }
		protected override string ObjectName { get { return "Tower"; } }
		protected override float BandLow { get { return 90f; } }
		protected override float BandHigh { get { return 100f; } }
		protected override float Radius { get { return 6f; } }
		/// <summary>
		/// Testing 60 m around a 6 m reservation keeps towers far apart from each other and from
		/// other props.
		/// </summary>
		protected override float TestRadius { get { return 60f; } }
	}

	/// <summary>
	/// Large hills on the horizon, grouped under one parent object per 400 m of track.
	/// </summary>
	public class TrackBackgroundHillScatter : TrackPrefabScatter
	{
		private static readonly string[] paths = {
			"Track/CI/CI_Common/Props/CI_BGHill_A001",
			"Track/CI/CI_Common/Props/CI_BGHill_A002",
		};

		/// <summary>
		/// Filled lazily by ParentFor, with one entry per 400 m stretch that got at least one hill.
		/// </summary>
		private Dictionary<int, GameObject> parents = new Dictionary<int, GameObject>();

		public TrackBackgroundHillScatter(TrackData data, TrackThemeBase theme, ITrackNodeAccess na, TrackQuadTree quadtree, TrackDistanceMap dm)
			: base(data, theme, na, quadtree, dm)
		{
		}

		protected override string[] PrefabPaths { get { return paths; } }
		protected override string ObjectName { get { return "BGHill"; } }
		protected override float BandLow { get { return 120f; } }
		protected override float BandHigh { get { return 140f; } }
		protected override float Radius { get { return 30f; } }
		protected override float TestRadius { get { return 35f; } }

		protected override GameObject ParentFor(float trackDistance)
		{
			// Groups hills by 400 m stretch: 950 m falls in index 2, named BGHill Node 2. The
			// group hangs under the track node at the distance of the first hill placed in that
			// stretch.
			int index = Mathf.FloorToInt(trackDistance / 400f);
			GameObject parent;
			if (!parents.TryGetValue(index, out parent))
			{
				parent = new GameObject("BGHill Node " + index);
				parent.transform.parent = nodeAccess.GetNode(trackDistance).transform;
				parents.Add(index, parent);
			}
			return parent;
		}

		public List<GameObject> GetParentNodes()
		{
			// Returns a new list, so changing it leaves the map alone. Its order follows the
			// dictionary and is not guaranteed to be by distance.
			return new List<GameObject>(parents.Values);
		}
	}
}
