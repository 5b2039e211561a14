/*
 * Places decoration prefabs along a track from the theme's rules and places bridge prefabs at a
 * few long road segments. Build goes through every rule in the theme and filters it by variation
 * and interval settings. It then turns the rule's area type into track ranges, picks distances in
 * each range, and instantiates prefabs on the middle line or beside the road, parented to the
 * track node at that distance. BuildNonoverlapping first measures each bridge prefab. It then
 * places one bridge per chosen segment, inserts its footprint into the quadtree and adds a shadow
 * cube for it. prefabCaches is created only by Build, so the description-based InstantiateObject
 * needs Build's dictionary to exist first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Brivavel {
	/// <summary>
	/// One placement rule. PrefabPath is preferred, PrefabPath_Unlit replaces it inside a light
	/// region, and PrefabPathArray is a random fallback when the chosen path is empty.
	/// </summary>
	public class TrackDecorationDescription {
		public string prefix;
		public string PrefabPath;
		public string[] PrefabPathArray;
		public string PrefabPath_Unlit;
		public float[] PrefabPobabilityArray;
		public float IntervalLow;
		public float IntervalHigh;
		/// <summary>
		/// Chance that each spacing step is kept; at 1 or above every step yields a placement.
		/// </summary>
		public float IntervalPossibility = 1.0f;
		public float OffsetLow;
		public float OffsetHigh;
		/// <summary>
		/// Each instance's scale is multiplied by a value drawn uniformly between ScaleRangeLow and
		/// ScaleRangeHigh, so the defaults of 1 keep the prefab's scale.
		/// </summary>
		public float ScaleRangeLow = 1f;
		public float ScaleRangeHigh = 1f;
		/// <summary>
		/// StartDistance is added to each range's start and EndDistance is subtracted from its end
		/// before distances are generated.
		/// </summary>
		public float StartDistance;
		public float EndDistance;
		public float Elevation;
		public TrackDecoAreaType AreaType;
		public TrackDecoOffsetType OffsetType;
		public TrackDecoRotationType RotationType;
		/// <summary>
		/// Applied to the instance and all descendants by MoveToLayer; -1 leaves the prefab's
		/// layers unchanged.
		/// </summary>
		public int Layer = LayerMask.NameToLayer("Default");
		/// <summary>
		/// -1 applies the rule to every variation; otherwise Build uses it only when it equals the
		/// theme variation's Index or the theme has no variation.
		/// </summary>
		public int VariationIndex = -1;
		/// <summary>
		/// When set, the first placement is pushed forward by a random amount in [IntervalLow's
		/// lower bound of 0, IntervalLow).
		/// </summary>
		public bool StartRandom;
		/// <summary>
		/// Stops distance generation after one step, and exempts the rule from Build's IntervalHigh
		/// &lt; 1 skip.
		/// </summary>
		public bool Unique;
	}

	internal class TrackDecorationBuilder {
		protected TrackData trackData;
		protected TrackThemeBase trackTheme;
		protected TrackQuadTree quadtree;
		/// <summary>
		/// Loaded prefabs keyed by path, filled lazily by InstantiateObject and replaced on every
		/// Build.
		/// </summary>
		protected Dictionary<string, UnityEngine.Object> prefabCaches;
		protected ITrackNodeAccess nodeAccess;
		/// <summary>
		/// May be null; AddShadowCaster checks it before adding cubes.
		/// </summary>
		protected ISceneLightingBuilder SLBuilder;

		/// <summary>
		/// Replacement for reflective building materials. It is null when the theme has no
		/// variation or the loaded object is not a Material, and ApplyVariation then does nothing.
		/// </summary>
		private Material buildingMaterial;

		public TrackDecorationBuilder(TrackData data, TrackThemeBase theme, ITrackNodeAccess na, TrackQuadTree quadtree, ISceneLightingBuilder SLBuilder) {
			trackData = data;
			trackTheme = theme;
			nodeAccess = na;
			this.quadtree = quadtree;
			this.SLBuilder = SLBuilder;
			string buildingMatPath = theme.Variation != null ? theme.Variation.BuildingMaterial : string.Empty;
			buildingMaterial = ResourceManager.Instance.Load(buildingMatPath, null) as Material;
		}

		///	<summary>
		///		휴방 구간 관련한 예외를 처리하기 위한 것입니다. 연습장 단색탑스 테마는 휴방 영역에도 데코가 있습니다.
		///	</summary>
		public TrackRange ExceptionalRanges {get; set; }

		/// <summary>
		/// Optional. When set, it chooses unlit prefabs inside light regions and receives every
		/// decoration instance for registration.
		/// </summary>
		public TrackLightRegionQuery LightRegionQuery { get; set; }


		#region Variation

		/// <summary>
		/// Only the root renderer is examined. The array is written back only when a slot changed,
		/// because Unity's sharedMaterials getter returns a copy.
		/// </summary>
		private void ApplyVariation(GameObject GO) {
			if (buildingMaterial == null) {
				return;
			}
			Material[] materials = GO.renderer.sharedMaterials;
			bool anyReplaced = false;
			for (int i = 0, n = materials.Length; i < n; ++i) {
				Material material = materials[i];
				if (material != null) {
					if (material.shader.name == "DEngine Car2/ReflectiveBuilding" ||
						material.shader.name == "DEngine Car2/ReflectiveBuilding HW") {
						materials[i] = buildingMaterial;
						anyReplaced = true;
					}
				}
			}
			if (anyReplaced) {
				GO.renderer.sharedMaterials = materials;
			}
		}

		#endregion

		#region BuildNonoverlapping

		/// <summary>
		/// Candidate segments are road ranges minus drift ranges, minus any exceptional ranges.
		/// Their indices are ordered by length, longest first, and the result holds the 60% point
		/// of at most maxCount segments, in length order rather than track order. Example: a
		/// segment from 100 to 300 yields 220.
		/// </summary>
		private List<float> CalculateNonoverlappingDistList(int maxCount) {
			// 후보군을 트랙테마의 도로 구간에서 운전가능 영역을 제외한 구간들의 60% 지점으로 정한다.
			List<float> retList = new List<float>();
			// 순서는 길이순
			List<KeyValuePair<int, float>> descList = new List<KeyValuePair<int, float>>();
			TrackRange trackSegs = (trackTheme.GetRoadRanges() - trackData.GetDriftRanges());
			if (this.ExceptionalRanges != null) {
				trackSegs = trackSegs - this.ExceptionalRanges;
			}
			// NOTE: 도로구간 랜지 갯수에서 2개를 빼줌.. 가끔 랜지가 꼬이기도 하는듯.
			for (int i = 0, n = trackSegs.Ranges.Count - 2; i < n; i = i + 1) {
				TrackRange.Range range = trackSegs.Ranges[i];
				float length = range.End - range.Start;
				descList.Add(new KeyValuePair<int, float>(i, length));
			}

			// The comparison is reversed (a2 against a1) so the sort is descending by length.
			descList.Sort(delegate (KeyValuePair<int, float> a1, KeyValuePair<int, float> a2) {
				return a2.Value.CompareTo(a1.Value);
			});
			// 내림차순으로 소팅을 한다.
			descList = descList.GetRange(0, Mathf.Min(maxCount, descList.Count));
			foreach (KeyValuePair<int,float> elem in descList) {
				int idx = elem.Key;
				TrackRange.Range range = trackSegs.Ranges[idx];
				retList.Add((range.End - range.Start) * 0.6f + range.Start);
			}
			return retList;
		}

		/// <summary>
		/// Phase one measures every bridge prefab into a BridgePrefabInfo; phase two places a
		/// random one at each distance from CalculateNonoverlappingDistList.
		/// </summary>
		public void BuildNonoverlapping(int maxCount) {
			if (trackTheme.BridgePrefabs == null || trackTheme.BridgePrefabs.Length == 0) {
				return;
			}
			List<BridgePrefabInfo> infos = new List<BridgePrefabInfo>();
			for (int i = 0; i < trackTheme.BridgePrefabs.Length; ++i) {
				UnityEngine.Object bridgeObj = ResourceManager.Instance.Load(trackTheme.BridgePrefabs[i], null);
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
				Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
				// A temporary instance, used only for measuring and destroyed once the bounds are
				// known.
				GameObject bridgeGO = (GameObjectBrivavel.InstantiateShared(bridgeObj) as GameObject);
				Quaternion cachedRot = bridgeGO.transform.localRotation;
				MeshFilter[] meshFilters = bridgeGO.GetComponentsInChildren<MeshFilter>();
				foreach (MeshFilter mFilter in meshFilters) {
					Mesh mesh = mFilter.sharedMesh;
					Vector3[] vertices = mesh.vertices;
					for (int idx = 0; idx < vertices.Length; idx++) {
						// Mesh vertices are in each mesh's own space; only the root's local
						// rotation is applied and child offsets are not.
						Vector3 rotatedPoint = cachedRot * (vertices[idx]);
						min = Vector3.Min(min, rotatedPoint);
						max = Vector3.Max(max, rotatedPoint);
				    }
				}

				Vector3 dimension = max - min;
				// The bounding-box size is scaled per axis by the root's localScale.
				dimension = new Vector3 (dimension.x * bridgeGO.transform.localScale.x, dimension.y * bridgeGO.transform.localScale.y, dimension.z * bridgeGO.transform.localScale.z);
				Vector3 center = ((max + min) * 0.5f);
				UnityEngine.Object.DestroyImmediate(bridgeGO);
				BridgePrefabInfo aInfo = new BridgePrefabInfo () {
					Prefab = trackTheme.BridgePrefabs [i],
					Dimension = dimension,
					Center = center
				};
				infos.Add(aInfo);
			}

			List<float> distanceList = CalculateNonoverlappingDistList(maxCount);
			for (int i = 0, n = distanceList.Count; i < n; ++i) {
				float d = distanceList [i];
				// Integer Random.Range excludes the upper bound, so every index is valid.
				int idx = UnityEngine.Random.Range (0, infos.Count);
				BridgePrefabInfo info = infos [idx];

				Vector3 posOffset = new Vector3 (0.0f, 0.0f, 0.0f);

				Vector3 p = this.MidPoint (d) + posOffset;
				// The two-argument Rotation ignores the type and always looks along the track
				// direction at d.
				Quaternion rotation = this.Rotation (TrackDecoRotationType.FaceMiddle, d);
				GameObject parentNode = nodeAccess.GetNode(d);
				Quaternion localRotation = new Quaternion();
				// localRotation receives the prefab root's own rotation from before the track
				// rotation was combined with it.
				GameObject intantiatedGO = this.InstantiateObject(info.Prefab, p, rotation, 1, i, parentNode.transform, out localRotation);
				ApplyVariation(intantiatedGO);

				intantiatedGO.layer = LayerMask.NameToLayer("OcclusionCullee");
				// Yaws above 180 are turned half a turn for the shadow box; for example, 270
				// becomes 90.
				if (localRotation.eulerAngles.y > 180) {
					localRotation = localRotation * Quaternion.AngleAxis(180, Vector3.up);
				}

				// The footprint rectangle spans 40% of the measured x and z sizes either side of
				// p, rotated with the bridge and kept flat. Example: a dimension of 20 by 10 gives
				// corners at ±8 and ±4.
				Vector3[] cornerPoints = new Vector3[4];
				Vector3 scale = info.Dimension * 0.4f;
				cornerPoints[0] = p + rotation * new Vector3(-scale.x, 0f, -scale.z);
				cornerPoints[1] = p + rotation * new Vector3(scale.x, 0f, -scale.z);
				cornerPoints[2] = p + rotation * new Vector3(-scale.x, 0f, scale.z);
				cornerPoints[3] = p + rotation * new Vector3(scale.x, 0f, scale.z);
				this.quadtree.Insert(new TrackQuadQTNode(cornerPoints));

				AddShadowCaster(intantiatedGO, p, localRotation * intantiatedGO.transform.localRotation, info.Dimension, d);
			}
		}

		/// <summary>
		/// directShadow 프로퍼티에 Color(1, 0, 0)을 할당함으로써 나머지 값을 넣어줄 필요가 없게 함.
		/// </summary>
		private void AddShadowCaster(GameObject GO, Vector3 position, Quaternion rotation, Vector3 dimension, float distance) {
			Transform proxyTransform = GO.transform.FindChild("ShadowProxy");
			if (proxyTransform == null) {
				// Bounding Box를 사용.
				if (SLBuilder != null) {
					int HQLevel = Mathf.FloorToInt(distance * 0.0025f);
					SLBuilder.AddCube(HQLevel, distance, dimension, position + Vector3.up * dimension.y * 0.5f, rotation, Color.red);
				}
			} else {
				for (int i = 0, n = proxyTransform.childCount; i < n; ++i) {
					Transform pTransform = proxyTransform.GetChild(i);
					BoxCollider bCollider = pTransform.GetComponent<BoxCollider>();
					if (bCollider == null) {
						continue;
					}
					if (SLBuilder != null) {
						int HQLevel = Mathf.FloorToInt(distance * 0.0025f);
						SLBuilder.AddCube(HQLevel, distance, bCollider.size, pTransform.position + bCollider.center, pTransform.rotation, Color.red);
					}
				}
			}
		}

		#endregion BuildNonoverlapping

		/// <summary>
		/// Non-unique rules need IntervalHigh of at least 1, and rules whose IntervalLow exceeds
		/// IntervalHigh are skipped.
		/// </summary>
		public void Build() {
			this.prefabCaches = new Dictionary<string, UnityEngine.Object>();
			// Only side placements are lifted by OffRoadHeight; middle-line placements get just
			// the rule's Elevation.
			Vector3 roadMidPos = new Vector3(0f, trackData.OffRoadHeight, 0f);
			foreach (TrackDecorationDescription elem in trackTheme.Rules) {
				if (elem.VariationIndex != -1 && trackTheme.Variation != null && elem.VariationIndex != trackTheme.Variation.Index) {
					continue;
				}
				Vector3 vOffset = new Vector3(0f, elem.Elevation, 0f);
				if (elem.IntervalLow > elem.IntervalHigh) {
					continue;
				}
				if (!elem.Unique && elem.IntervalHigh < 1f) {
					continue;
				}
				TrackRange allAreaList = this.CalculateAreaList(elem.AreaType);
				int objectIndex = 0;
				for (int j = 0; j < allAreaList.Ranges.Count; j++) {
					TrackRange.Range range = allAreaList.Ranges[j];
					// The cross product of the directions at the range start and at its midpoint
					// shows which way the range turns.
					Vector3 leftDir = trackData.CanvasToWorld(trackData.DirectionAtDistanceFromStart(range.Start));
					Vector3 rightDir = trackData.CanvasToWorld(trackData.DirectionAtDistanceFromStart((range.Start + range.End) * 0.5f));
					Vector3 cross = Vector3.Cross(leftDir, rightDir);
					// The two signs are opposite unless cross.y is exactly 0, as on a straight
					// range, where both are -1.
					float sidePointDirectioni = (cross.y < 0f) ? 1f : -1f;
					float sidePointDirectionO = (cross.y > 0f) ? 1f : -1f;
					if (elem.OffsetType == TrackDecoOffsetType.MiddleLine) {
						// Each side calls CalculateDistanceList separately, so each side gets its
						// own random distances, while objectIndex keeps counting across sides for
						// names.
						foreach (float currentDistance in this.CalculateDistanceList(elem, range.Start, range.End)) {
							float scale = UnityEngine.Random.Range(elem.ScaleRangeLow, elem.ScaleRangeHigh);
							GameObject parentNode = nodeAccess.GetNode(currentDistance);
							this.InstantiateObject(elem, currentDistance, this.MidPoint(currentDistance) + vOffset, this.Rotation(elem.RotationType, currentDistance), scale, objectIndex++, parentNode.transform);
						}
					}

					if (elem.OffsetType == TrackDecoOffsetType.BothSides || elem.OffsetType == TrackDecoOffsetType.InnerSideOnly) {
						foreach (float currentDistance in this.CalculateDistanceList(elem, range.Start, range.End)) {
							float scale = UnityEngine.Random.Range(elem.ScaleRangeLow, elem.ScaleRangeHigh);
							GameObject parentNode = nodeAccess.GetNode(currentDistance);
							Vector3 pos = this.SidePoint(currentDistance, sidePointDirectionO * this.Offset(elem)) + roadMidPos + vOffset;
							// InnerSideOnly uses sidePointDirectionO. The same sign also sets the
							// facing for the default rotation type.
							this.InstantiateObject(elem, currentDistance, pos, this.Rotation(elem.RotationType, currentDistance, sidePointDirectionO), scale, objectIndex++, parentNode.transform);
						}
					}

					if (elem.OffsetType == TrackDecoOffsetType.BothSides || elem.OffsetType == TrackDecoOffsetType.OuterSideOnly) {
						foreach (float currentDistance in this.CalculateDistanceList(elem, range.Start, range.End)) {
							float scale = UnityEngine.Random.Range(elem.ScaleRangeLow, elem.ScaleRangeHigh);
							GameObject parentNode = nodeAccess.GetNode(currentDistance);
							// OuterSideOnly uses sidePointDirectioni.
							Vector3 pos = this.SidePoint(currentDistance, sidePointDirectioni * this.Offset(elem)) + roadMidPos + vOffset;
							this.InstantiateObject(elem, currentDistance, pos, this.Rotation(elem.RotationType, currentDistance, sidePointDirectioni), scale, objectIndex++, parentNode.transform);
						}
					}
				}
			}
		}

		/// <summary>
		/// The path is chosen as PrefabPath_Unlit inside a light region, else PrefabPath, else a
		/// random entry of PrefabPathArray; null is returned when none is set. The parent is
		/// assigned before localPosition, so pos is applied in the parent's space.
		/// </summary>
		protected GameObject InstantiateObject(TrackDecorationDescription desc, float distance, Vector3 pos, Quaternion rot, float scl, int index, UnityEngine.Transform parent) {
			string prefabPath = desc.PrefabPath;
			// IsLightRegion only knows regions registered by instances created so far, so
			// placement order decides which prefabs count as lit.
			if (!string.IsNullOrEmpty(desc.PrefabPath_Unlit) && this.LightRegionQuery != null && this.LightRegionQuery.IsLightRegion(pos)) {
				prefabPath = desc.PrefabPath_Unlit;
			}
			if (prefabPath == null || prefabPath.Length == 0) {
				if (desc.PrefabPathArray != null && desc.PrefabPathArray.Length > 0) {
					prefabPath = desc.PrefabPathArray[UnityEngine.Random.Range(0, desc.PrefabPathArray.Length)];
				}
			}
			if (string.IsNullOrEmpty(prefabPath)) {
				return null;
			}

			// The load result is cached even when it is null.
			if (!this.prefabCaches.ContainsKey(prefabPath)) {
				UnityEngine.Object o = ResourceManager.Instance.Load(prefabPath, null);
				this.prefabCaches.Add(prefabPath, o);
			}
			if (!this.prefabCaches.ContainsKey(prefabPath)) {
				throw new ResourceNotFoundExceptiotn(string.Format("Resource [{0}] Couldn't be loaded!", prefabPath));
			}
			GameObject go = (GameObjectBrivavel.InstantiateShared(this.prefabCaches[prefabPath])as GameObject);
			go.name = desc.prefix + " " + index;
			go.transform.parent = parent;
			go.transform.localPosition = pos;
			// The track rotation is combined in front of the prefab's own rotation, keeping the
			// prefab's authored orientation.
			go.transform.localRotation = rot * go.transform.localRotation;
			go.transform.localScale = go.transform.localScale * scl;
			go.isStatic = true;
			MoveToLayer(go.transform, desc.Layer);
			// Reaches TrackDirectionalLightSource.SetTrackDistanace on this object or its
			// children, which fills their LightRegions before RegisterLightRegion reads them.
			go.BroadcastMessage("SetTrackDistanace", distance, SendMessageOptions.DontRequireReceiver);
			if (this.LightRegionQuery != null) {
				this.LightRegionQuery.RegisterLightRegion(go);
			}

			// Only direct children are flagged static; deeper descendants keep their flag.
			for (int i = 0, n = go.transform.childCount; i < n; ++i) {
				go.transform.GetChild(i).gameObject.isStatic = true;
			}

			return go;
		}

		private void MoveToLayer(Transform root, int layer) {
			if (layer == -1) {
				return;
			}
			root.gameObject.layer = layer;
			foreach (Transform child in root) {
				MoveToLayer(child, layer);
			}
		}

		/// <summary>
		/// Bridge variant: it loads without the cache, sets no layer, sends no broadcast and does
		/// no light registration. It returns the prefab's original local rotation through
		/// localRotation.
		/// </summary>
		protected GameObject InstantiateObject(string prefabPath, Vector3 pos, Quaternion rot, float scl, int index, UnityEngine.Transform parent, out Quaternion localRotation) {
			GameObject go = (GameObjectBrivavel.InstantiateShared(ResourceManager.Instance.Load(prefabPath, null)) as GameObject);
			go.name = "Object " + index;
			go.transform.parent = parent;
			go.transform.localPosition = pos;
			localRotation = go.transform.localRotation;
			go.transform.localRotation = rot * localRotation;
			go.transform.localScale = go.transform.localScale * scl;
			go.isStatic = true;
            
			for (int i = 0, n = go.transform.childCount; i < n; ++i) {
				go.transform.GetChild(i).gameObject.isStatic = true;
			}

			return go;
		}

		/// <summary>
		/// DriftOnly ranges are not reduced by ExceptionalRanges. Any other area type returns an
		/// empty range, so the rule places nothing.
		/// </summary>
		protected TrackRange CalculateAreaList(TrackDecoAreaType areaType) {
			TrackRange trackRange = new TrackRange();
			switch (areaType) {
				case TrackDecoAreaType.AllArea:
				trackRange = this.trackTheme.GetRoadRanges();
				if (this.ExceptionalRanges != null) {	
					trackRange = trackRange - this.ExceptionalRanges;
				}
				break;
				case TrackDecoAreaType.DriftOnly:
				trackRange = this.trackData.GetDriftRanges();
				break;
				case TrackDecoAreaType.NoDriftOnly:
				trackRange = this.trackTheme.GetRoadRanges() - this.trackData.GetDriftRanges();
				if (this.ExceptionalRanges != null) {
					trackRange = trackRange - this.ExceptionalRanges;
				}
				break;
			}
			return trackRange;
		}

		/// <summary>
		/// Unlike the start/end overload, this one steps first and adds afterwards, keeping only
		/// distances above 0 and below the trimmed end.
		/// </summary>
		protected List<float> CalculateDistanceList(TrackDecorationDescription desc, TrackRange ranges) {
			List<float> list = new List<float>();
			for (int i = 0, n = ranges.Ranges.Count; i < n; i++) {
				TrackRange.Range range = ranges.Ranges[i];
				float distance = range.Start + desc.StartDistance;
				float endDistance = range.End - desc.EndDistance;
				if (desc.StartRandom) {
					distance += this.Rand(0f, desc.IntervalLow);
				}
				while (distance < endDistance) {
					if (desc.IntervalPossibility >= 1f) {
						distance += this.Rand(desc.IntervalLow, desc.IntervalHigh);
					} else {
						// With possibility p, each further step is taken with probability 1 − p,
						// so low values widen gaps by whole interval steps.
						while (distance < endDistance && UnityEngine.Random.Range(0f, 1f) > desc.IntervalPossibility) {
							distance += this.Rand(desc.IntervalLow, desc.IntervalHigh);
						}
					}
					if (distance > 0f && distance < endDistance) {
						list.Add(distance);
					}
					if (desc.Unique) {
						break;
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Adds before stepping, so the first placement sits at start + StartDistance (plus the
		/// StartRandom shift). Example: start 100, StartDistance 10, end 200, EndDistance 20 and a
		/// fixed interval of 30 give 110, 140 and 170; 200 is not below 180.
		/// </summary>
		protected List<float> CalculateDistanceList(TrackDecorationDescription desc, float start, float end) {
			List<float> list = new List<float>();
			float distance = start + desc.StartDistance;
			float endDistance = end - desc.EndDistance;
			if (desc.StartRandom) {
				distance += this.Rand(0f, desc.IntervalLow);
			}
			while (distance < endDistance) {
				// Zero or negative distances are stepped over without a placement.
				if (distance > 0f) {
					list.Add(distance);
				}
				if (desc.IntervalPossibility >= 1f) {
					distance += this.Rand(desc.IntervalLow, desc.IntervalHigh);
				} else {
					distance += this.Rand(desc.IntervalLow, desc.IntervalHigh);
					while (distance < endDistance && UnityEngine.Random.Range(0f, 1f) > desc.IntervalPossibility) {
						distance += this.Rand(desc.IntervalLow, desc.IntervalHigh);
					}
				}
				// Unique ends the loop after its first pass, so at most one distance is produced.
				if (desc.Unique) {
					break;
				}
			}
			return list;
		}

		private float Offset(TrackDecorationDescription desc) {
			// The offset from the centre line is the road width plus the extended width plus a
			// random extra; Build multiplies it by the side sign.
			return this.trackTheme.RoadWidth + this.trackTheme.ExtendRoadWidth + this.Rand(desc.OffsetLow, desc.OffsetHigh);
		}

		private Vector3 SidePoint(float d, float offset) {
			return this.trackData.CanvasToWorld(this.trackData.SidePointAtDistanceFromStart(d, offset));
		}

		private Vector3 MidPoint(float d) {
			return this.trackData.CanvasToWorld(this.trackData.PointAtDistanceFromStart(d));
		}

		/// <summary>
		/// FaceRandom draws any yaw. FacePlayer looks against the track direction when d &gt; 0 and
		/// along it otherwise. Other types look along −dir times the track direction.
		/// </summary>
		private Quaternion Rotation(TrackDecoRotationType rotationType, float d, float dir) {
			if (rotationType == TrackDecoRotationType.FaceRandom) {
				return Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up);
			}
			if (rotationType == TrackDecoRotationType.FacePlayer) {
				float directionSign = (d > 0f) ? -1f : 1f;
				return Quaternion.LookRotation(directionSign * this.trackData.CanvasToWorld(this.trackData.DirectionAtDistanceFromStart(d)));
			}
			return Quaternion.LookRotation(-1f * dir * this.trackData.CanvasToWorld(this.trackData.DirectionAtDistanceFromStart(d)));
		}

		private Quaternion Rotation(TrackDecoRotationType rotationType, float d) {
			return UnityEngine.Quaternion.LookRotation(this.trackData.CanvasToWorld(this.trackData.DirectionAtDistanceFromStart(d)));
		}
		
		private float Rand(float low, float high) {
			return UnityEngine.Random.Range(low, high);
		}

		// 도로구간 중, 다리를 배치하면 좋을 위치 계산할 때 사용하는 class
		class BridgePrefabInfo {
			public string Prefab;
			/// <summary>
			/// The size of the root-rotated mesh bounds, scaled by the root's localScale.
			/// </summary>
			public Vector3 Dimension;
			public Vector3 Center;
		}
	}
}
