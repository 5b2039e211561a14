/*
 * Walks the road ranges minus the drift regions, placing bridge and pillar copies under the track
 * node for each chosen distance, and records a shadow cube, a quad-tree footprint and a guarded
 * range for each bridge. BridgeRanges and the quad tree are filled only by Build, so it must run
 * before anything reads them. A missing or empty prefab path only skips its objects; the shadow,
 * footprint and range are still added.
 */
using UnityEngine;

namespace Brivavel
{
	/// <summary>
	/// Puts overpasses across the highway: on road stretches outside drift regions, one bridge
	/// every 600 to 900 m, square across the road, with a pillar on each side. Each bridge casts a
	/// shadow box, blocks its footprint in the quad tree, and its stretch (30 m either way) is kept
	/// in BridgeRanges so other props stay clear of it.
	/// </summary>
	public class TrackHWBridgeBuilder
	{
		protected TrackData trackData;
		protected TrackThemeBase trackTheme;
		protected ITrackNodeAccess nodeAccess;
		protected TrackQuadTree quadtree;
		protected TrackDistanceMap distanceMap;

		public string BridgePrefab;
		public string PillarPrefab;
		public TrackRange BridgeRanges { get; private set; }

		public TrackHWBridgeBuilder(TrackData data, TrackThemeBase theme, ITrackNodeAccess na, TrackQuadTree quadtree, TrackDistanceMap dm)
		{
			trackData = data;
			trackTheme = theme;
			nodeAccess = na;
			this.quadtree = quadtree;
			distanceMap = dm;
			BridgeRanges = new TrackRange();
		}

		public void Build(ISceneLightingBuilder SLBuilder, GameObject parent)
		{
			const float clearance = 30f;
			const float deckHeight = 7f;
			// Pillars stand 4 beyond the road, its extension and the guard block; the deck cube is
			// 4 wider than the pillar span, so it reaches 2 past each pillar.
			float halfSpan = trackTheme.RoadWidth + trackTheme.ExtendRoadWidth + trackTheme.RoadBlockWidth + 4f;
			GameObject bridge = string.IsNullOrEmpty(BridgePrefab) ? null : ResourceManager.Instance.Load(BridgePrefab) as GameObject;
			GameObject pillar = string.IsNullOrEmpty(PillarPrefab) ? null : ResourceManager.Instance.Load(PillarPrefab) as GameObject;

			TrackRange ranges = trackTheme.GetRoadRanges() - trackData.GetDriftRanges();
			foreach (TrackRange.Range range in ranges.Ranges)
			{
				// The first bridge comes 300 to 450 after a range starts and the rest 600 to 900
				// apart, none within 30 of its end, so a range of 330 or less gets none.
				for (float d = range.Start + Random.Range(300f, 450f); d < range.End - clearance; d += Random.Range(600f, 900f))
				{
					Vector3 mid = trackData.CanvasToWorld(trackData.PointAtDistanceFromStart(d));
					Vector3 forward = trackData.CanvasToWorld(trackData.DirectionAtDistanceFromStart(d)).normalized;
					Vector3 side = Vector3.Cross(Vector3.up, forward).normalized;
					Quaternion rotation = Quaternion.LookRotation(forward);
					Transform node = nodeAccess.GetNode(d).transform;

					Place(bridge, "Bridge", mid + Vector3.up * deckHeight, rotation, node);
					Place(pillar, "Pillar", mid + side * halfSpan, rotation, node);
					Place(pillar, "Pillar", mid - side * halfSpan, rotation, node);

					Vector3 deck = new Vector3(halfSpan * 2f + 4f, 1.5f, 12f);
					// The first argument buckets the cube by 400 of distance, e.g. d = 1000 gives
					// 2.
					SLBuilder.AddCube(Mathf.FloorToInt(d * 0.0025f), d, deck, mid + Vector3.up * deckHeight, rotation, Color.red);
					// The footprint spans pillar to pillar and 6 either way along the road.
					quadtree.Insert(new TrackQuadQTNode(new Vector3[] {
						mid - side * halfSpan - forward * 6f,
						mid + side * halfSpan - forward * 6f,
						mid - side * halfSpan + forward * 6f,
						mid + side * halfSpan + forward * 6f }));
					BridgeRanges.Add(d - clearance, d + clearance);
				}
			}
		}

		private static void Place(GameObject prefab, string name, Vector3 position, Quaternion rotation, Transform parent)
		{
			if (prefab == null)
				return;
			GameObject go = GameObject.Instantiate(prefab) as GameObject;
			go.name = name;
			go.transform.position = position;
			go.transform.rotation = rotation;
			go.transform.parent = parent;
		}
	}
}
