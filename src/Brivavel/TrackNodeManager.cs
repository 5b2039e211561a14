/*
 * Splits the track into 400-unit distance slices and spawns one named child object per slice. It
 * records built nodes so that slices can be toggled by index. GetNode finds a slice by recomputing
 * the index from a distance and looking up the child by name. BuildNode and BuildNodes fill
 * nodeList, which SetNodeEnabled scans. Reset empties that list, so nodes must be built again
 * before they can be toggled.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Brivavel {
	public class TrackNodeManager {
		protected Track track;
		protected TrackData data;

		protected List<TrackNode> nodeList;

		protected bool enableStaticBatching;

		public TrackNodeManager(Track track_, TrackData data_) {
			track = track_;
			data = data_;

			Reset();
			enableStaticBatching = true;
		}

		public void SpawnNodes(GameObject parent) {
			Utility.DestroyChildren(parent, "TrackNode");

			// 0.0025 is 1/400, so a 1000-unit track gives ceil(2.5) = 3 slices, and the last slice
			// runs past the track end.
			int distanceIndexCount = Mathf.CeilToInt(data.Length * 0.0025f);
			for (int i = 0; i < distanceIndexCount; i++) {
				GameObject go = new GameObject("TrackNode " + i);
				go.transform.parent = parent.transform;
				go.transform.position = Vector3.zero;
				float start = i * 400.0f;
				float end = (i+1) * 400.0f;
				Vector3 center = data.CanvasToWorld(data.PointAtDistanceFromStart((start + end) * 0.5f));

				TrackNode node = go.AddComponent<TrackNode>();
                node.distanceIndex = i;
                node.startDistance = start;
                node.endDistance = end;
				node.bounds = new Bounds(center, new Vector3(end - start, 10.0f, end - start));
			}
		}

		public GameObject GetNode(GameObject parent, float distance) {
			// This uses floor with the same 1/400 factor as SpawnNodes. For example, distance 850
			// maps to "TrackNode 2". The method returns null when no child has that name.
			int distanceIndex = Mathf.FloorToInt(distance * 0.0025f);
			var node = parent.transform.FindChild("TrackNode " + distanceIndex);
			return node == null ? null : node.gameObject;
		}

		public void BuildNodeOnly(TrackNode node, bool staticBatch = true) {
			node.Build(staticBatch && enableStaticBatching);
		}

		public void BuildNode(TrackNode node, bool staticBatch = true) {
			BuildNodeOnly(node, staticBatch);
			// The check keeps a node from being listed twice when it is rebuilt. Otherwise
			// SetNodeEnabled would toggle it once per copy.
			if (!nodeList.Exists(n => n == node)) {
				nodeList.Add(node);
			}
		}

		public void BuildNodes(GameObject parent, bool staticBatch = true) {
			var nodePieces = parent.GetComponentsInChildren<TrackNode>();

			foreach (var piece in nodePieces) {
				piece.Build(staticBatch && enableStaticBatching);
				nodeList.Add(piece);
			}

			// Distinct removes the duplicates that appear when BuildNodes runs again over nodes
			// that are already listed.
			nodeList = nodeList.Distinct().ToList();
		}

		public void Reset() {
			nodeList = new List<TrackNode>();
		}

		/// <summary>
		/// Only nodes recorded by BuildNode or BuildNodes are affected. More than one listed node
		/// can share an index.
		/// </summary>
		public void SetNodeEnabled(int index, bool enabled) {
			int count = nodeList.Count;
			for (int i = 0; i < count; i++) {
				TrackNode node = nodeList[i];
				if (node.distanceIndex == index) {
					node.SetEnabled(enabled);
				}
			}
		}
	}
}
