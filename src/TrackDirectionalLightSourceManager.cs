/*
 * Tracks the light sources along the track and lights each car from the nearest one. Instance
 * lazily finds the scene object named LightSourceManager. Initialize collects the sources under a
 * root, sorted by track distance, and empties the region list. RegisterLightRegion, called by the
 * decoration builder for each instance, adds new sources and their circle regions, which
 * IsLightRegion tests in the x–z plane. On every car-position event, OnCarPos finds the player or
 * enemy car and sends it a direction, colour and falloff brightness from the closest source.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackDirectionalLightSourceManager : MonoBehaviour, TrackLightRegionQuery {
    private static TrackDirectionalLightSourceManager instance;

    private List<TrackDirectionalLightSource> lightSources;
    private GameObject playerCarGO;
    private CarColor playerCarColor;
    private GameObject enemeyCarGO;
    private CarColor enemeyCarColor;
    private List<TrackDirectionalLightSource.CircleLightRegion> lightRegions;

    public static TrackDirectionalLightSourceManager Instance {
        get {
            // The result is cached once found; until then every call searches again and returns
            // null when the object is absent.
            if (instance == null) {
                if (GameObject.Find("LightSourceManager")) {
                    instance = GameObject.Find("LightSourceManager").GetComponent<TrackDirectionalLightSourceManager>();
                }
                else {
                    return null;
                }

            }
            return instance;
        }
    }

    void Start() {
        // Removing the handler first keeps this component subscribed at most once.
        Clear();
        GameEvent.onCarPos += this.OnCarPos;
        // These fresh lists replace any that Initialize set earlier, so Initialize must run after
        // Start.
        lightSources = new List<TrackDirectionalLightSource>();
        lightRegions = new List<TrackDirectionalLightSource.CircleLightRegion>();
    }

    public void Initialize(GameObject root) {
        TrackDirectionalLightSource[] lightSources = root.GetComponentsInChildren<TrackDirectionalLightSource>();
        this.lightSources = new List<TrackDirectionalLightSource>();
        this.lightSources.AddRange(lightSources);
        this.lightSources.Sort(delegate (TrackDirectionalLightSource src1, TrackDirectionalLightSource src2) {
            return src1.Distance.CompareTo(src2.Distance);
        });

        // Initialize starts the region list afresh, so RegisterLightRegion and IsLightRegion work
        // on an empty list.
        this.lightRegions = new List<TrackDirectionalLightSource.CircleLightRegion>();
    }

    public void RegisterLightRegion(GameObject GO) {
        TrackDirectionalLightSource[] lightSources = GO.GetComponentsInChildren<TrackDirectionalLightSource>();
        if (lightSources == null || lightSources.Length == 0) {
            return;
        }
        for (int i = 0, n = lightSources.Length; i < n; ++i) {
            // Duplicate sources are skipped, but the regions of every source on GO are still
            // appended below.
            if (!this.lightSources.Contains(lightSources[i])) {
                this.lightSources.Add(lightSources[i]);    
            }
            
        }
        this.lightSources.Sort(delegate (TrackDirectionalLightSource src1, TrackDirectionalLightSource src2) {
            return src1.Distance.CompareTo(src2.Distance);
        });
        for (int i = 0, n = lightSources.Length; i < n; ++i) {
            List<TrackDirectionalLightSource.CircleLightRegion> circleLightRegions = lightSources[i].LightRegions;
            if (circleLightRegions == null || circleLightRegions.Count == 0) {
                continue;
            }
            this.lightRegions.AddRange(circleLightRegions);
        }
    }

    /// <summary>
    /// The test is strict. Example: centre (0, 0), radius 5, position (3, y, 4) gives 25, which is
    /// not below 25, so the result is false.
    /// </summary>
    public bool IsLightRegion(Vector3 position) {
        for (int i = 0; i < lightRegions.Count; ++i) {
            TrackDirectionalLightSource.CircleLightRegion lightRegion = this.lightRegions[i];
            Vector2 diff = new Vector2(position.x - lightRegion.Center.x, position.z - lightRegion.Center.z);
            if (diff.sqrMagnitude < lightRegion.SqrRadius) {
                return true;
            }
        }

        return false;
    }

    private void Clear() {
        GameEvent.onCarPos -= this.OnCarPos;
        // A null list makes OnCarPos return at once.
        this.lightSources = null;
    }

    void OnDestroy() {
        Clear();
    }

    /// <summary>
    /// GO fills the player slot or the enemy slot according to BattleCar.IsPlayerCar; the latest
    /// non-player car seen becomes the enemy.
    /// </summary>
    private void InitCarGO(GameObject GO) {
        if (this.playerCarGO == null || this.playerCarGO != GO) {
            BattleCar battleCar = GO.GetComponent<BattleCar>();
            if (battleCar != null && battleCar.IsPlayerCar) {
                this.playerCarGO = GO;
                this.playerCarColor = GO.GetComponent<CarColor>();
            }
        }

        if (this.enemeyCarGO == null || this.enemeyCarGO != GO) {
            BattleCar battleCar = GO.GetComponent<BattleCar>();
            if (battleCar != null && !battleCar.IsPlayerCar) {
                this.enemeyCarGO = GO;
                this.enemeyCarColor = GO.GetComponent<CarColor>();
            }
        }
    }

    private void OnCarPos(GameObject GO, Vector3 position, float distance) {
        if (this.lightSources == null || this.lightSources.Count == 0) {
            return;
        }
        InitCarGO(GO);
        bool isPlayerCar = (GO == this.playerCarGO);
        bool isEnemyCar = (GO == this.enemeyCarGO);
        // Returns for objects matching neither slot, such as ones without a BattleCar.
        if (isPlayerCar == isEnemyCar) {
            return;
        }
        CarColor carColor = isPlayerCar ? this.playerCarColor : this.enemeyCarColor;

        int targetIndex = -1;
        float diffCache = float.MaxValue;
        // A linear scan by full 3D squared distance; the distance sorting is not used here.
        for (int i = 0, n = lightSources.Count; i < n; ++i) {
            float diff = Vector3.SqrMagnitude(position - lightSources[i].Position);
            if (diff < diffCache) {
                targetIndex = i;
                diffCache = diff;
            }
        }

        TrackDirectionalLightSource closestLightSource = lightSources[targetIndex];
        // Brightness is 1 / (d/Radius + 1)². It is 1 at the source and 0.25 at one radius away.
        float lightX = Mathf.Sqrt(diffCache) / closestLightSource.Radius + 1.0f;
        float luminosity = Mathf.Clamp01(1.0f / (lightX * lightX));
        // The direction points from the car toward the light.
        carColor.SetDirectionalLight(Vector3.Normalize(closestLightSource.Position - position), closestLightSource.Color, luminosity);
    }
}
