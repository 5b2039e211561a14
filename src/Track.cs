/*
 * Holds what a track scene uses at runtime: start positions, path objects and points, trigger
 * lists, the goal camera position and the track data. It also holds managers that exist only at
 * runtime and are kept out of serialization.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Trackが生成される際に生成されるスクリプト
/// 各トリガーにスクリプトを付与しておく
/// </summary>
[AddComponentMenu("Track/Track")]
public class Track : MonoBehaviour
{
    public Transform playerStartPos;
    public Transform enemyStartPos;
    public GameObject playerPath;
    public GameObject enemyPath;
    public List<DriftPrepareTrigger> driftPrepareTriggersList;
    public List<BattleTrigger> driftActionTriggersList;
    public BattleTrigger goalTrigger;
    public List<GearChangeTrigger> GearChangeTriggersList;
    public List<GameObject> checkPointTriggersList;
    public GameObject goalCameraPosition;
    // Contents/RaceScene/Debugから取り出したポイントデータ
    public List<Vector3> PlayerPathPoints;
    public List<Vector3> EnemyPathPoints;
    public TrackData trackData;
    [System.NonSerialized]
    public Brivavel.TrackNodeManager nodeManager;

    [System.NonSerialized]
    public Brivavel.TrackLightingManager lightingManager;

    [System.NonSerialized]
    public Brivavel.TrackQuadTree quadTree;

    [System.NonSerialized]
    public Brivavel.TrackDistanceMap distanceMap;

  public TrackData Data
  {
    get { return trackData; }
    set { trackData = value; }
  }

  void Awake()
  {
    // Sorts the track data once when the component wakes, if data is assigned.
    if (trackData != null) trackData.Sort();
  }
  void OnDestroy()
  {
    // Only the lighting manager is released here; the other runtime managers are left as they are.
    if (lightingManager != null) lightingManager.Release();
  }
}
