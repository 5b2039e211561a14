/*
 * Moves one race car along a precomputed lane path and drives its effects, sounds and camera
 * hints, while a per-car RaceSimulator computes the speed. SetPathPoints builds the segment-length
 * tables and creates the simulator, so it must run before SetPerformance, OnStart or anything else
 * that reads raceSim. After OnStart sets isStarted, FixedUpdate ticks the simulator at the physics
 * rate, and Update turns its realSpeed into mileage that walks the car along the waypoints. The
 * simulator side calls back through OnCorner, OnFinish, ActionStep and Record to start and end
 * drifts, replay recorded actions and log best speeds. Boosts go through UseBooster for the local
 * player, and through EnemyUseBooster for AI or replayed opponents.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using Google.ProtocolBuffers;

[AddComponentMenu("Battle/AllNew Battle Car")]
public class BattleCar : MonoBehaviour, IRaceEventListener
{
	/// <summary>
	/// Kept up to date by Unity's OnBecameVisible and OnBecameInvisible callbacks below.
	/// </summary>
	public bool visible = true;
	/// <summary>
	/// Replaced in LoadDriftEffect by the four wheels found by name, in WheelName order, so indices
	/// 2 and 3 are the rear wheels.
	/// </summary>
	public Wheel[] wheels;
	public SkidmarkEmitter[] skidmarks;
	public BattleCarType battleCarType = BattleCarType.AI;

	public bool IsPlayerCar {
		get { return battleCarType == BattleCarType.PLAYER; }
	}

	
	/// <summary>
	/// The order fixes the index meaning shared by wheels and skidmarks: 0 front left, 1 front
	/// right, 2 rear left, 3 rear right.
	/// </summary>
	private static string[] WheelName = {
		"Fl", "Fr", "Rl", "Rr"
	};

	public int currentGear = 1;
	/// <summary>
	/// Two smoke systems, parented to the rear-left and rear-right wheel smoke transforms.
	/// </summary>
	private  ParticleSystem[] driftSmokes;
	private  List<ParticleSystem> boosterEffects;
	private  List<ParticleSystem> startBoosterEffects;
	private  List<ParticleSystem> missFiringEffects;
	/// <summary>
	/// Child particle systems of the speed_line prefab; IShowSpeedLineEffect uses entry 0 as the
	/// large line and entry 1 as the small one.
	/// </summary>
	private  List<ParticleSystem> boosterSpeedLine = null;
	/// <summary>
	/// Flame systems from both rear wheels, collected into one flat list.
	/// </summary>
	private  List<ParticleSystem> perfectFlame = null;
	
	private GameObject boosterVortex;

	/// <summary>
	/// Entries left null are skipped when the booster effects are spawned.
	/// </summary>
	public Transform[] boosterNodes;
	public CarSoundController carSound;
	public BattleCar opponentCar;
	/// <summary>
	/// Lane path the car is drawn along. Segment i runs from waypoints[i] to waypoints[i+1], and
	/// its length is waypointDistances[i].
	/// </summary>
	private Vector3[] waypoints;
	private float[] waypointDistances;
	/// <summary>
	/// Road-center path whose segment lengths set how fast the car moves through each lane segment.
	/// </summary>
	private Vector3[] centerWaypoints;
	private float[] centerWaypointDistances;
	/// <summary>
	/// Waypoint indices read in consecutive pairs (start, end) of each drift;
	/// currentDriftActionTriggerIndex walks through it two steps per corner.
	/// </summary>
	public int[] pathSpotIndexNearestDriftTrigger;
	private int goalWaypointIndex;
	private int currentWaypointIndex;
	/// <summary>
	/// Grows by the same mileage as realPassedRoadDistance each frame, but is seeded from lane
	/// lengths in InitFirstWaypointIndex instead of center lengths.
	/// </summary>
	public double accumPassedWaypointDistance = 0;
	/// <summary>
	/// Distance covered along the road; leftDistance, GetDistanceProgress and the position event
	/// all read it.
	/// </summary>
	public double realPassedRoadDistance = 0;
	private double totalDistanceOfRoad = 0.0;
	public RaceSimulator raceSim;
	/// <summary>
	/// Count shown on the HUD; the gate that lets UseBooster fire is GetBCount, not this field.
	/// </summary>
	private int boosterCount = 3;
	[NonSerialized]
	private double[] bCount = new double[32];
	/// <summary>
	/// Number of boosts still running; each UseBooster adds one and schedules its own removal, so
	/// overlapping boosts keep IsBoosting true.
	/// </summary>
	private int boostCount = 0;
	public float rotationSpeed = 5.0f;
	/// <summary>
	/// Filled in SetPathPoints with the start and end of every drift region, then the finish
	/// distance, and handed to the simulator.
	/// </summary>
	List<double> centerPathLengthList = new List<double>();
	List<int> driftDirList = new List<int>();
	public int currentDriftActionTriggerIndex = 0;

	public RaceActionList actionList;
	public float nTotalPerformance = 1000.0f; // 총합 퍼포먼스 속도
	/// <summary>
	/// Index of the next entry in actionList to replay; ActionStep advances it and OnStart resets
	/// it.
	/// </summary>
	private int actionCheckIndex = 0;
	private bool isStuck = false;
	public bool IsStuck {
		get { return isStuck; }
		set { isStuck = value; }
	}
	
	public CarAttributes performance;
		
	public GameObject modelRootObject;
	public GameObject bodyObject;
	private UnityEngine.Object boostLine;

	public bool isDecelelationSection = false;
	private bool isDrift = false;
	public bool IsDrift {
		get { return isDrift; }
		set { isDrift = value; }
	}
		

	public ENGINE_STATE engineState;		// Engine state is a enum type. Will be soundUpdated respectively.
	/// <summary>
	/// AI-only booster meter. ChargeBoosterForEnemy fills it by drift grade, and OnCornerEnd spends
	/// one unit for one boost.
	/// </summary>
	float boosterCharge = 0.0f;
	/// <summary>
	/// Running mean of the boost modifiers used; useNitroCount is how many values are in it.
	/// </summary>
	public float nitroEfficiencyAverage = 0f;
	int useNitroCount = 0;
	/// <summary>
	/// Time.time when OnDriftSound last started; the drift voice chain stops once
	/// driftDurThreshould seconds have passed since then.
	/// </summary>
	[NonSerialized] public float driftDurAcc = 0.0f;
	[NonSerialized] public float driftDurThreshould = 5.0f;

	public Animation carAnimation = null;
	[NonSerialized] private double speedGain = 0.0f;
	[NonSerialized] private int speedupNth;
	public float carSkipSpeed = 1f;

	// headlight renderers
	List<Renderer> headlightLeftRenderers;
	List<Renderer> headlightRightRenderers;

	private int totalBoosterCount = 0;

	public bool useBooster = false;

	private bool isStarted = false;
	private Vector3 currentWaypoint;
	/// <summary>
	/// Distance already covered along center segment currentWaypointIndex; MoveToWaypoints uses it
	/// as the fraction for placing the car in the lane segment.
	/// </summary>
	private double currentOffsetPos;
	public float driftCameraMovingSpeed;
	public int driftCameraIndex;
	/// <summary>
	/// Lane length of the current drift, summed in OnCornerStart; currentDriftCenterDistance is the
	/// center-path length of the same span.
	/// </summary>
	public double currentDriftDistance;
	public double currentDriftCenterDistance;
	public bool currentDriftIsRight;
	/// <summary>
	/// One flag per entry of pathSpotIndexNearestDriftTrigger, recreated all false in
	/// SetPathPoints.
	/// </summary>
	public bool[] driftInfoSetted;
	public bool[] driftActionEntered;
	public bool[] driftDecelelationCheck;
	/// <summary>
	/// Covered center distance of the current drift divided by its total center distance; the voice
	/// and cut-in checks compare it with driftPorgressThreshould.
	/// </summary>
	public float driftProgress;
	private double currentDriftPassedDistance;
	private float realTotalLengthMylain;
	/// <summary>
	/// True while StartDriftEffect's yaw tween runs. Update only eases the model back toward
	/// straight once this is false.
	/// </summary>
	private bool duringDriftRotating;

	private Quaternion driftStartRotation = Quaternion.identity;
	private Vector3 curDir = Vector3.zero;
	/// <summary>
	/// SmoothDamp velocity state; it must persist across frames for the damping to be continuous.
	/// </summary>
	private Vector3 curDirVel = Vector3.zero;
	private Vector3 curPosVel = Vector3.zero;
	public Vector3 driftCameraPos = Vector3.zero;
	public Vector3 driftCameraDir = Vector3.zero;
	/// <summary>
	/// Lane length over center length of the current drift, with 1 when the center length is zero.
	/// </summary>
	public double currentDriftInOutBalanceFactor = 1d;

	/// <summary>
	/// No bounds check: index must be below waypoints.Length - 1.
	/// </summary>
	private float WaypointDistance(int index) {
		return waypointDistances[index];
	}

	/// <summary>
	/// Clamps to the last center segment, so a lane index past the end of the center path reuses
	/// its final length. For example, with 10 center segments index 12 returns segment 9.
	/// </summary>
	private float CenterWaypointDistance(int index) {
		if (centerWaypointDistances.Length <= index) {
			index = centerWaypointDistances.Length - 1;
		}
		return centerWaypointDistances[index];
	}

	/// <summary>
	/// Sums lane segments fromIndex through toIndex-1. For example, (2, 5) adds segments 2, 3 and
	/// 4; any fromIndex at or past toIndex gives 0.
	/// </summary>
	public float WaypointDistance(int fromIndex, int toIndex) {
		if (fromIndex >= toIndex) {
			return 0f;
		}
		float sum = 0f;
		for (int i = fromIndex; i < toIndex; i++) {
			sum += waypointDistances[i];
		}
		return sum;
	}

	public int CurrentWaypointIndex {
		get { return currentWaypointIndex; }
		set { currentWaypointIndex = value; }
	}

	public float leftDistance {
		get {
			// Clamped at zero, so a car past the road end reports 0 left rather than a negative
			// value.
			return (float)(totalDistanceOfRoad - realPassedRoadDistance) > 0f ? (float)(totalDistanceOfRoad - realPassedRoadDistance) : 0f;
		}
	}

	public double speed {
		// These three read through to the simulator and fall back to zero or false before
		// SetPathPoints has created it.
		get { return raceSim == null ? 0d : raceSim.speed; }
	}

	public double realSpeed {
		get { return raceSim == null ? 0d : raceSim.realSpeed; }
	}

	public bool isFinished {
		get { return raceSim == null ? false : raceSim.isFinished; }
	}
	
	/// <summary>
	/// The root rigidbody is made kinematic because MoveToWaypoints sets the transform directly;
	/// physics must not push the car around.
	/// </summary>
	void Awake() {
		rotationSpeed = 5f;		
		
		Rigidbody rootRigidbody = transform.FindChild("root").GetComponent<Rigidbody>();
		rootRigidbody.isKinematic = true;		

		carAnimation = GetComponentInChildren<Animation>();

		carSound = GetComponent<CarSoundController>();
		
		// Collider & rigidbody 초기화
		sizeModifier = GameData.Instance.GetVConstNumber("sizeModifier", sizeModifier);							// 서버로부터 사이즈 일괄 조정 데이터 가져오기 (싸이즈 예민)

		// Placeholder attributes of 100 each until SetPerformance supplies the real ones.
		this.performance = CarAttributes.CreateBuilder()
			.SetAttribAcc(100)
			.SetAttribDrift(100)
			.SetAttribMaxSpd(100)
			.SetAttribStability(100)
			.Build();
	}

	/// <summary>
	/// Static, so one value is shared by every car; Awake and OnStart both refresh it.
	/// </summary>
	public static double sizeModifier = 1.0;

	// Use this for initialization
	void Start () {
		// 이펙트 초기화		
		modelRootObject = transform.FindChild("root").FindChild("Car").FindChild("Model").gameObject;
		bodyObject = modelRootObject.transform.FindChild("Eater").FindChild("Body").gameObject;
		// particle Initialize
		LoadDriftEffect();
		LoadBoosterEffect();
		AttachDriverModel();
		LoadCarAnimationClips();
		boostLine = ResourceManager.Instance.Load("Prefabs/Effect/boo_lines", typeof(GameObject));	
		
		SetCarLight(true);
		SetProjectionLight(false);
		StartCoroutine(PlayReadyVibeAnimation());
		// 차체에 카 참조 넣고 차량 연결하기
		foreach (Wheel wheel in this.wheels) {
			wheel.myCar = this;
		}
	}
	

	
	/// <summary>
	/// Call after Start, since it searches bodyObject for a child whose name ends in "_body" and
	/// gives it a VisibleSender pointing back here. It then sends the starting position once.
	/// </summary>
	public void Initialize() {
		GameObject child = Utility.FindChildObjectByName(bodyObject, "_body", Utility.FIND_CHILD_OBJECT_OPTION.POSTFIX);
		VisibleSender sender = child.AddComponent<VisibleSender>();
		sender.myCar = this;
		
		NotifyCarPos();
	}

	/// <summary>
	/// Rebuilds the left and right renderer lists on every call. Names with "_l" go left, checked
	/// before "_r". Any headlight whose name contains "02" is turned off whatever enabled says.
	/// </summary>
	public void SetCarLight(bool enabled) {
		headlightLeftRenderers = new List<Renderer>();
		headlightRightRenderers = new List<Renderer>();
		
		GameObject[] go_headlights = Utility.FindChildObjectsByName(this.gameObject, "headlight", Utility.FIND_CHILD_OBJECT_OPTION.PREFIX);
		foreach (GameObject go_headlight in go_headlights) {
			
			if (go_headlight.name.Contains("_l")) {
				headlightLeftRenderers.Add(go_headlight.GetComponent<Renderer>());
			} else if (go_headlight.name.Contains("_r")) {
				headlightRightRenderers.Add(go_headlight.GetComponent<Renderer>());
			}

			if (!go_headlight.name.Contains("02")) {
				go_headlight.SetActive(enabled);
			} else {
				go_headlight.SetActive(false);
				MeshRenderer go_renderer = go_headlight.GetComponent<MeshRenderer>();
				if (go_renderer) {
					go_renderer.enabled = false;
				}
			}
		}

		// Each side gets a visibility checker instance under headlight_l or headlight_r, which
		// reports back through OnHeadlightVisible and OnHeadlightInvisible with its isRight flag.
		if (enabled) {
			GameObject go_headlight_l_p = Utility.FindChildObjectByName(this.gameObject, "headlight_l", Utility.FIND_CHILD_OBJECT_OPTION.EQUAL);
			GameObject go_headlight_r_p = Utility.FindChildObjectByName(this.gameObject, "headlight_r", Utility.FIND_CHILD_OBJECT_OPTION.EQUAL);

			UnityEngine.Object headlightVisibleCheckerObj = ResourceManager.Instance.Load("Prefabs/Battle/HeadlightVisibleChecker");
			GameObject go_headlightVisibleChecker_l = GameObjectBrivavel.Instantiate(headlightVisibleCheckerObj) as GameObject;
			GameObject go_headlightVisibleChecker_r = GameObjectBrivavel.Instantiate(headlightVisibleCheckerObj) as GameObject;

			go_headlightVisibleChecker_l.transform.parent = go_headlight_l_p.transform;
			go_headlightVisibleChecker_l.transform.localPosition = Vector3.zero;
			go_headlightVisibleChecker_l.transform.localRotation = Quaternion.Euler(0, 0, 0);
			go_headlightVisibleChecker_l.transform.localScale = Vector3.one;

			go_headlightVisibleChecker_r.transform.parent = go_headlight_r_p.transform;
			go_headlightVisibleChecker_r.transform.localPosition = Vector3.zero;
			go_headlightVisibleChecker_r.transform.localRotation = Quaternion.Euler(0, 0, 0);
			go_headlightVisibleChecker_r.transform.localScale = Vector3.one;

			HeadlightVisibleSender sender_l = go_headlightVisibleChecker_l.GetComponent<HeadlightVisibleSender>();
			sender_l.myCar = this;
			sender_l.isRight = false;

			HeadlightVisibleSender sender_r = go_headlightVisibleChecker_r.GetComponent<HeadlightVisibleSender>();
			sender_r.myCar = this;
			sender_r.isRight = true;
		}
	}

	/// <summary>
	/// Turns every child whose name starts with "LIGHT_" on or off together.
	/// </summary>
	public void SetProjectionLight(bool enabled) {
		GameObject[] Light = Utility.FindChildObjectsByName(this.gameObject, "LIGHT_", Utility.FIND_CHILD_OBJECT_OPTION.PREFIX);
		foreach (GameObject go in Light) {
			go.SetActive(enabled);
		}
	}



	/// <summary>
	/// Changes only the displayed count; the usable count in bCount is separate.
	/// </summary>
	public void SetBoosterCount(int n) {
		this.boosterCount = n;
		BattleManager.Instance.hud.SetBooster(this.boosterCount);
	}
	
	/// <summary>
	/// In race type 3 with the LIGHTNING_START buff flag set, once the running total reaches 3
	/// while the buff counter is still 0, it bumps the counter and fires one forced boost. The
	/// counter check keeps this to a single time.
	/// </summary>
	public void AddBoosterCount(int n) {
		totalBoosterCount += n;
		if (GameData.Instance.battleStart != null && GameData.Instance.battleStart.RaceType == 3
			&& totalBoosterCount >= 3 && (GameData.Instance.battleStart.BuffFlag & (int)EnumRaceBuffType.LIGHTNING_START) > 0
			&& BattleManager.Instance.weeklyRaceBuffType2Counter[EnumRaceBuffType.LIGHTNING_START] == 0) {
			BattleManager.Instance.weeklyRaceBuffType2Counter[EnumRaceBuffType.LIGHTNING_START]++;
			BattleManager.Instance.hud.driftResult.ShowCoinEffect(EnumRaceBuffType.LIGHTNING_START);
			UseBooster(true);
		}
		this.boosterCount += n;
		BattleManager.Instance.hud.SetBooster(this.boosterCount);
	}
	
	public int GetBoosterCount() {
		return (int)this.boosterCount;
	}
	
	/// <summary>
	/// Clears all slots, then adds n single units to random slots; GetBCount then returns n. For
	/// example, n = 3 could become slots 4, 4 and 17.
	/// </summary>
	public void SetBCount(int n) {
		for ( int i = 0; i < 32; i++ ) {
			bCount [ i ] = 0;	
		}
		for ( int i = 0; i < n; i++ ) {
			++bCount [ UnityEngine.Random.Range ( 0, 31 ) ];
		}
	}

	/// <summary>
	/// Positive n adds units and negative n removes them from random slots, so a slot can go
	/// negative while the sum still moves by exactly n. n = 0 does nothing.
	/// </summary>
	public void AddBCount( int n ) {
		if ( n > 0 ) {
			for ( int i = 0; i < n ; i++ ) {
				++bCount [ UnityEngine.Random.Range ( 0, 31 ) ];
			}
		} else {
			for ( int i = 0; i < -n ; i++ ) {
				--bCount [ UnityEngine.Random.Range ( 0, 31 ) ];
			}
		}
	}

	public int GetBCount() {
		int retVal = 0;
		for ( int i = 0; i < 32; i++ ) {
			retVal += (int)bCount [ i ];	
		}
		return retVal;
	}
	

	
	// 차량 퍼포먼스 정보를 토대로 차량 물성 정보를 계산하고
	// 로컬 드리프터에 주입시킨다.
	public void SetPerformance(CarAttributes carAttributes) {
		// Stores the attributes, derives the total score and passes them to the simulator, which
		// must already exist.
		this.performance = carAttributes;
		nTotalPerformance = CommonFunction.CalculatePerformance(carAttributes);
		
		raceSim.SetPerformance(carAttributes);
	}


	public void SetSpeedAttacher(double amount, double duration) {
		raceSim.SetSpeedAttacher(amount, duration);
	}


	/// <summary>
	/// Finds each wheel by its exact name, ignoring case, then its matching "&lt;name&gt;_Skid"
	/// object, then spawns the two rear smoke systems.
	/// </summary>
	private void LoadDriftEffect() {
		this.wheels = new Wheel[4];
		for (int i = 0; i < this.wheels.Length; i++) {
			this.wheels[i] = FindObjectByName(this.gameObject, WheelName[i]).GetComponent<Wheel>();
		}
		
		this.skidmarks = new SkidmarkEmitter[4];
		
		this.driftSmokes = new ParticleSystem[2];
		for (int i = 0; i < this.skidmarks.Length; i++) {
			string name = WheelName[i] + "_Skid";
			GameObject wheel = FindObjectByName(this.gameObject, name);
			skidmarks[i] = wheel.GetComponent<SkidmarkEmitter>();
		}
		
		for (int i = 0; i < this.driftSmokes.Length; i++) {
			
			// The soft smoke prefab is used when motion blur is on.
			string path = (BattleManager.UseMotionBlur)? "Prefabs/Effect/smokeSoft" : "Prefabs/Effect/smoke";
			GameObject driftSmokeObject = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load(path) as GameObject) as GameObject;

			InheritParentVelocity ipv = driftSmokeObject.GetComponent<InheritParentVelocity>();
			ipv.attachPoint = i == 0 ? this.wheels[2].smokeTransform : this.wheels[3].smokeTransform;
			ipv.target = this;

			this.driftSmokes[i] = driftSmokeObject.GetComponent<ParticleSystem>();
			driftSmokeObject.transform.parent = ipv.attachPoint;
		}


		bool isNight = false;
		if (BattleManager.Instance != null) {
			isNight = BattleManager.Instance.IsNightScene();
		}

		Color blackSmokeColor = new Color(0.5294118f, 0.5294118f, 0.5294118f, 0.5019608f);
		Color whiteSmokeColor = new Color(1f, 1f, 1f, 0.5019608f);
		// One material copy, tinted and shared by both smokes, so the shared asset itself is never
		// changed. Night uses grey at half alpha and day uses white at half alpha.
		Material originalMaterial = this.driftSmokes[0].renderer.sharedMaterial;
		Material instancedMaterial = new Material(originalMaterial);

		if (instancedMaterial.HasProperty("_Color")) {
			instancedMaterial.SetColor ("_Color", isNight ? blackSmokeColor : whiteSmokeColor);
		}
								
		for (int i = 0, end = this.driftSmokes.Length; i < end; ++i) {
			Renderer r = this.driftSmokes[i].renderer;
			// Only swapped when the renderer still uses the original material.
			if (r.sharedMaterial == originalMaterial) r.sharedMaterial = instancedMaterial;
		}
	}
	
	/// <summary>
	/// For every non-null booster node it spawns three prefabs (booster, booster_rocket, ALS) and
	/// flattens all their child particle systems into one list per kind.
	/// </summary>
	private void LoadBoosterEffect() {
		this.boosterEffects = new List<ParticleSystem>();
		
		foreach (Transform boosterNode in this.boosterNodes) {
			if (null == boosterNode) continue;
			
			GameObject boosterEffect = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/Effect/booster") as GameObject) as GameObject;
			boosterEffect.transform.parent = boosterNode;
			boosterEffect.transform.localPosition = Vector3.zero;
			boosterEffect.transform.localRotation = Quaternion.identity;
			
			ParticleSystem[] pss = boosterEffect.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem ps in pss) {
				this.boosterEffects.Add(ps);
			}
		}
		
		
		this.startBoosterEffects = new List<ParticleSystem>();
		
		foreach (Transform boosterNode in this.boosterNodes) {
			if (null == boosterNode) continue;

			GameObject startBoosterEffect = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/Effect/booster_rocket") as GameObject) as GameObject;
			startBoosterEffect.transform.parent = boosterNode;
			startBoosterEffect.transform.localPosition = Vector3.zero;
			startBoosterEffect.transform.localRotation = Quaternion.identity;
			
			ParticleSystem[] pss = startBoosterEffect.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem ps in pss) {
				this.startBoosterEffects.Add(ps);
			}
		}

		this.missFiringEffects = new List<ParticleSystem>();
		
		foreach (Transform boosterNode in this.boosterNodes) {
			if (null == boosterNode) continue;
			
			GameObject missFiringEffect = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/Effect/ALS") as GameObject) as GameObject;
			missFiringEffect.transform.parent = boosterNode;
			missFiringEffect.transform.localPosition = Vector3.zero;
			missFiringEffect.transform.localRotation = Quaternion.identity;
			
			ParticleSystem[] pss = missFiringEffect.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem ps in pss) {
				this.missFiringEffects.Add(ps);
			}
		}

		boosterSpeedLine = new List<ParticleSystem>();
		
		GameObject boosterSpeedLobj = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/Effect/speed_line") as GameObject) as GameObject;
		// Zeroed under the car root first, then re-parented to the model root. Setting
		// transform.parent keeps the world pose, so the line keeps the car-root placement.
		boosterSpeedLobj.transform.parent = transform;
		boosterSpeedLobj.transform.localPosition = Vector3.zero;
		boosterSpeedLobj.transform.localRotation = Quaternion.identity;
		
		boosterSpeedLobj.transform.parent = this.modelRootObject.transform;

		ParticleSystem[] bsllist = boosterSpeedLobj.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in bsllist) {
			// Play, Stop, Clear leaves each line stopped and empty until ShowSpeedLineEffect
			// starts it.
			ps.Play();
			ps.Stop();
			ps.Clear();
			boosterSpeedLine.Add(ps);
		}
		
		perfectFlame = new List<ParticleSystem>();
		
		// Left and right flame prefabs go under rear wheels 2 and 3, stopped and cleared until
		// ShowPerfectFlame.
		GameObject flameobj = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/Effect/PFL") as GameObject) as GameObject;
		flameobj.transform.parent = wheels[2].smokeTransform;
		flameobj.transform.localPosition = Vector3.zero;
		flameobj.transform.localRotation = Quaternion.identity;
		
		ParticleSystem[] flamelist = flameobj.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in flamelist) {			
			ps.Stop();
			ps.Clear();
			perfectFlame.Add(ps);
		}

		GameObject flameobj2 = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/Effect/PFR") as GameObject) as GameObject;
		flameobj2.transform.parent = wheels[3].smokeTransform;
		flameobj2.transform.localPosition = Vector3.zero;
		flameobj2.transform.localRotation = Quaternion.identity;
		
		ParticleSystem[] flamelist2 = flameobj2.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in flamelist2) {			
			ps.Stop();
			ps.Clear();
			perfectFlame.Add(ps);
		}
	}
	
	/// <summary>
	/// Tries "driver" and then "Driver"; if neither child exists, no driver is added.
	/// </summary>
	void AttachDriverModel() {
		Transform driverAttachPoint = bodyObject.transform.FindChild("driver");
		if(driverAttachPoint == null) {
			driverAttachPoint = bodyObject.transform.FindChild("Driver");
		}
		if(driverAttachPoint != null) {
			GameObject driverPrefab = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/Battle/Driver")) as GameObject;
			driverPrefab.transform.parent = driverAttachPoint;
			driverPrefab.transform.localPosition = Vector3.zero;
			driverPrefab.transform.localRotation = Quaternion.identity;
			driverPrefab.transform.localScale = Vector3.one;				

		}
	}
	
	/// <summary>
	/// Same lookup as the driver, using "girl" then "Girl".
	/// </summary>
	public void AttachPassengerModel() {
		Transform attachPoint = bodyObject.transform.FindChild("girl");
		if(attachPoint == null) {
			attachPoint = bodyObject.transform.FindChild("Girl");
		}
		if(attachPoint != null) {
			GameObject seatPrefab = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/Battle/girl")) as GameObject;
			seatPrefab.transform.parent = attachPoint;
			seatPrefab.transform.localPosition = Vector3.zero;
			seatPrefab.transform.localRotation = Quaternion.identity;
			seatPrefab.transform.localScale = Vector3.one;	
		}
	}

	private void LoadCarAnimationClips() {
	}


	/// <summary>
	/// Only toggles emission; particles already alive keep playing out.
	/// </summary>
	private void SetDriftSmokes(bool isSmokes) {
		foreach (ParticleSystem driftSmoke in this.driftSmokes) {
			driftSmoke.enableEmission = isSmokes;
		}
	}


	// 레이서가 미스파이어링 시전
	public void UseMissFiring() {
		foreach (ParticleSystem es in this.missFiringEffects) {
			es.enableEmission = true;
			es.Play();
		}
	}

	// 레이서가 부스팅중?
	public bool IsBoosting {
		get {
			return (boostCount > 0);
		}
	}

	/// <summary>
	/// IncrementBoostCount and DecremntBoostCount are paired by UseBooster: one increment now and
	/// one delayed decrement.
	/// </summary>
	private void IncrementBoostCount() {
		boostCount++;
	}

	private void DecremntBoostCount() {
		boostCount--;
		if (boostCount < 0) {
			
		}
	}

	// 레이서가 부스팅용법 사용
	public bool UseBooster(bool isForced = false, bool isInstantBooster = false) {
		if (!isForced && GetBCount() <= 0) {
			return false;
		}

		IncrementBoostCount();
		// Invoke finds the method by its name string, so renaming DecremntBoostCount would leave
		// boostCount stuck above zero.
		Invoke("DecremntBoostCount", (float)(RaceSimulator.BoostDuration * 2));

		if (BattleManager.Instance.IsTutorial && TutorialManager.Instance.currentTutorialPhase == TUTORIAL_PHASE.TUTORIAL_04_NITRO) {
			TutorialManager.Instance.NextStep(true);
		}
		
		//balance point for booster usage
		BattleManager.Instance.AddBalancePoint(BattleManager.BALANCE_POINT_TYPE.USE_BOOSTER, true);
		BattleManager.Instance.battleResultScore += 50;

		if (!isForced) {
			boosterCount--;
			AddBCount(-1);
		}
		
		ShowPerfectFlame();

		foreach (ParticleSystem es in this.boosterEffects) {
			es.enableEmission = true;
			es.Play();
		}

		ShowSpeedLineEffect(3f, true);

		GameObject boosLineObj = GameObjectBrivavel.Instantiate(this.boostLine) as GameObject;
		boosLineObj.transform.parent = bodyObject.transform.parent;
		boosLineObj.transform.localPosition = Vector3.zero;
		boosLineObj.transform.localRotation = Quaternion.identity;

		float modifier = 1f;

		// Distance to the nearest drift action point, floored at 0.01 so the Pow and Log below
		// always get a positive input.
		float distance = float.PositiveInfinity;
		foreach (Vector3 v in BattleManager.Instance.driftActionPoints) {
			float d = Vector3.Distance(transform.position, v);
			if (d < distance) {
				distance = d;
			}
		}

		if (distance < 0.01f) {
			distance = 0.01f;
		}

		// Log base 0.2 of (d^0.25 × 0.1). For example, d = 16 gives 2 × 0.1 = 0.2 and a multiplier
		// of 1; d = 1 gives about 1.43; d = 10000 gives 0. Boosting nearer a drift point scores
		// higher.
		float cMultiplier = Mathf.Log(Mathf.Pow(distance, 0.25f) * 0.1f, 0.2f);
		// Log base 5 of sqrt(speed). For example, speed 25 gives 1 and speed 625 gives 2, so d =
		// 16 at speed 625 yields a modifier of 2.
		float sMultiplier = Mathf.Log(Mathf.Pow((float)raceSim.speed, 0.5f), 5f);

		modifier *= cMultiplier * sMultiplier;

		if (BattleManager.Instance.isPrologue) {
			modifier = 1f;
		}

		if (!isForced) {
			// Incremental mean. For example, an average of 1.2 over 2 uses plus a new 1.5 gives
			// (2.4 + 1.5) / 3 = 1.3.
			nitroEfficiencyAverage = (nitroEfficiencyAverage * useNitroCount + modifier) / (useNitroCount + 1);
			useNitroCount++;
		}

		BattleHelper.SetBooster(this, modifier);

		// 기존 니트로 부스트의 경우 FOV 상향 + 시간에 따른 FOV 강화
		BattleManager.Instance.followCamera.ChangeFOV(FollowCamera.FOV_USE_BOOST, 5f, 3f);
		
		// 니트로 게이지 감소
		if (BattleManager.Instance.hud) {
			BattleManager.Instance.hud.UseBooster(boosterCount);
		}

		// 니트로 사용액션을 일으켰으면 니트로 사운드 나가기
		if (IsPlayerCar) {
			OnNitroSound(1.5f);
		} else {
			OnNitroSound(1.1f);
		}
			
		if (!BattleManager.Instance.IsTutorial) {
			if (BattleManager.Instance.passengerGirlId > 0) {
				NitroGirlSoundShort(UnityEngine.Random.Range(0.01f, 0.25f));
				BattleManager.Instance.hud.ShowGirlCutIn(1.5f);
			}
		}

		
		// Each boost is logged as a race action at the simulator's current distance with its
		// modifier, and sent to the session in realtime multiplayer.
		RaceAction action = GameData.Instance.AddBoostRaceAction(raceSim.accumDistance, modifier);
		if (BattleManager.Instance.IsRealtimeMultiPlay) {
			Session.Instance._.Send(global::MsgRaceAction.CreateBuilder()
				.SetRaceAction(action)
				.Build()
			);
		}

		return true;
	}

	public void OnNitroSound(float gain) {
		if (null != carSound) {
			carSound.OnNitroSound(gain);
		}
	}

	/// <summary>
	/// Opponent boost with no bCount check or count changes. The modifier comes either from a
	/// recorded action or from OnCornerEnd's random 1.1 to 1.3, and it always enters the efficiency
	/// average.
	/// </summary>
	public void EnemyUseBooster(float modifier = 1f, bool isForced = false, bool isInstantBooster = false) {
		ShowPerfectFlame();

		foreach (ParticleSystem es in this.boosterEffects) {
			es.enableEmission = true;
			es.Play();
		}

		ShowSpeedLineEffect(3f, true);
		
		BattleHelper.SetBooster(this, modifier);
		
		nitroEfficiencyAverage = (nitroEfficiencyAverage * useNitroCount + modifier) / (useNitroCount + 1);
		useNitroCount++;

		BattleManager.Instance.nitroOpponentUsedNitro++;
		
		OnNitroSound(1.1f);
	}

	public void NitroGirlSoundShort(float secToWait) {
		StartCoroutine(INitroGirlSoundShort(secToWait));
	}

	/// <summary>
	/// Plays the short line at once; only if it played, waits secToWait and schedules a second play
	/// audioLength plus 0.01 to 0.3 s after that.
	/// </summary>
	private IEnumerator INitroGirlSoundShort(float secToWait) {
		SLog.Log("NitroGirlSoundShort");

		if (BattleManager.Instance.passengerGirlId > 0) {
			float audioLength = 0f;
			if (SoundManager.Instance.PlaySound("Battle_NitroShort", 
				BattleManager.Instance.passengerGirlId, 
				BattleManager.Instance.passengerGirlFamiliarityLevel,
				out audioLength)) {
				
				yield return new WaitForSeconds(secToWait);
				NitroGirlSoundLong(audioLength + UnityEngine.Random.Range(0.01f, 0.3f));
			}
		}
	}

	public void NitroGirlSoundLong(float secToWait) {
		StartCoroutine(INitroGirlSoundlong(secToWait));
	}

	/// <summary>
	/// Plays the same clip key after the wait, whatever the first call returned.
	/// </summary>
	private IEnumerator INitroGirlSoundlong(float secToWait) {
		SLog.Log("NitroGirlSoundLong");

		yield return new WaitForSeconds(secToWait);

		float audioLength = 0f;
		SoundManager.Instance.PlaySound("Battle_NitroShort", 
			BattleManager.Instance.passengerGirlId, 
			BattleManager.Instance.passengerGirlFamiliarityLevel,
			out audioLength);
	}





	
	/// <summary>
	/// Marks in BattleManager which side used the start boost, then starts the rocket effects and
	/// applies it through BattleHelper.
	/// </summary>
	public void UseStartBooster() {
		if(IsPlayerCar) {
			BattleManager.Instance.bPlayerPS = true;
		} else {
			BattleManager.Instance.bEnemyPS = true;
		}

		foreach (ParticleSystem es in this.startBoosterEffects) {
			es.enableEmission = true;
			es.Play();
		}

		BattleHelper.SetStartBooster(this);
	}








	
	/// <summary>
	/// Starts both rear smokes; StopWheelSpin only cuts emission, so live particles fade out on
	/// their own.
	/// </summary>
	public void PlayWheelSpin() {
		for (int i = 0; i < this.driftSmokes.Length; i++) {
			this.driftSmokes[i].enableEmission = true;
			this.driftSmokes[i].Play();
		}
	}

	public void StopWheelSpin() {
		for (int i = 0; i < this.driftSmokes.Length; i++) {
			this.driftSmokes[i].enableEmission = false;
		}
	}
	
	// Object ObjectName Finder tool
	private GameObject FindObjectByName(GameObject go, string contain) {
		if (go == null) return null;
		
		// All Objects Get
		Transform[] transforms = go.GetComponentsInChildren<Transform>();
		
		// ForEach Find Object
		foreach (Transform t in transforms) {
			if (t.name.ToLower().Equals(contain.ToLower())) {
				return t.gameObject;
			}
		}
		return null;
	}

	// 차량 주행 물성 판단
	void FixedUpdate() {
		// The simulator only ticks for a started, unstuck car with a simulator, and stops once the
		// race state reaches END.
		if (isStuck) return;
		if (raceSim == null) return;
		
		// 게임이 시작됐는가?
		if (!isStarted) {
			return;
		}
		
		// 배틀이 끝난 상태인가?
		if (BattleManager.Instance) {
			if (BattleManager.Instance.raceState == RACE_STATE.END) {
				return;
			}
		}
		
		raceSim.Tick();
	}

	// 보여지고 있는 상태인가?
	public void OnBecameVisible() {
		this.visible = true;
	}

	// 보여지는 중인가?
	public void OnBecameInvisible() {
		this.visible = false;
	}

	/// <summary>
	/// Fed by the HeadlightVisibleSender instances created in SetCarLight.
	/// </summary>
	public void OnHeadlightVisible(bool isRight) {
		foreach (Renderer r in isRight ? headlightRightRenderers : headlightLeftRenderers) {
			r.enabled = true;
		}
	}

	public void OnHeadlightInvisible(bool isRight) {
		foreach (Renderer r in isRight ? headlightRightRenderers : headlightLeftRenderers) {
			r.enabled = false;
		}
	}



	// 차가 회전함에 따라 화면을 보정하는 등 개별 업데이트
	void Update () {
		if (!isStarted) {
			return;
		}
		
		// Position follows every frame using the frame delta, while the simulator's speed advances
		// in FixedUpdate.
		MoveToWaypoints(Time.deltaTime);
		
		// 드리프트 중이고 드리프트 회전 트윈이 끝났으면
		// 매 프레임 차 각도를 원래대로 조금씩 되돌린다.
		if (isDrift && !duringDriftRotating && !isStuck) {
			// A factor of 0.1 × deltaTime makes this a slow drift back to straight once the entry
			// tween has finished.
			modelRootObject.transform.localRotation = Quaternion.Slerp(
				modelRootObject.transform.localRotation,
				Quaternion.identity,
				Time.deltaTime * 0.1f
				);
		}
	}
	
	// 차가 레이싱 시작시 활성화 되는 부분 - 그리드에서 엑셀오픈 신호발신됨...
	public void OnStart() {
		this.isStarted = true;
		this.engineState = ENGINE_STATE.ENGINE_ACCEL;
		sizeModifier = GameData.Instance.GetVConstNumber("sizeModifier", sizeModifier);									
		raceSim.OnStart();

		InitFirstWaypointIndex();
		actionCheckIndex = 0;
		if (actionList != null) {
			while(actionCheckIndex < actionList.ActionCount && actionList.GetAction(actionCheckIndex).Offset < 0) {
				actionCheckIndex++;
			}
		}

		StopWheelSpin();
	}

	public Vector3 CurrentWaypoint {
		get {
			return this.currentWaypoint;
		}
	}

	// 경로점 재지정하기
	private void InitFirstWaypointIndex() {
		
		// 경로를 하나씩 이동
		int targetWpIndex = 0;
		Vector3 targetWp = waypoints[targetWpIndex];
		
		// 경로 이전점은 실제 왔던 경로를 획득하기 위한 데이터
		Vector3 prevWp = targetWp;
		
		// 어느 경로 방향인가 - 타겟 경로가
		Vector3 dirToTarget = targetWp - transform.position;
		
		// 높이차이가 난다면...
		dirToTarget = new Vector3(dirToTarget.x, 0f, dirToTarget.z).normalized;
		
		// 방향 벡터를 구할 적용
		float moveDir = Vector3.Dot(new Vector3(transform.forward.x, 0.0f, transform.forward.z).normalized, dirToTarget);
		
		
		while (moveDir < 0.0f && targetWpIndex < waypoints.Length -1) {
			
			
			prevWp = targetWp;
			targetWp = waypoints[++targetWpIndex];
			// Segment 0 is never added: only segments from index 1 up to the one before the final
			// target count toward the passed distances.
			if (targetWpIndex > 1) {
				float waypointDistance = WaypointDistance(targetWpIndex - 1);
				accumPassedWaypointDistance	+= waypointDistance;
				realPassedRoadDistance		+= CenterWaypointDistance(targetWpIndex - 1);
			}
			
			dirToTarget = (targetWp - transform.position).normalized;
			dirToTarget = new Vector3(dirToTarget.x, 0.0f, dirToTarget.z);
			dirToTarget.Normalize();
			
			moveDir = Vector3.Dot(new Vector3(transform.forward.x, 0.0f, transform.forward.z).normalized, dirToTarget);
		}
		
		// The car sits on the segment that ends at the first waypoint ahead of it; if waypoint 0
		// is already ahead, the loop never runs and the index is 0.
		currentWaypointIndex = Mathf.Max(targetWpIndex - 1, 0);
		
		float distanceFromPrevToMe = Vector3.Distance(transform.position, prevWp);
		
		// Takes back the stretch still left to the target waypoint, which is why the loop above
		// counts whole segments.
		realPassedRoadDistance		-= Vector3.Distance(transform.position, targetWp);  

		// Maps lane progress onto the center segment. For example, 4 units into a 10-unit lane
		// segment whose center segment is 12 gives an offset of 4.8.
		currentOffsetPos = CenterWaypointDistance(currentWaypointIndex) * (distanceFromPrevToMe / WaypointDistance(currentWaypointIndex));
	}
	
	// 경로에 따른 이 드리프터의 이동 기록 -
	private void MoveToWaypoints(float dtime) {
		if (isStuck || waypoints == null || waypoints.Length == 0) return;
		
		if (currentWaypointIndex >= waypoints.Length) {
			raceSim.speed = 0;
			return;
		}
		
		// Distance for this frame: simulator speed × frame time × a global scale factor.
		double mileage = raceSim.realSpeed * dtime * RaceSimulator.speedFactor;
		this.accumPassedWaypointDistance += mileage;
		this.realPassedRoadDistance += mileage;
		
		if (isDrift) {
			currentDriftPassedDistance += mileage;
		}
		
		if (isDrift && currentDriftDistance > 0)
			driftProgress = (float)(currentDriftPassedDistance / currentDriftCenterDistance);

		Vector3 targetForward;
		targetForward = new Vector3();
		
		// 일단 이동중인 중점 wayPoint 방향점 정보로 타겟 전후방 벡터를 셋팅
		double wpDistance = this.CenterWaypointDistance(currentWaypointIndex);

		wpDistance -= this.currentOffsetPos;
		
		// 거리 기준으로 waypoint 인덱스 적용
		if (wpDistance > mileage) {
			this.currentOffsetPos += mileage;
		} else {
			// For example, with offset 3 in a 5-unit segment and mileage 4, the remaining 2 is
			// used, leaving 2, and with a next segment of 8 the offset becomes 2. On the last
			// segment the loop stops and the offset keeps its old value.
			while (currentWaypointIndex < waypoints.Length - 1) {
				mileage -= wpDistance;
				currentWaypointIndex++;
				wpDistance = this.CenterWaypointDistance(currentWaypointIndex);
				
				if (wpDistance > mileage) {
					this.currentOffsetPos = mileage;
					break;
				}
			}
		}
		
		// 경로가 가지고 있는 전방방향 벡터는 컨트롤 포인트 벡터는
		// 그대로 쓴다. 차량이 굴러가는 경로 방향은 중앙에서 왼쪽 또는 오른쪽 끝으로 보정된 경로의 중점을 써서 구한다.
		Vector3 targetPos;
		
		if (currentWaypointIndex < waypoints.Length - 1) {
			// Center-path progress chooses the point between two lane waypoints, so a longer or
			// shorter lane segment is crossed in the same time as its center segment.
			float percentOffWaypoint = (float)(this.currentOffsetPos / this.CenterWaypointDistance(currentWaypointIndex));
			targetPos = Vector3.Lerp(waypoints[currentWaypointIndex], waypoints[currentWaypointIndex + 1], percentOffWaypoint);
			targetForward = (waypoints[currentWaypointIndex + 1] - waypoints[currentWaypointIndex]).normalized;
		} else { // 도착지점...
			// At the final index the car is held at the last waypoint, facing along the last
			// segment; this needs at least two waypoints.
			targetPos = waypoints[waypoints.Length - 1];
			targetForward = (waypoints[waypoints.Length - 1] - waypoints[waypoints.Length - 2]).normalized;
		}
		
		
		// Lock X rotation 추가
		transform.position = Vector3.SmoothDamp(transform.position, targetPos, ref this.curPosVel, 0.2f);

		// 방향 벡터 돌리기
		targetForward = new Vector3(targetForward.x, 0f, targetForward.z);
		targetForward.Normalize();
		// The direction is damped (0.1 s, capped at 10) and then slerped; resetting the Euler x
		// and z leaves yaw only.
		curDir = Vector3.SmoothDamp(curDir, targetForward, ref curDirVel, 0.1f, 10.0f, dtime);
		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(curDir), this.rotationSpeed * dtime);
		transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);
		
		NotifyCarPos();
	}
	
	/// <summary>
	/// Broadcasts the car object, its position and road distance (as float) to onCarPos listeners.
	/// </summary>
	private void NotifyCarPos() {
		GameEvent.onCarPos.Invoke(this.gameObject, this.transform.position, (float)this.realPassedRoadDistance);
	}




	// 에디터에서 표시될 수 있는 경로점 Gizmos 표시
	void OnDrawGizmos () {
		
		if (waypoints != null) {	
			for (int i = 0; i < waypoints.Length; i++) {
				bool isBreakPoint = false;
				for (int j = 0; j < pathSpotIndexNearestDriftTrigger.Length; j++) {
					if (pathSpotIndexNearestDriftTrigger[j] == i) {
						isBreakPoint = true;
					}
				}
				// Waypoints that are drift trigger spots are cyan; all others are magenta.
				Gizmos.color = (isBreakPoint) ? Color.cyan : Color.magenta;
				 Gizmos.DrawSphere(waypoints[i], 0.3f);
			}
		}
	}

	#region Actions on drift events
	/// <summary>
	/// Needs a pair (start, end) at the current index and index + 1. The camera index is the
	/// midpoint capped at start + 40: for example, start 100 and end 200 give min(150, 140) = 140.
	/// </summary>
	private void OnCornerStart(bool isRightTurn) {
		int startIndex = pathSpotIndexNearestDriftTrigger[currentDriftActionTriggerIndex];
		int endIndex = pathSpotIndexNearestDriftTrigger[currentDriftActionTriggerIndex + 1];

		int middleIndex = startIndex + (int)((endIndex -startIndex) * 0.5f);

		driftCameraIndex = Mathf.Min((int)(startIndex + (endIndex - startIndex) * 0.5f), startIndex + 40);
		// The side vector is flipped by turn direction. For a forward of +z, Cross(forward, up) is
		// -x, the left side, for a right turn.
		this.driftCameraDir = (isRightTurn ? 1.0f : -1.0f) * Vector3.Cross((waypoints[driftCameraIndex + 1] - waypoints[driftCameraIndex]).normalized, Vector3.up).normalized;		
		this.driftCameraPos = waypoints[driftCameraIndex] + Vector3.up * UnityEngine.Random.Range(3f, 10f);

		this.currentDriftDistance = 0;
		this.currentDriftCenterDistance = 0;
		float driftCameraProgressDistance = 0;

		// Sums center and lane lengths from start to end-1. The camera distance is the lane total
		// taken at the first segment at or past the camera index.
		for (int i = startIndex; i < endIndex; i++) {
			this.currentDriftCenterDistance += CenterWaypointDistance(i);
			this.currentDriftDistance += WaypointDistance(i);
			if (driftCameraIndex <= i && driftCameraProgressDistance == 0)
				driftCameraProgressDistance = (float)currentDriftDistance;
		}

		this.currentDriftInOutBalanceFactor = (this.currentDriftCenterDistance == 0) ? 1d : this.currentDriftDistance / this.currentDriftCenterDistance;

		// 6 divided by the time to reach the camera spot. For example, 120 units at speed 30 take
		// 4 s, giving 1.5.
		driftCameraMovingSpeed = 6f / (driftCameraProgressDistance / (float)raceSim.speed);

		driftInfoSetted[currentDriftActionTriggerIndex] = true;

		if (BattleManager.Instance.autoDrift && IsPlayerCar) {
			BattleManager.Instance.OnDriftButton(true, false);
		}
		
		this.isDrift = true;
		this.driftProgress = 0;		
		currentDriftIsRight = isRightTurn;
		this.currentDriftPassedDistance = 0;
		
		// Advances past the start index here; OnCornerEnd advances past the end index, so the next
		// corner reads the next pair.
		this.currentDriftActionTriggerIndex++;
		
		this.engineState = ENGINE_STATE.ENGINE_DRIFT;
		
		if (!IsPlayerCar) {
			// AI cars without recorded actions, outside realtime multiplayer, get a simulated
			// entry grade and booster charge. Every non-player car shows the GREAT drift visual.
			if (!BattleManager.Instance.IsRealtimeMultiPlay && actionList == null) {
				GRADE_TYPE grade = RaceSimulator.EnemyInActionGrade;
				BattleHelper.SetDriftActionBooster(this, grade);
				ChargeBoosterForEnemy(grade);
			}
			StartDriftEffect(GRADE_TYPE.GREAT, isRightTurn);
		}

		StartCoroutine(PlayDriftVibeAnimation());

		// Tutorial
		if (IsPlayerCar && GameData.Instance != null && GameData.Instance.battleStart != null &&  GameData.Instance.battleStart.RaceType == 4 
			&& currentDriftActionTriggerIndex == BattleManager.Instance.driftActionPoints.Count - 1) {
				BattleManager.Instance.hud.BlinkNitro();
		}
	}
	
	/// <summary>
	/// Ends the drift state before the player camera and AI booster logic run, which read the index
	/// advanced here.
	/// </summary>
	private void OnCornerEnd(bool isRightTurn) {
		InclineBody(0);
		currentDriftActionTriggerIndex++;
		this.isDrift = false;

		StopDriftEffect();

		this.engineState = ENGINE_STATE.ENGINE_ACCEL;
		ShowSpeedLineEffect(1.5f, false);

		
		if (IsPlayerCar) {
			if (BattleManager.Instance.autoDrift) {
				BattleManager.Instance.OnDriftButton(true, false);
			}

			bool isPreparingNitro = false;
			if (BattleManager.Instance.driftActionPoints.Count > currentDriftActionTriggerIndex) {
				Vector3 startPos2D = new Vector3(transform.position.x, 0.0f, transform.position.z);
				Vector3 endPos2D = new Vector3(BattleManager.Instance.driftActionPoints[currentDriftActionTriggerIndex].x, 0.0f, BattleManager.Instance.driftActionPoints[currentDriftActionTriggerIndex].z);
				float distance = Vector3.Distance(startPos2D, endPos2D);
				// A player prepares nitro when the next trigger index is even and that action
				// point is more than 150 units away on the horizontal plane.
				isPreparingNitro = (currentDriftActionTriggerIndex % 2 == 0 && distance > 150.0f);
			}

			BattleManager.Instance.followCamera.ChangeToNormalDramaticCamera(isPreparingNitro, false, BattleManager.Instance.driftActionPoints.Count <= currentDriftActionTriggerIndex, false, 0f);
		} else {
			if (!BattleManager.Instance.IsRealtimeMultiPlay && actionList == null) {
				GRADE_TYPE grade = RaceSimulator.EnemyOutActionGrade;
				BattleHelper.SetDriftActionBooster(this, grade);
				ChargeBoosterForEnemy(grade);

				// One boost per corner end at most. For example, a charge of 0.9 plus a PERFECT of
				// 1.2 gives 2.1, which spends one boost and leaves 1.1 for later.
				if (boosterCharge > 1f && !BattleManager.Instance.isPrologue) {
					boosterCharge -= 1f;
					EnemyUseBooster(UnityEngine.Random.Range(1.1f, 1.3f), false, false);
				}
			}
		}
		// Tutorial
		if (IsPlayerCar && GameData.Instance != null && GameData.Instance.battleStart != null &&  GameData.Instance.battleStart.RaceType == 4 
			&& currentDriftActionTriggerIndex >= BattleManager.Instance.driftActionPoints.Count) {
				StartCoroutine(BattleManager.Instance.hud.IHideNitro(0.5f));
		}
	}
	#endregion

	private void OnTriggerEnter(Collider other) {
	}

	/// <summary>
	/// GOOD adds 0.05 to 0.0685, GREAT 0.25 to 0.345 and PERFECT 1 to 1.5; every other grade adds
	/// nothing. About four GREAT drifts fill one unit.
	/// </summary>
	private void ChargeBoosterForEnemy(GRADE_TYPE grade) {
		float amount = 0f;
		if (grade == GRADE_TYPE.GOOD) {
			amount = UnityEngine.Random.Range(0.05f, 0.0685f);
		} else if (grade == GRADE_TYPE.GREAT) {
			amount = UnityEngine.Random.Range(0.25f, 0.345f);
		} else if (grade == GRADE_TYPE.PERFECT) {
			amount = UnityEngine.Random.Range(1f, 1.5f);
		}

		boosterCharge += amount;
	}

	/// <summary>
	/// Past this drift progress (0.7) the drift voice and the girl cut-in are skipped.
	/// </summary>
	public float driftPorgressThreshould = 0.7f; 

	/// <summary>
	/// Stamps the start time and then starts the voice chain after the delay.
	/// </summary>
	public void OnDriftSound(float secToWait) {
		this.driftDurAcc = Time.time;

		StartCoroutine(IOnDriftSound(secToWait));
	}

	public IEnumerator IOnDriftSound(float secToWait) {
		yield return new WaitForSeconds(secToWait);
		OnDriftInOutSound();
	}

	public void InvokeOnDriftShowGirl(float secToWait) {
		Invoke("OnDriftInOutShowGirl", secToWait);
	}

	/// <summary>
	/// Loops through IOnDriftSound. Clips shorter than 0.705 s wait their length plus 0.5 to 0.7 s
	/// (a 0.5 s clip waits 1.0 to 1.2 s), longer ones their length plus 0.3 to 0.5 s. It stops once
	/// the time limit or progress limit is passed, or a clip fails to play.
	/// </summary>
	private void OnDriftInOutSound() {

		if (driftDurThreshould < Time.time - driftDurAcc) {
			SLog.Log("OnDriftInOutSound Skip Becuase drift is overed: " + driftDurThreshould.ToString("F1")+" seconds");
			return;
		}

		if (driftPorgressThreshould < driftProgress) {
			SLog.Log("OnDriftInOutSound Skip Becuase drift is 70% overed: " + driftProgress.ToString("F2"));
			return;
		}

		if (BattleManager.Instance.passengerGirlId > 0) {
			float audioLength = 0f;
			if (SoundManager.Instance.PlaySound("Battle_Drift", 
				BattleManager.Instance.passengerGirlId, 
				BattleManager.Instance.passengerGirlFamiliarityLevel,
				out audioLength)) {
				float sec = audioLength < 0.705f ? UnityEngine.Random.Range(audioLength + 0.5f, audioLength + 0.7f) : UnityEngine.Random.Range(audioLength + 0.3f, audioLength + 0.5f);
				StartCoroutine(IOnDriftSound(sec));
			}
		}
	}

	private void OnDriftInOutShowGirl() {
		if (driftPorgressThreshould < driftProgress) {
			SLog.Log("OnDriftInOutShowGirl Skip Becuase drift is 60% overed: " + driftProgress.ToString("F2"));
			return;
		}

		if (BattleManager.Instance.passengerGirlId > 0) {
			// The cut-in only shows at odd drift action point indices.
			if (BattleManager.Instance.currentDriftActionPointIndex % 2 == 1) {
				BattleManager.Instance.hud.ShowGirlCutIn(1.9f);
			}
		}
	}

	/// <summary>
	/// The three LEFT types return 0 and every other type returns 1.
	/// </summary>
	public static int getDriftDir(DRIFT_TYPE t) {
		if (t == DRIFT_TYPE.LEFT_180_0) {
			return 0;
		} else if (t == DRIFT_TYPE.LEFT_90_00) {
			return 0;
		} else if (t == DRIFT_TYPE.LEFT_90_01) {
			return 0;
		}
		
		return 1;
	}

	// 경로점에 워점경로 데이터와 함께 셋팅해주기 / Track.cs 참조
	// 코너 체크...
	public void SetPathPoints(Vector3[] pathPoints, Vector3[] centerPoints, float totalDistance, int[] _pathSpotIndexNearestDriftTrigger, int spotIndexNearestGoalTrigger) {
		// Both arrays need at least two points. The same path lengths feed MoveToWaypoints,
		// OnCornerStart and the skip logic.
		waypoints = pathPoints;
		centerWaypoints = centerPoints;

		waypointDistances = new float[waypoints.Length-1];
		
		totalDistanceOfRoad	= totalDistance;
		
		// Calculate distance between control points
		for (int i = 0, end = waypointDistances.Length; i < end; ++i) {
			waypointDistances[i] = Vector3.Distance(waypoints[i], waypoints[i+1]);
		}

		centerWaypointDistances = new float[centerWaypoints.Length - 1];

		for(int i = 0, end = centerWaypointDistances.Length; i < end; ++i) {
			centerWaypointDistances[i] = Vector3.Distance(centerWaypoints[i], centerWaypoints [i + 1]);
		}

		goalWaypointIndex = spotIndexNearestGoalTrigger;
		pathSpotIndexNearestDriftTrigger = _pathSpotIndexNearestDriftTrigger;

		driftInfoSetted = new bool[_pathSpotIndexNearestDriftTrigger.Length];
		driftActionEntered = new bool[_pathSpotIndexNearestDriftTrigger.Length];
		driftDecelelationCheck = new bool[_pathSpotIndexNearestDriftTrigger.Length];

		for (int i = 0; i < driftInfoSetted.Length; i++)
		{
			driftInfoSetted[i] = false;
			driftActionEntered[i] = false;
			driftDecelelationCheck[i] = false;
		}

		realTotalLengthMylain = 0;

		// Lane length from the start up to the goal waypoint.
		for(int i = 0; i < goalWaypointIndex; i++) {
			float wpDistance = WaypointDistance(i);
			realTotalLengthMylain += wpDistance;
		}

		Track trackManager = BattleManager.Instance.track;

		centerPathLengthList.Clear();
		driftDirList.Clear();
		
		// Each drift region adds its start and end in order; the finish distance, the track length
		// minus its end distance, closes the list.
		foreach( var d in trackManager.trackData.DriftRegions) {
			centerPathLengthList.Add(d.Start);
			centerPathLengthList.Add(d.End);
			driftDirList.Add(getDriftDir(d.Type));
		}

		centerPathLengthList.Add(trackManager.trackData.Length - trackManager.trackData.EndDistance);

		// A new simulator replaces any earlier one, using IsPlayerCar, so battleCarType must be
		// set before this call.
		this.raceSim = new RaceSimulator(this, !IsPlayerCar);
		raceSim.SetPath(centerPathLengthList, driftDirList);
	}
	
	// 레이스 종료 및 차량 제어 정지
	public void OnFinishRace() {
		// 차량 제어를 정지한다. - FinishRace로 처리함..
	}

	// 골인 사운드
	public void OnFinishRaceSound() {
		if (null != carSound) {
			carSound.OnFinishRace();
		}
	}
	
	public void OnStartSound() {
		if(IsPlayerCar) {
			carSound.OnGo();
		}
	}

	public void OnGearUp() {
		if (IsPlayerCar) {
			carSound.OnGearUp();
		}
	}

	public void OnGearDown() {
		if (IsPlayerCar) {
			carSound.OnGearDown();
		}
	}

	/// <summary>
	/// In tutorials it does nothing. Otherwise it shows rear skids and smoke for 1.5 s, and the
	/// player car also plays the wheelspin sound.
	/// </summary>
	public void OnStartEffect() {
		if (BattleManager.Instance.IsTutorial) return;
		
		StartCoroutine(IOnStartEffect());
		if(IsPlayerCar) {
			carSound.OnWheelspin();
		}
	}
	
	private IEnumerator IOnStartEffect() {
		// about 1.5초
		SetSkidMark (true, false);
		SetDriftSmokes (true);
			
		yield return new WaitForSeconds(1.5f);
		
		SetSkidMark (false, false);
		SetDriftSmokes (false);		
	}

	/// <summary>
	/// With includeFrontWheel false only the rear wheels 2 and 3 are touched. Asking for on when a
	/// trail is already active falls to the else branch and ends it.
	/// </summary>
	public void SetSkidMark(bool on, bool includeFrontWheel = true) {
		for (int i = includeFrontWheel ? 0 : 2; i < 4; i++) {
			if (on && !skidmarks[i].Active) {
				skidmarks[i].NewTrail(wheels[i].tireWidth);
			}
			else {
				skidmarks[i].EndTrail();
			}
		}
	}


	public void KillDriftEffect() {
		HOTween.Kill(modelRootObject.transform);
	}
	
	/// <summary>
	/// Kills running tweens, then yaws the model 70° for grades whose integer value exceeds 3 and
	/// 60° otherwise, signed by side. This takes 1.4 s or 2 s; OnEndDriftRotation then hands
	/// control to Update's slow return.
	/// </summary>
	public void StartDriftEffect(GRADE_TYPE grade, bool isRight) {
		HOTween.Kill(modelRootObject.transform);
		
		duringDriftRotating = true;
		float offset = ((isRight) ? 1 : -1) * ((int)grade > 3 ? 70 : 60);
		HOTween.To(modelRootObject.transform, ((int)grade > 3 ? 0.7f : 1f) * 2f, new TweenParms()
					.Prop("localRotation", new Vector3(0f, offset, 0))
					.OnComplete(OnEndDriftRotation)
					.Ease(EaseType.EaseOutSine)
					);

		this.driftStartRotation = Quaternion.Euler(0f, offset, 0f);
		InclineBody((isRight)? 1 : -1);

		SetSkidMark(true);
		SetDriftSmokes(true);
	}
	
	void OnEndDriftRotation() {
		duringDriftRotating = false;
	}
	
	public void StopDriftEffect() {
		// about 0.5초
		HOTween.Kill(modelRootObject.transform);	
		duringDriftRotating = false;
		
		// A small overshoot against the drift side, raised by speed and jitter. For example, a
		// right drift at realSpeed 100 with zero jitter gives -8 + 5 = -3°.
		float offset = (currentDriftIsRight ? -8f : 8f) + (float)raceSim.realSpeed * 0.05f + UnityEngine.Random.Range(-4f, 4f);
		float delayTime = 0f;

		HOTween.To(modelRootObject.transform, 0.5f, new TweenParms()
					.Prop("localRotation", new Vector3(0f, offset, 0))
					.Ease(EaseType.EaseOutSine)
					);
		// Three chained 0.5 s tweens: the overshoot, half of it in the other direction (1.5° in
		// the example), then straight. Together they take 1.5 s.
		offset *= -0.5f;
		delayTime += 0.5f;
		HOTween.To(modelRootObject.transform, 0.5f, new TweenParms()
					.Prop("localRotation", new Vector3(0f, offset, 0))
					.Delay(delayTime)
				   .Ease(EaseType.EaseInOutSine)
				  );
		delayTime += 0.5f;
		HOTween.To(modelRootObject.transform, 0.5f, new TweenParms()
					.Prop("localRotation", new Vector3(0f, 0f, 0))
					.Delay(delayTime)
					.Ease(EaseType.EaseInOutSine)
					);
		
		InclineBody(0);
		SetSkidMark(false, true);
		SetDriftSmokes (false);
	}
	
	/// <summary>
	/// Direction 0 eases body roll back to 0 and centers the wheels; ±1 rolls the body 5° that way
	/// and steers every wheel 25° toward it.
	/// </summary>
	public void InclineBody(int direction) {
		if (direction == 0) {
			HOTween.To(bodyObject.transform, 1f, new TweenParms()
				.Prop("localRotation", new Vector3(bodyObject.transform.localRotation.x,
			                                   bodyObject.transform.localRotation.y, 0))
				.Ease(EaseType.EaseInBack)
				);
			foreach (Wheel wheel in wheels) {
				wheel.HandleZero();
			}
		} else {
			HOTween.To(bodyObject.transform, 1f, new TweenParms()
			           .Prop("localRotation", new Vector3(bodyObject.transform.localRotation.x,
			                                              bodyObject.transform.localRotation.y, 5f * direction))
			           .Ease(EaseType.EaseOutBack)
			           );
			foreach (Wheel wheel in wheels) {
				wheel.Handle((direction == 1), 25f);
			}
		}
	}
	
	/// <summary>
	/// Time scale is 7 plus one for each full 100 units ahead. For example, 350 units gives 10; a
	/// target at or behind the current index gives 7.
	/// </summary>
	public void CalcSkipSpeed(int wpIndex) {
		float distance = WaypointDistance(currentWaypointIndex , wpIndex);
		int moveDistance = (int)(distance/100);
		Time.timeScale = 7f+moveDistance;
	}
	
	private System.Action callBack;
	
	/// <summary>
	/// Only one callback is held; a second call replaces the first one's callback.
	/// </summary>
	public void RunSkipAction(int wpIndex, System.Action _callBack) {
		callBack = _callBack;
		StartCoroutine(IRunSkipAction(wpIndex));
	}
	
	private IEnumerator IRunSkipAction(int wpIndex) {
		CalcSkipSpeed(wpIndex);
		// Waits until the car is past wpIndex, then restores normal time and calls the callback
		// once.
		while (currentWaypointIndex <= wpIndex) {
			yield return null;
		}
		Time.timeScale = 1f;
		if (callBack != null) {
			callBack.Invoke();
		}
		callBack=null;
		yield return null;
	}
	
	public float GetDistanceProgress() {
		if (waypoints == null) {
			return 0f;
		}
		
		// 0 ~ 1f 값
		return Mathf.Clamp01((float)(this.realPassedRoadDistance / totalDistanceOfRoad));
	}
	
	private float lastStaggerAnimationStartTime = 0f;
	public void PlayStaggerAnimation () {
	    // Runs at most once every 3 seconds, with random signs for the yaw punch (15 to 25°) and
	    // the body roll punch (8 to 12°).
	    if (Time.time - lastStaggerAnimationStartTime < 3f) return;
	    	    
		float yWay = UnityEngine.Random.Range(0f, 1f) < 0.5f ? 1f : -1f;
	    float zWay = UnityEngine.Random.Range(0f, 1f) < 0.5f ? 1f : -1f;
		
		iTween.PunchRotation(carAnimation.gameObject, iTween.Hash("islocal", true, "y", yWay * UnityEngine.Random.Range(15f, 25f), "time", 3f));
		iTween.PunchRotation(bodyObject, iTween.Hash("islocal", true, "z", zWay * UnityEngine.Random.Range(8f, 12f), "time", 3f));
		lastStaggerAnimationStartTime = Time.time;
	}

	/// <summary>
	/// Vibration amplitude in local units and the random range of each step's length in seconds.
	/// </summary>
	private float vibeAmount = 0.003f;
	private float vibeTime1 = 0.04f;
	private float vibeTime2 = 0.06f;

	private IEnumerator PlayReadyVibeAnimation () {
		if (BattleManager.Instance != null) {
			Vector3 orgPos = bodyObject.transform.localPosition;
			// Jitters the body's local y while the race state is at or before START_READY, then
			// restores the stored position. Each step also resets local x and z to 0.
			while (BattleManager.Instance.raceState <= RACE_STATE.START_READY) {
				float vibeTime = UnityEngine.Random.Range(vibeTime1, vibeTime2);
				HOTween.To(bodyObject.transform, vibeTime, new TweenParms().Prop("localPosition", new Vector3(0, orgPos.y + UnityEngine.Random.Range(-vibeAmount, vibeAmount), 0)));
				yield return new WaitForSeconds(vibeTime);
			}

			bodyObject.transform.localPosition = orgPos;
		}

		yield return null;
	}
	
	private IEnumerator PlayDriftVibeAnimation () {
		Vector3 orgPos = bodyObject.transform.localPosition;
		while (isDrift) {			
			float vibeTime = UnityEngine.Random.Range(vibeTime1, vibeTime2);
			// Drift vibration has twice the amplitude and tweens in 30% of each step. It ends on
			// the first check after OnCornerEnd clears isDrift.
			HOTween.To(bodyObject.transform, vibeTime * 0.3f, new TweenParms().Prop("localPosition", new Vector3(0, orgPos.y + UnityEngine.Random.Range(-vibeAmount, vibeAmount) * 2f, 0)));
			yield return new WaitForSeconds(vibeTime);
		}

		bodyObject.transform.localPosition = orgPos;
		yield return null;
	}
	
	public void StartBossAppear() {
		Vector3 originalPos = this.transform.position;
		float duration = 3f;
		
		// Starts 10 units behind and slides linearly back to the original spot over the duration,
		// with wheel effects on for that time.
		this.transform.position += this.transform.forward * -10f;
		
		iTween.MoveTo(this.gameObject, iTween.Hash("position",this.transform.position + this.transform.forward * 10f, "time", duration, "easetype", iTween.EaseType.linear));
		
		foreach (Wheel w in wheels) {
			w.isBossWheelEffect = true; 
		}
		
		StartCoroutine(StopBossAppear(duration));
	}
	
	private IEnumerator StopBossAppear (float time) {
		yield return new WaitForSeconds(time);
		foreach (Wheel w in wheels) {
			w.isBossWheelEffect = false; 
		}
	}
	
	/// <summary>
	/// Clears isStarted, which pauses Update and FixedUpdate; OnStart must run again to re-snap the
	/// waypoint index.
	/// </summary>
	public void ResetToStartPos () {
		raceSim.ResetToStartPos();
		this.isStarted = false;
		Transform targetStartPos = IsPlayerCar ? BattleManager.Instance.track.playerStartPos : BattleManager.Instance.track.enemyStartPos;
		transform.position = targetStartPos.position;
		transform.rotation = targetStartPos.rotation;
		
		SetSkidMark(false);
		SetDriftSmokes (false);
	}
	
	public void ShowSpeedLineEffect(float time, bool isLargeEffect = false) {
		StartCoroutine(IShowSpeedLineEffect (time, isLargeEffect));
	}
	
	/// <summary>
	/// Plays the chosen line for a fixed 2 s, then stops and clears it.
	/// </summary>
	private IEnumerator IShowSpeedLineEffect (float time, bool isLargeEffect = false) {
		ParticleSystem ps = isLargeEffect ? boosterSpeedLine[0] : boosterSpeedLine[1];
		ps.Play ();
		yield return new WaitForSeconds (2f);
		ps.Stop ();
		ps.Clear ();
	}
	
	public void ShowPerfectFlame () {
		StartCoroutine (IShowPerfectFlame ());
	}
	
	private IEnumerator IShowPerfectFlame () {
		foreach (ParticleSystem ps in perfectFlame) {
			ps.enableEmission = true;
			ps.Play ();
		}
		yield return null;
	}
	
	/// <summary>
	/// A coroutine the caller must start. It honks after 2 s, shows the hand effect 2 units above
	/// the car turned 180° for 3 s, then ends the chase camera and destroys the effect.
	/// </summary>
	public IEnumerator StartChaseEffect () {
		yield return new WaitForSeconds (2f);
		SoundManager.Instance.PlaySfx ("ba_klaxon", null);

		GameObject go = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/Effect/hand")) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero + Vector3.up * 2.0f;
		go.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.up);
		go.transform.localScale = Vector3.one;
		yield return new WaitForSeconds (3f);
		BattleManager.Instance.followCamera.OnEndChaseCamera();
		Destroy(go);
	}

	/// <summary>
	/// dir 1 is treated as a right turn. With auto drift, the player car also logs race time and
	/// speed.
	/// </summary>
	public void OnCorner(bool isCorner, int dir, double raceTime, double realSpeed) {
		if (BattleManager.Instance.autoDrift && IsPlayerCar) {
			BattleManager.Instance.driftTimeLog.Add(raceTime);
			BattleManager.Instance.speedLog.Add(realSpeed);
		}

		if (isCorner) {
			OnCornerStart(dir == 1);
		} else {
			OnCornerEnd(dir == 1);
		}
	}

	public void OnFinish(double raceTime, double realSpeed) {
		BattleManager.Instance.FinishRace(IsPlayerCar, raceTime);
		if (BattleManager.Instance.autoDrift && IsPlayerCar) {
			BattleManager.Instance.driftTimeLog.Add(raceTime);
			BattleManager.Instance.speedLog.Add(realSpeed);
		}
	}

	/// <summary>
	/// Replays every recorded action whose offset is now behind accumDistance, in order, so one
	/// call can fire several. DRIFT_EXCELLENT maps to PERFECT, and unknown drift codes stay BAD.
	/// </summary>
	public void ActionStep(double raceTime, double accumDistance) {
		if (actionList != null) {
			while (actionList.ActionCount > actionCheckIndex && actionList.GetAction(actionCheckIndex).Offset < accumDistance) {
				RaceAction action = actionList.GetAction(actionCheckIndex);
				RaceAction.Types.EnumRaceAction evt = (RaceAction.Types.EnumRaceAction)action.Action;
				if (evt == RaceAction.Types.EnumRaceAction.BOOSTER) {
					EnemyUseBooster(action.HasModifier ? action.Modifier : 1f, false, false);
				} else if (evt == RaceAction.Types.EnumRaceAction.COUNTON) {
					UseStartBooster();
				} else {
					// 드리프트 액션
					GRADE_TYPE grade = GRADE_TYPE.BAD;

					switch (evt) {
					case (RaceAction.Types.EnumRaceAction.DRIFT_BAD):
						grade = GRADE_TYPE.BAD;
						break;
					case (RaceAction.Types.EnumRaceAction.DRIFT_MISS):
						grade = GRADE_TYPE.MISS;
						break;
					case (RaceAction.Types.EnumRaceAction.DRIFT_GOOD):
						grade = GRADE_TYPE.GOOD;
						break;
					case (RaceAction.Types.EnumRaceAction.DRIFT_GREAT):
						grade = GRADE_TYPE.GREAT;
						break;
					case (RaceAction.Types.EnumRaceAction.DRIFT_EXCELLENT):
						grade = GRADE_TYPE.PERFECT;
						break;
					default:
						break;
					}

					
					BattleHelper.SetDriftActionBooster(this, grade);
					ChargeBoosterForEnemy(grade);
				}
				actionCheckIndex++;
			}
		}
	}

	/// <summary>
	/// Keeps the best corner and straight speeds for each side; only a new player best notifies the
	/// achievement listener.
	/// </summary>
	public void Record(bool isCorner, double realSpeed) {
		if (isCorner) {
			if (IsPlayerCar) {
				if (BattleManager.Instance.battleResultUserDriftBestSpeed < realSpeed) {
					BattleManager.Instance.battleResultUserDriftBestSpeed = (float)realSpeed;
					BattleManager.Instance.listener.Listen(BattleAchListener.BattleAch.CORNER);
				}
			} else {
				if (BattleManager.Instance.battleResultOpponentDriftBestSpeed < realSpeed) {
					BattleManager.Instance.battleResultOpponentDriftBestSpeed = (float)realSpeed;
				}
			}
		} else {
			if (IsPlayerCar) {
				if (BattleManager.Instance.battleResultUserStraightBestSpeed < realSpeed) {
					BattleManager.Instance.battleResultUserStraightBestSpeed = (float)realSpeed;
					BattleManager.Instance.listener.Listen(BattleAchListener.BattleAch.LINEAR);
				}
			} else {
				if (BattleManager.Instance.battleResultOpponentStraightBestSpeed < realSpeed) {
					BattleManager.Instance.battleResultOpponentStraightBestSpeed = (float)realSpeed;
				}
			}
		}
	}

	public void OnPhase(int nRegion, int oldPhase, int newPhase, double accumDistance) {
	}
}
