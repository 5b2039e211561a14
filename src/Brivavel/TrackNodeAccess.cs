/*
 * Resolves a distance along the track to its node object under one fixed parent, by delegating to
 * TrackNodeManager.
 */
using UnityEngine;

namespace Brivavel {
	public class TrackNodeAccess : ITrackNodeAccess {
		TrackNodeManager nodeManager;
		GameObject parent;
		public TrackNodeAccess(TrackNodeManager n, GameObject p) {
			nodeManager = n;
			parent = p;
		}

		public GameObject GetNode(float distance) {
			return nodeManager.GetNode(parent, distance);
		}
	}
}
