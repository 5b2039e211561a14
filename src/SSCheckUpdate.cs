/*
 * Runs the patch and loading screen sub-scene. InitSubScene shows either a heroine worldcup prefab
 * or an auto-scrolling carousel of girl sprites: the worldcup is used on a first run on a device
 * that is not low-memory and has no saved BGM setting. Enter starts the login, and PatchProcess
 * checks disk space and then runs PatchManager's patch with a callback that drives the labels and
 * fill sprites. Update polls PatchManager every frame for validation, download totals and the
 * version-check animation. The duringPatch flag is shared by PatchProcess, StartPatch, Update and
 * SendPatchProgress, and finishing is signalled by setting Session.Instance.curState to
 * DownloadedPatch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MATSDK;

[AddComponentMenu("UI/SubScene/SSCheckUpdate")]
public class SSCheckUpdate : SubScene
{
	public UILabel infoLabel;
	public AudioSource audio;
	[SerializeField]	private UILabel			girlNameLabel;
	[SerializeField]	private UILabel			girlDescLabel;
	[SerializeField]	private UITexture		girlTexture;
	private Dictionary<int, string>				girlId2Name;
	private Dictionary<int, string>				girlId2Desc;
	
	[SerializeField]	private UISprite		currentFileDownloadSprite;
	[SerializeField]	private UILabel			currentFileDownloadLabel;
	[SerializeField]	private UISprite		totalFileDownloadSprite;
	[SerializeField]	private UILabel			totalFileDownloadLabel;
	[SerializeField]	private UILabel			currentFileDownloadTagLabel;
	[SerializeField]	private UILabel			totalFileDownloadTagLabel;
	private AudioSource bgmAudioSource;

	public HeroineWorldcup heroineWorldcup;

	/// <summary>
	/// Seconds each preview stays on screen in IStartDisplayGirl before it moves to the next id.
	/// </summary>
	private float			girlDisplayDuration = 10.0f;
	/// <summary>
	/// Ceiling for the progress fills: a progress p is drawn as min(0.7972222, p * 0.7972222), so p
	/// = 0.5 gives about 0.399. The fill reaches 1 only where a completion path sets it directly.
	/// </summary>
	private float			limitRangeRatio = 0.7972222f;
	[SerializeField]	private UIPanel			circleGaugePanel;
	
	private GameObject girlViewObject;
	[SerializeField]	private UITexture		blackGradient01Texture;
	[SerializeField]	private UITexture		blackGradient02Texture;
	/// <summary>
	/// Cycled by the "version" patch callback, so the info label reads "Version check.", then "..",
	/// then "..." on successive callbacks.
	/// </summary>
	private string[] dotProgress = {".", "..", "..."};
	private Vector3 currentVelocity = Vector3.zero;
	[SerializeField]	private Camera			uiCamera;

	/// <summary>
	/// Set when worldcup mode is chosen. On completion it decides whether the state change waits
	/// for the worldcup's tap-to-start.
	/// </summary>
	private bool isPlayingHeroineWorldcup;
	/// <summary>
	/// True when a positive "Sound/BGM/" preference exists. The user is then treated as returning
	/// and the worldcup is skipped.
	/// </summary>
	private bool existUserCheck;
	/// <summary>
	/// True from the start of PatchProcess until the patch ends. While it is set, Update stops
	/// drawing GameData's update progress and SendPatchProgress keeps looping.
	/// </summary>
	private bool duringPatch;

	/// <summary>
	/// Both sizes are cast to float so Update can take their ratio as a fill fraction.
	/// </summary>
	private float GetCurrentDownloadFilePos()
	{
		return (float)PatchManager.Instance.currentDownloadFilePos;
	}
	private float GetTotalDownloadFileSize()
	{
		return (float)PatchManager.Instance.totalDownloadFileSize;
	}

	/// <summary>
	/// Volume settings are loaded before anything can play. The voice source starts at 70% of the
	/// saved voice volume.
	/// </summary>
	void Awake()
	{
		VolumeManager.LoadVolumeInfo();
		audio.volume = VolumeManager.volVoice * 0.7f;
	}

	// Use this for initialization
	void Start ()
	{
		this.currentFileDownloadSprite.fillAmount = 0.0f;
		this.currentFileDownloadLabel.text = string.Empty;
		this.totalFileDownloadSprite.fillAmount = 0.0f;
		this.totalFileDownloadLabel.text = string.Empty;

		// The BGM source is created and given its clip here but not started. StartPatch plays it
		// only in the non-worldcup branch.
		this.bgmAudioSource = this.gameObject.AddComponent<AudioSource>();
		this.bgmAudioSource.playOnAwake = false;
		this.bgmAudioSource.loop = true;
		AudioClip bgmClip = Resources.Load("Sound/LoadingBGM/BGM_Main03") as AudioClip;
		this.bgmAudioSource.clip = bgmClip;
	}

	void OnDestroy()
	{
		// Stops the preview coroutine, then tears down the carousel sprites and flushes caches.
		this.EndDisplayGirl();
		this.ReleaseViewResources();
	}
	public override void Exit()
	{
		// Only stops the preview coroutine. The carousel objects remain until OnDestroy.
		this.EndDisplayGirl();
	}

	public override IEnumerator InitSubScene()
	{
		Vector3 pos = girlTexture.transform.position;
		Rect rt = girlTexture.uvRect;
		// Shifts the texture's world x by (height/width - 0.5625). For example, 1280x720 gives
		// 0.5625 and no shift, while 1024x768 gives 0.75 and moves it +0.1875.
		float ratio = (float)Screen.height / (float)Screen.width;
		pos.x = pos.x + (ratio - 0.5625f);
		girlTexture.transform.position = pos;

		// The default is -1, so a missing key leaves existUserCheck false.
		if(PlayerPrefs.GetInt("Sound/BGM/" , -1) > 0)
		{
			existUserCheck = true;
		}

		string isViewedWorldcup = PlayerPrefs.GetString("heroine_worldcup");
		// GetString returns an empty string for a missing key, so a first run passes the "done"
		// test.
		if(GameData.Instance.IsLowMemoryDevice == false && isViewedWorldcup.Equals("done") == false && existUserCheck == false)
		{	// Worldcup
			GameObject workdcupObj = GameObject.Instantiate(Resources.Load("Prefabs/Loading/HeroineWorldcup")) as GameObject;
			// The prefab is parented and then given a zero local position and unit scale so it
			// sits at the sub-scene's origin.
			workdcupObj.transform.parent = base.gameObject.transform;
			workdcupObj.transform.localPosition = Vector3.zero;
			workdcupObj.transform.localScale = Vector3.one;
			if(workdcupObj != null)
			{
				heroineWorldcup = workdcupObj.GetComponent<HeroineWorldcup>();
			}
			
			this.isPlayingHeroineWorldcup = true;

			PatchManager.ResetSmoothLoading();
			
			workdcupObj.SetActive(true);
			this.heroineWorldcup.StartWorldcup();
			GameData.Instance.TraceMATEvent("TRACE_HEROINE_WORLDCUP", null);
		}
		else
		{	// Original Loading
	        // Carousel path. UpdateGirls is started by name so that ReleaseViewResources can stop
	        // it by name; Unity only stops string-started coroutines that way.
	        this.girlViewObject = GameObject.Instantiate(Resources.Load("Prefabs/Loading/GirlScrollObject")) as GameObject;
	        this.girlViewObject.transform.parent = base.gameObject.transform;
	        this.girlViewObject.transform.localPosition = Vector3.zero;
	        this.girlViewObject.transform.localScale = Vector3.one;

        	this.StartCoroutine("UpdateGirls");
		}

		yield return null;
	}

	/// <summary>
	/// Expects girlId2Name and girlId2Desc to have been built by IStartDisplayGirl. An id missing
	/// from them leaves the labels unchanged. The texture comes from "Image/GirlPreview_&lt;id&gt;"
	/// and is null if that resource is absent.
	/// </summary>
	private void SetGirl(int girlID)
	{
		if(this.girlNameLabel != null && this.girlId2Name.ContainsKey(girlID))		
			this.girlNameLabel.text = this.girlId2Name[girlID];

		if(this.girlDescLabel != null && this.girlId2Desc.ContainsKey(girlID))
			this.girlDescLabel.text = this.girlId2Desc[girlID];

		if(this.girlTexture == null)
			return;

		this.girlTexture.mainTexture = Resources.Load("Image/GirlPreview_" + girlID.ToString()) as Texture;
	}

	private void StartDisplayGirl()
	{
	}

	/// <summary>
	/// Builds the name and description lookups, shuffles the ids, and then shows the next id every
	/// girlDisplayDuration seconds, wrapping to the start. It loops until EndDisplayGirl stops it
	/// by name.
	/// </summary>
	private IEnumerator IStartDisplayGirl()
	{
		List<int> girlIDList = new List<int>();
		girlIDList.Add(20101);
		girlIDList.Add(20102);
		girlIDList.Add(20105);
		girlIDList.Add(20207);
		girlIDList.Add(20405);
		girlIDList.Add(20104);
		girlIDList.Add(20404);
		girlIDList.Add(20302);
		girlIDList.Add(20301);
		girlIDList.Add(20107);
		girlIDList.Add(20305);
		girlIDList.Add(20206);
		girlIDList.Add(20503);
		girlIDList.Add(20303);
		girlIDList.Add(20208);
		girlIDList.Add(20202);

		{
			// The lookups are rebuilt on each run. Ids without S_GirlInfo are left out, and Add
			// would throw on a repeated id, which this list does not contain.
			this.girlId2Name = new Dictionary<int, string>();
			this.girlId2Desc = new Dictionary<int, string>();
			if(GameData.Instance != null)
			{
				for(int i = 0; i < girlIDList.Count; ++i)
				{
					int gid = girlIDList[i];
					
					S_GirlInfo girlSInfo = GameData.Instance.GetSGirlInfo(gid);
					if(girlSInfo != null)
					{
						this.girlId2Name.Add(gid, GameData.Instance.GetContentText(girlSInfo.Name));
						this.girlId2Desc.Add(gid, GameData.Instance.GetContentText("GirlPreviewText_" + gid.ToString()));
					}
				}
			}
		}

		// Shuffle
		for(int i = 0; i < (girlIDList.Count); ++i)
		{
			// Fisher-Yates shuffle: Random.Range(int, int) excludes the maximum, so the swap
			// target is always in [i, Count - 1].
			int targetIndex = UnityEngine.Random.Range(i, girlIDList.Count);
			int temp = girlIDList[targetIndex];
			girlIDList[targetIndex] = girlIDList[i];
			girlIDList[i] = temp;
		}

		int index = 0;
		// Starting far in the past makes the first elapsed-time test pass, so a girl is shown on
		// the first frame.
		float lastTime = -9999.0f;
		while(true)
		{
			float elapsedTime = RealTime.time - lastTime;
			if(elapsedTime >= this.girlDisplayDuration)
			{
				this.SetGirl(girlIDList[index]);
				
				index++;
				if(index >= girlIDList.Count)
					index = 0;

				lastTime = RealTime.time;
			}
			yield return null;
		}
	}

	private void EndDisplayGirl()
	{
		this.StopCoroutine("IStartDisplayGirl");
	}

	/// <summary>
	/// Chooses the saved MainGirl's "Drift_Girls" voice, or 20102 when no MainGirl is saved. It
	/// returns the clip length in seconds, or 2.0 when the clip or audio source is missing.
	/// </summary>
	private float PlayDriftGirls()
	{
		string SFPath = "Sound/StartVoice/vo20102_Drift_Girls";
		
		if (PlayerPrefs.HasKey("MainGirl"))
		{
			int mainGirlID = PlayerPrefs.GetInt("MainGirl");
			SFPath = "Sound/StartVoice/vo" + mainGirlID + "_Drift_Girls";
		}
		
		AudioClip voiceAudioClip = Resources.Load(SFPath) as AudioClip;
		
		if (audio && voiceAudioClip)
		{
			audio.clip = voiceAudioClip;
			audio.volume = SoundManager.Instance.GetVoiceVolume();
			audio.Play();
			
			return voiceAudioClip.length;
		}
		
		return 2.0f;
	}
	
	/// <summary>
	/// After the given wait, plays the MainGirl's "Game_Start" voice. A saved MainGirl of 0 keeps
	/// the 20102 default.
	/// </summary>
	IEnumerator PlayGameStart(float wait)
	{
		yield return new WaitForSeconds(wait);
		
		string SFPath = "Sound/StartVoice/vo" + 20102 + "_Game_Start";
		
		if (PlayerPrefs.HasKey("MainGirl"))
		{
			int mainGirlID = PlayerPrefs.GetInt("MainGirl");

			if(mainGirlID != 0)
				SFPath = "Sound/StartVoice/vo" + mainGirlID + "_Game_Start";
		}
		
		AudioClip voiceAudioClip = Resources.Load(SFPath) as AudioClip;
		
		if (audio && voiceAudioClip)
		{
			audio.clip = voiceAudioClip;

			audio.volume = VolumeManager.volVoice;
			audio.Play();
		}
	}


	public override IEnumerator Enter(SubSceneParameter param=null)
	{
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.ASOP_UI_TITLE_SCENE);

		// Guests log in with an empty id. Other users first ask for the IdP id of their member
		// number and log in from the callback.
		if(HSPCore.GetInstance().GetLoginType() == HSPCore.HSPLoginType.GUEST)
		{
			GameData.Instance.LoginStart(string.Empty);
		}
		else
		{
			List<long> memberNoList = new List<long>();
			memberNoList.Add(HSPCore.GetInstance().GetMemberNo());

			float curTime = Time.time;
			// LoginStart runs in the callback, so it can happen after Enter's single yield has
			// already returned.
			HSPSocial.QueryIdpIds(memberNoList, new HSPCallback.QueryIdpIdsCallback(delegate(Dictionary<long, string> idDictionary)
			{
				float elaspedTime = Time.time;

				GameData.Instance.LoginStart(idDictionary[HSPCore.GetInstance().GetMemberNo()]);
			}));
		}
		
		yield return null;
	}

	/// <summary>
	/// Waits for PatchManager.Initialize, whose result is ignored. It then requires free space of
	/// installSize plus 10,000,000 bytes before patching or finishing.
	/// </summary>
	public IEnumerator PatchProcess()
	{
		this.duringPatch = true;
		// Initialize.

		yield return StartCoroutine(
			PatchManager.Instance.Initialize(
				delegate(bool bRet, string strRet) 
				{
				}
			)
		);
		
		double installSize = PatchManager.Instance.GetInstallSize();
		if (installSize > 0) 
		{
			double freeSpace = CheckDriveSpace.getAvailableSpaceInBytes (ResourceManager.Instance.dataPath);
			// Example: an install size of 50,000,000 bytes needs at least 60,000,000 free.
			// Otherwise a popup appears whose OK button quits the application.
			if(freeSpace < (installSize + 10000000))
			{
				PopupManager.GetInstance().AddOneButtonBasisPopup(
					OneButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert",
					string.Format(GameData.Instance.GetGameText("not_enough_disk_space", null), Utility.GetFileSize(installSize)),
					GameData.Instance.GetGameText("popup_common_ok", null),
					delegate()
					{
						Application.Quit();
					},
					Vector3.zero
				);
				
				yield break;
			}
		}
		
		double downloadSize = PatchManager.Instance.GetDownloadPatchSize();
		if(downloadSize > 0)
		{
			yield return this.StartCoroutine(this.StartPatch());
		}
		else
		{
			// With nothing to download, the gauge is shown full and the state moves to
			// DownloadedPatch before FinishPatch is awaited.
			this.infoLabel.text = "Complete";
			this.currentFileDownloadSprite.fillAmount = 1.0f;
			this.currentFileDownloadLabel.text = "100";

			this.bPatchFinished = true;
			Session.Instance.curState = Session.SN_State.DownloadedPatch;
			yield return StartCoroutine(PatchManager.Instance.FinishPatch());
			this.duringPatch = false;
		}
		yield return null;
	}
	
	private bool bPatchFinished = false;
	/// <summary>
	/// Index into dotProgress, wrapped back to 0 after the last entry.
	/// </summary>
	private int dotProgressIndex = 0;
	/// <summary>
	/// The Escape key reopens this popup when it is set and not closing.
	/// </summary>
	private Popup patchDownloadPopup;
	
	/// <summary>
	/// When a patch is available, this picks worldcup mode or BGM, may start tracing, and runs
	/// PatchManager.Patch with a UI callback. Otherwise it marks the patch as downloaded at once.
	/// </summary>
	private IEnumerator StartPatch()
	{
		this.infoLabel.text = "Version check...";

		// Start Patch
		if(PatchManager.Instance.patchAvailable)
		{
			string isViewedWorldcup = PlayerPrefs.GetString("heroine_worldcup");

			// Same preference checks as InitSubScene but without the low-memory test. On a
			// low-memory device the flag can be set while heroineWorldcup stays null.
			if(isViewedWorldcup.Equals("done") == false && this.existUserCheck == false)
			{	// Worldcup
				this.isPlayingHeroineWorldcup = true;
				PatchManager.ResetSmoothLoading();
				// Shrinks the circle gauge to 90% while the worldcup is showing.
				this.circleGaugePanel.gameObject.transform.localScale = Vector3.one * 0.9f;
				GameData.Instance.TraceMATEvent("TRACE_HEROINE_WORLDCUP", null);
			}
			else
			{	// Original
				bgmAudioSource.Play();
			}

			// Tracing runs only when the "shared" preference is missing or negative.
			if(PlayerPrefs.GetInt("shared", -1) < 0)
			{
				StartCoroutine("SendPatchProgress");
			}

			
			yield return StartCoroutine(
				PatchManager.Instance.Patch(delegate(bool bRet, string strRet, float progress)
				{
					if (false == bRet) 
					{
						if (false == PatchManager.Instance.bCheckedFirstPatchFile)
						{
							// Before the first patch file is checked, this shows the fractional
							// part of the animated counter. For example, 2.4 gives 0.4: a fill of
							// about 0.319 and a label of "40".
							float progressAmount = this.versionCheckProgressAmount % 1f;
							this.currentFileDownloadSprite.fillAmount = Mathf.Min(limitRangeRatio, progressAmount * limitRangeRatio);
							this.currentFileDownloadLabel.text = ((int)(progressAmount * 100)).ToString();
						}
					} 
					else 
					{
						if (strRet == "complete")
						{
							this.infoLabel.text = "Complete";
							this.currentFileDownloadSprite.fillAmount = 1.0f;
							this.currentFileDownloadLabel.text = "100";
							this.totalFileDownloadSprite.fillAmount = 1.0f;
							this.totalFileDownloadLabel.text = "100";
							
							// If no worldcup instance exists, the state changes at once. Otherwise
							// the worldcup is marked as done and the state waits for the player's
							// tap.
							if(isPlayingHeroineWorldcup == false || null == heroineWorldcup)
							{
								Session.Instance.curState = Session.SN_State.DownloadedPatch;	
							}
							else
							{
								PlayerPrefs.SetString("heroine_worldcup", "done");

								circleGaugePanel.gameObject.SetActive(false);
								GameData.Instance.TraceMATEvent("TRACE_HEROINE_WORLDCUP", null);
								heroineWorldcup.SetTapToStart(delegate()
								{
									Session.Instance.curState = Session.SN_State.DownloadedPatch;
								});
							}
						}
						else if (strRet == "version")
						{
							this.infoLabel.text = "Version check" + this.dotProgress[this.dotProgressIndex++];
							if (this.dotProgressIndex >= this.dotProgress.Length)
								this.dotProgressIndex = 0;
							this.currentFileDownloadSprite.fillAmount = this.versionCheckProgressAmount % 1;

						}
						else
						{
							this.infoLabel.text = "Update";
							// Progress is clamped to 0..1 so the label stays within 0 to 100.
							float amount = Mathf.Clamp01(progress);
							this.currentFileDownloadSprite.fillAmount = Mathf.Min(limitRangeRatio, amount * limitRangeRatio);
							this.currentFileDownloadLabel.text = ((int)(amount * 100.0f)).ToString();
						}
					}
				})
			);
		}
		else 
		{
			Session.Instance.curState = Session.SN_State.DownloadedPatch;
		}
		// Clearing the flag ends SendPatchProgress's loop and lets Update resume its non-patch
		// progress display.
		this.duringPatch = false;
		yield return null;
	}

	/// <summary>
	/// Sends a start event, then every 30 seconds an event named by the elapsed seconds
	/// (PatchTrace30, PatchTrace60, and so on). It sends an end event carrying the number of
	/// 30-second ticks, so 90 seconds sends "3". The flag is checked only after each wait, so the
	/// end event can lag by up to 30 seconds.
	/// </summary>
	private IEnumerator SendPatchProgress()
	{
		float freq = 30.0f;
		float accumFreq = 0.0f;
		MATSDK.MATBinding.MeasureEvent( new MATEvent("PatchTraceStart"){ attribute1 = "0", attribute2 = totalFileDownloadLabel.text});

		while(duringPatch)
		{
			yield return new WaitForSeconds(freq);

			accumFreq += freq;
			MATSDK.MATBinding.MeasureEvent( new MATEvent("PatchTrace" + accumFreq.ToString("F0")){ attribute1 = totalFileDownloadLabel.text});
		}

		MATSDK.MATBinding.MeasureEvent( new MATEvent("PatchTraceEnd"){ attribute1 = (accumFreq / 30.0f).ToString("F0")});
		yield return null;
	}

	// Update is called once per frame
	void Update ()
	{
		// Nothing is polled until GameData exists.
		if(GameData.Instance == null) return;

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if(patchDownloadPopup != null && patchDownloadPopup.isClosing == false)
			{
				patchDownloadPopup.Open();
			}
		}

		if(PatchManager.Instance.patchAvailable) 
		{
			// Grows by 0.3 per second while a patch is available. Its fractional part, which the
			// fills use, wraps about every 3.33 seconds.
			this.versionCheckProgressAmount += (Time.smoothDeltaTime * 0.3f);
		}

		// Validation progress takes precedence over the generic update display.
		if (PatchManager.Instance.duringValidate)
		{
			this.infoLabel.text = "Validate";
			float progress = PatchManager.Instance.validateProgress;

			this.currentFileDownloadSprite.fillAmount = Mathf.Min(limitRangeRatio, progress * limitRangeRatio);
			this.currentFileDownloadLabel.text = ((int)(progress * 100.0f)).ToString();
		}
		else
		{
			if (this.duringPatch == false)
			{
				this.infoLabel.text = "Update";
				float progress = GameData.Instance.GetUpdateProgress();
				this.currentFileDownloadSprite.fillAmount = Mathf.Min(limitRangeRatio, progress * limitRangeRatio);
				this.currentFileDownloadLabel.text = ((int)(progress * 100.0f)).ToString();
			}
		}
		
		// The guard avoids dividing by a zero total size; without a total, the fill is reset to 0.
		if(0ul < PatchManager.Instance.totalDownloadFileSize)
		{
			float progress = Mathf.Min(1.0f, this.GetCurrentDownloadFilePos() / this.GetTotalDownloadFileSize());
			this.totalFileDownloadSprite.fillAmount = Mathf.Min(limitRangeRatio, progress * limitRangeRatio);
			this.totalFileDownloadLabel.text = ((int)(progress * 100.0f)).ToString();
			
			// On low-memory devices, or when forcedGCSwitch is on, a collection runs once per new
			// 10% step. For example, 37% gives step 3 and collects only when gcFreq was below 3.
			if(this.duringPatch == true && (PatchManager.Instance.bLowDevice == true || GameData.Instance.GetVConstNumber("forcedGCSwitch", 0) > 0))
			{
				int newGCFreq = ((int)(progress * 100.0f)) / 10 ;
				if(newGCFreq > this.gcFreq)
				{
					this.gcFreq = newGCFreq;
					GC.Collect();
				}
			}
		}
		else
		{
			this.totalFileDownloadSprite.fillAmount = 0.0f;
			this.totalFileDownloadLabel.text = "0";
		}
	}

	private float versionCheckProgressAmount = 0.0f;
	private int gcFreq = 0;
	
	
	/// <summary>
	/// Evaluated at a sprite's distance from the view centre, normalised to 0..1 over 640 units.
	/// Its output is inverted to get the scale factor.
	/// </summary>
	[SerializeField]	private UnityEngine.AnimationCurve girlScaleAnimCurve;
	
	private float girlScrollX = 0.0f;
	private UIPanel girlViewScrollPanel;
	private UIWidget girlViewHelperWidget;
	private GameObject girlViewListRoot;
	private UIAtlas girlAtlas;
	/// <summary>
	/// Atlas sprite names for the carousel, read for the first girlCount entries.
	/// </summary>
	private int[] girlIDList =  new int[]{20101, 20105, 20106, 20107, 20202, 20204, 20207, 20208, 20302, 20402, 20403, 20404, 20405, 20503, 20504, 20505};
		
	/// <summary>
	/// Creates one sprite per id in a row, centres the view on the middle one, then every frame
	/// scales, tints, orders and culls each sprite by its distance from the current scroll point.
	/// </summary>
	private IEnumerator UpdateGirls()
	{
		this.girlViewObject.SetActive(true);
		
		this.girlViewScrollPanel = this.girlViewObject.GetComponentInChildren<UIPanel>();
		
		Transform tr1 = this.girlViewObject.transform.FindChild("GirlViewObject/ViewListRoot");
		this.girlViewListRoot = tr1.gameObject;
		
		Transform tr2 = this.girlViewObject.transform.FindChild("GirlViewObject/ViewScrollPanel/ScrollHelper");
		this.girlViewHelperWidget = tr2.gameObject.GetComponent<UIWidget>();
		
		this.girlAtlas = Resources.Load("Loading/UILoadingGirlsAtlas", typeof(UIAtlas)) as UIAtlas;
		
		int totalCellWidth = this.girlCount * this.girlCellWidth;		
		
		// With 16 cells of 200, the helper width is 3200 + 1280 - 200 = 4280.
		this.girlViewHelperWidget.width = totalCellWidth + 1280 - this.girlCellWidth;
		
		// For an even count, adding half a cell centres the row: positions run from -1500 to 1500
		// in steps of 200.
		float addSizeX = ((this.girlCount % 2) == 0 ? this.girlCellWidth * 0.5f : 0.0f);
		
		for(int i = 0; i < this.girlCount; ++i)
		{
			GameObject obj = new GameObject("Girl_" + i.ToString());
			UISprite sprite = obj.AddComponent<UISprite>();
			sprite.atlas = this.girlAtlas;
			sprite.autoResizeBoxCollider = true;
			sprite.width = 567;
			sprite.height = 1024;
			sprite.spriteName = this.girlIDList[i].ToString();
			obj.transform.parent = this.girlViewListRoot.transform;
			obj.transform.localPosition = new Vector3(i * this.girlCellWidth - totalCellWidth * 0.5f + addSizeX, -152.0f, 0.0f);
			obj.transform.localScale = Vector3.one;
			
			BoxCollider coll = obj.AddComponent<BoxCollider>();
			
			girlObjectList.Add(obj);
			girlPosList.Add(obj.transform.localPosition);
		}
		
		this.girlViewIndex = this.girlCount / 2;
		
		// Start equals end, so IMoveViewPos jumps straight to index 8 (x = 100) and begins
		// auto-scrolling after 3 seconds.
		object[] scrollArgs = new object[2]{new Vector2(this.girlPosList[this.girlViewIndex].x, this.girlPosList[this.girlViewIndex].x), 0.0f};
		this.StartCoroutine("IMoveViewPos", scrollArgs);
		
		yield return null;
		
		Vector3 pos = this.girlViewListRoot.transform.localPosition;
		// The frustum planes are computed once, so later camera movement is not reflected in the
		// culling.
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(this.uiCamera);
		
		while(true)
		{
			pos.x = this.girlScrollX;
			this.girlViewListRoot.transform.localPosition = pos;
			
			for(int i = 0; i < this.girlCount; ++i)
			{
				GameObject girlObject = this.girlObjectList[i];
				Vector3 girlPos = this.girlPosList[i];
				
				// The list root is shifted by girlScrollX, so -girlScrollX is the local x that
				// appears at the view centre.
				float distance = -this.girlScrollX - girlPos.x;
				
				bool bPositive = (-this.girlScrollX < girlPos.x);
				
				float absDistance = Mathf.Min(640.0f, Mathf.Abs(distance));
				
				// With a curve running from 0 to 1, a centred sprite gets scale 1 and one 640 or
				// more units away gets 0.5.
				float ratio = 1.0f - this.girlScaleAnimCurve.Evaluate(absDistance / 640.0f);
				
				float newRatio = Mathf.Lerp(0.5f, 1.0f, ratio);
				
				girlObject.transform.localPosition = girlPos;
				girlObject.transform.localScale = Vector3.one * newRatio;
				
				// Brightness is the square of the scale, so a half-size sprite is drawn at 0.25
				// grey. Alpha is forced to 1.
				Color newColor = Color.white * newRatio * newRatio;
				newColor.a = 1.0f;
				
				UISprite sprite = girlObject.GetComponent<UISprite>();
				sprite.color = newColor;
				// Larger sprites draw on top. At equal scale, the sprite right of centre wins by
				// 1.
				sprite.depth = (int)((newRatio * 100)  + (bPositive ? 1 : 0));
				
				// Sprites whose collider bounds fall outside the camera frustum are hidden.
				bool isVisible = GeometryUtility.TestPlanesAABB(planes, girlObject.GetComponent<BoxCollider>().bounds);
				if(isVisible == true)
				{
					sprite.enabled = true;
				}
				else
				{
					sprite.enabled = false;
				}
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Setting the list to null makes a second call skip the destroy loop. The atlas reference is
	/// dropped before UnloadUnusedAssets so that it can be freed.
	/// </summary>
	private void ReleaseViewResources()
	{
		this.StopCoroutine("UpdateGirls");
		
		if(this.girlObjectList != null)
		{
			int count = this.girlObjectList.Count;
			for(int i = 0; i < count; ++i)
			{
				UnityEngine.Object.DestroyObject(this.girlObjectList[i]);
			}
			
			this.girlObjectList.Clear();
			this.girlObjectList = null;
		}
		
		this.girlAtlas = null;
		
		if(ResourceManager.Instance != null)
		{
			ResourceManager.Instance.CleanupCache();
		}
		
		GameData.Instance.UnloadPreText();
		
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}
	
	private List<Vector3> girlPosList = new List<Vector3>();
	private List<GameObject> girlObjectList = new List<GameObject>();
	
	/// <summary>
	/// Must not exceed the length of girlIDList.
	/// </summary>
	private int girlCount = 16;
	private int girlCellWidth = 200;
	
	/// <summary>
	/// True while a move runs. The tap handlers ignore input while it is set, but RepeatScroll
	/// calls the Click methods directly.
	/// </summary>
	private bool isScroll = false;
	private int girlViewIndex = 0;
	/// <summary>
	/// Direction of the automatic ping-pong scroll.
	/// </summary>
	private bool bRight = true;
	
	public void OnClickScreenLeftArea()
	{
		if(isScroll == true) return;

		ClickScreenLeftArea();
	}

	/// <summary>
	/// Moves one cell toward a higher index and does nothing at the last one. The index changes
	/// before the animation runs, and the returned index lets RepeatScroll detect the end.
	/// </summary>
	public int ClickScreenLeftArea(float delay=0.0f)
	{
		bRight = false;
		if(this.girlViewIndex < this.girlPosList.Count - 1)
		{
			object[] scrollArgs = new object[2]{new Vector2(this.girlPosList[this.girlViewIndex].x, this.girlPosList[this.girlViewIndex + 1].x), delay};
			// Stopping by name also cancels a pending 3-second wait and its RepeatScroll.
			StopCoroutine("IMoveViewPos");
			StartCoroutine("IMoveViewPos", scrollArgs);
			this.girlViewIndex++;
		}
		return this.girlViewIndex;
	}
	
	public void OnClickScreenRightArea()
	{
		if(isScroll == true) return;

		ClickScreenRightArea();
	}

	public int ClickScreenRightArea(float delay=0.0f)
	{
		bRight = true;
		if(0 < this.girlViewIndex)
		{
			object[] scrollArgs = new object[2]{new Vector2(this.girlPosList[this.girlViewIndex].x, this.girlPosList[this.girlViewIndex - 1].x), delay};
			StopCoroutine("IMoveViewPos");
			StartCoroutine("IMoveViewPos", scrollArgs);
			this.girlViewIndex--;
		}
		
		return this.girlViewIndex;
	}
	
	/// <summary>
	/// Animates girlScrollX over 0.3 seconds with SmoothStep, bracketed by Enter/ExitSmoothLoading.
	/// It then waits 3 seconds and calls RepeatScroll, which starts the next move, so the carousel
	/// keeps cycling until it is stopped.
	/// </summary>
	private IEnumerator IMoveViewPos(object[] args)
	{
		PatchManager.EnterSmoothLoading();

		this.isScroll = true;
		Vector2 startEndVector = (Vector2)args[0];
		float delay = (float)args[1];
		if(delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}

		if(startEndVector.x == startEndVector.y)
		{
			this.girlScrollX = startEndVector.y;
			PatchManager.ExitSmoothLoading();

			yield return new WaitForSeconds(3f);
			RepeatScroll();
			yield break;
		}
		
		float curTime = 0.0f;
		float endTime = 0.3f;
	
		while(curTime < endTime)
		{
			this.girlScrollX = Mathf.SmoothStep(startEndVector.x, startEndVector.y, curTime / endTime);
			curTime += Time.smoothDeltaTime;
			yield return null;
		}
		
		this.girlScrollX = startEndVector.y;
		
		this.isScroll = false;
		PatchManager.ExitSmoothLoading();

		yield return new WaitForSeconds(3f);
		RepeatScroll();
	}

	/// <summary>
	/// Ping-pong: at index 0 while moving right, ClickScreenRightArea returns 0, which equals
	/// curIndex, so the direction flips and the view moves to index 1.
	/// </summary>
	private void RepeatScroll()
	{
		int curIndex = girlViewIndex;

		if(this.bRight)
		{
			if (ClickScreenRightArea() == curIndex)
			{
				this.bRight = false;
				ClickScreenLeftArea();
			}
		}
		else
		{
			if(ClickScreenLeftArea() == curIndex)
			{
				this.bRight = true;
				ClickScreenRightArea();
			}
		}
	}

	public void ShowGaugePanel(bool bShow)
	{
		this.circleGaugePanel.gameObject.SetActive(bShow);
	}	
}
