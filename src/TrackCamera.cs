/*
 * Enables only the track sections near the player car that lie ahead of the follow camera.
 * OnCarPos, subscribed in Awake, records the player car's distance and its 400-unit section index.
 * Each Update then collects nearby sections whose centres are in front of the camera and trims the
 * set at the neighbouring drift regions. It then disables sections that left the set and enables
 * those in it. The set persists in currentPVS; Start seeds it with sections 0 to 39, so the first
 * Update disables those not selected.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Brivavel;
using Debug = Brivavel.BLog;

public class TrackCamera : MonoBehaviour {
	public Track track;
	FollowCamera followCamera;

	List<Vector3> sectionCenters;
	int currentSection;
	float currentDistance;
	List<DriftArea> driftRegions;

	List<int> temporaryPVS;
	List<int> currentPVS;

	private GameObject playerCarGO;

	// Use this for initialization
	void Awake()
	{
		playerCarGO = null;
		GameEvent.onCarPos += OnCarPos;
	}

	void OnDestroy()
	{
		GameEvent.onCarPos -= OnCarPos;
	}

	void OnCarPos(GameObject GO, Vector3 position, float distance)
	{
		// The first car reporting itself as the player car is remembered; reports from every other
		// car are ignored.
		if (playerCarGO == null) {
			BattleCar script = GO.GetComponent<BattleCar>();
			if (script != null && script.IsPlayerCar) {
				playerCarGO = GO;
			}
		}
		if (GO != playerCarGO) {
			return;
		}

		currentDistance = distance;
		// Distance 1030 × 0.0025 floors to section 2.
		currentSection = Mathf.FloorToInt(currentDistance * 0.0025f);
	}

	void Start ()
	{
		followCamera = GetComponent<FollowCamera>();

		// -1 means no car position yet; Update then clamps its search window to 0..0, so only
		// section 0 is examined.
		currentSection = -1;

		temporaryPVS = new List<int>();
		currentPVS = new List<int>();
		for (int i=0; i<40; ++i) {
			currentPVS.Add(i);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (track == null || followCamera == null) {
			return;
		}

		if (driftRegions == null) {
			driftRegions = track.Data.DriftRegions;
		}

		Vector3 cameraPos = followCamera.GetCameraPosition();
		TrackData TD = track.Data;
		TrackNodeManager TNM = track.nodeManager;
		if (TNM == null) {
			return;
			}

		// generate sectionCenters
		if (sectionCenters == null) {
			sectionCenters = new List<Vector3>();
			int aaa = Mathf.CeilToInt(TD.Length * 0.0025f);
			for (int k=0; k < aaa; ++k) {
				float start = k * 400f;
				float end = (k + 1) * 400f;
				Vector3 Center = TD.CanvasToWorld(TD.PointAtDistanceFromStart((start + end) * 0.5f));
				sectionCenters.Add(Center);
			}
		}

		if (currentSection == -1) {
			int result = -1;
			int searchStart = Mathf.Max(0, currentSection - 1);
			int searchEnd = Mathf.Min((sectionCenters.Count - 1), currentSection + 1);
			float Min = float.MaxValue;

			for (int j=searchStart; j<=searchEnd; j++) {
				float D = (cameraPos - sectionCenters[j]).sqrMagnitude;
				if (D < Min) {
					Min = D;
					result = j;
				}
			}
			if (result == -1) {
				return;
			}

			currentSection = result;
		}

		// check the visibility of all sections around 3, by projecting their centers to viewport space.
		int start1 = currentSection - 3;
		int end1 = currentSection + 3;
		temporaryPVS.Clear();
		temporaryPVS.Add(currentSection + 1);
		temporaryPVS.Add(currentSection);
		if (currentSection > 0) {
			temporaryPVS.Add(currentSection - 1);
		}

		for (int seci=start1; seci<end1; ++seci) {
			if (seci < 0 || seci > sectionCenters.Count-1) {
				continue;
			}

			Vector3 viewportPos = followCamera.GetInternalCamera().WorldToViewportPoint(sectionCenters[seci]);
			// Viewport z above 0 means the centre is in front of the camera; Contains keeps
			// entries unique.
			if (seci == currentSection || viewportPos.z > 0) {
				if (!temporaryPVS.Contains(seci)) {
					temporaryPVS.Add(seci);
				}
			}
		}

		// the code for simplifing the pvs set
		bool DrftingCheck = true;

		if (DrftingCheck && driftRegions != null && driftRegions.Count > 0) {
			// determine which drift region the camera is or at.
			int leftIndex = -1;
			if (currentDistance < driftRegions[0].Start) {
				leftIndex = 0;
			}

			int rightIndex = -1;
			if (currentDistance > driftRegions[driftRegions.Count - 1].End) {
				rightIndex = driftRegions.Count - 1;
			}

			for (int i=0; i<driftRegions.Count-1; ++i) {
				if (driftRegions[i].Start < currentDistance && driftRegions[i + 1].Start > currentDistance) {
					leftIndex = i + 1;
				}

				if (driftRegions[i].End < currentDistance && driftRegions[i + 1].End > currentDistance) {
					rightIndex = i;
				}
			}

			// cut off the pvs list.
			float leftEdge = 0f;
			if (leftIndex != -1) {
				leftEdge = driftRegions[leftIndex].End;
			}

			// Drops sections starting at or past the end of the next drift region: edge 1300
			// removes section 4 (starts 1600) but keeps 3 (starts 1200); index 0 is never checked.
			if (leftEdge != 0f) {
				for (int i=temporaryPVS.Count-1; i>0; --i) {
					int section = temporaryPVS[i];
					float start = 400 * section;
					if (start >= leftEdge) {
						temporaryPVS.RemoveAt(i);
					}
				}
			}

			float rightEdge = 0f;
			if (rightIndex != -1) {
				rightEdge = driftRegions[rightIndex].Start;
			}

			// Likewise drops sections ending at or before the start of the previous drift region.
			if (rightEdge != 0f) {
				for (int i=temporaryPVS.Count-1; i>0; --i) {
					int section = temporaryPVS[i];
					float end = 400 * (section + 1);
					if (end <= rightEdge) {
						temporaryPVS.RemoveAt(i);
					}
				}
			}
		}

		// first, close the sections that are no longer in the pvs.
		if (currentPVS != null) {
			// Disabling first and enabling afterwards leaves sections in both sets enabled; the
			// new set then replaces currentPVS for the next frame.
			for (int i=0,i2=currentPVS.Count; i<i2; ++i) {
				int s = currentPVS[i];
				if (!temporaryPVS.Exists((ss) => { return s == ss; })) {
					TNM.SetNodeEnabled(s, false);
				}
			}
		}

		// activate the sections in the pvs.
		for (int si=0, si2=temporaryPVS.Count; si<si2; ++si) {
			int section = temporaryPVS[si];
			TNM.SetNodeEnabled(section, true);
		}

		// end.
		currentPVS.Clear();
		currentPVS.AddRange(temporaryPVS);
	}
}
