/*
 * Ignores the distance and always returns the single parent object it was given.
 */
using UnityEngine;

namespace Brivavel {
	public class TrackNodeAccessSingle : ITrackNodeAccess {
		GameObject parent;
		public TrackNodeAccessSingle(GameObject p) {
			parent = p;
		}

		public GameObject GetNode(float distance) {
			return parent;
		}
	}
}
