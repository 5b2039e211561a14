using UnityEngine;

public class FPSDisplay : MonoBehaviour {
	private float timeA;
	public int fps;
	public int lastFPS;
	/// <summary>
	/// -1 means no sample has been taken yet.
	/// </summary>
	public int minFPS = -1;
	public int maxFPS = -1;
	
	private double totFPS = 0;
	private int sampleCnt = 0;

	public double avgFPS {
		get {
			// Reads 0 until the first one-second sample.
			return sampleCnt > 0 ? (totFPS / sampleCnt) : 0;
		}
	}

	private static FPSDisplay _instance = null;
	public static FPSDisplay Instance {
		get {
			return _instance;
		}
	}

	//prevents leakage if the game restarts
	void Awake()
	{
		_instance = this;
	}

	void OnDestroy() {
		_instance = null;
	}

	static string CliVer = "1.2";

	/// <summary>
	/// A new report for the track about to be raced: the samples start again from this moment.
	/// </summary>
	public void InitReport(string track)
	{
		timeA = Time.time;
		fps = 0;
		lastFPS = 0;
		minFPS = -1;
		maxFPS = -1;
		totFPS = 0;
		sampleCnt = 0;
		Debug.Log("FPS report " + CliVer + ": track " + track);
	}

	// Use this for initialization
	void Start () {
		timeA = Time.time;
		GameObject.DontDestroyOnLoad(this);
	}

	// Update is called once per frame
	void Update () {
		
		if( Time.time - timeA > 1.0f) {
			// The +1 counts the frame that crossed the boundary. Example: 29 counted frames plus
			// this one gives 30.
			lastFPS = fps + 1;
			timeA = Time.time;
			fps = 0;
			totFPS += lastFPS;
			sampleCnt++;

			if (minFPS == -1)
				minFPS = lastFPS;
			else if (minFPS > lastFPS)
				minFPS = lastFPS;
			
			if (maxFPS == -1)
				maxFPS = lastFPS;
			else if (maxFPS < lastFPS)
				maxFPS = lastFPS;
		}
		else {
			fps += 1;
		}

		this.GetComponent<UILabel>().text = lastFPS.ToString();
	}
}
