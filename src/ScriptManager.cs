using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the girls' scripts: lines are queued (from the script table, from the server's script
/// set, or as single commands) and RunScript plays the queue in order. A speech line shows its
/// text and waits for a tap (OnClickNext); commands bring girls in and out and turn to one, change
/// the background, show a date notice, wait, fade the scene out, or call back the object that asked
/// for the script.
/// </summary>
public class ScriptManager : MonoBehaviour
{
	/// <summary>One queued line: a command, or a speech line (command TEXT).</summary>
	private class ScriptLine
	{
		public string command;
		public string text;
		public string[] param;
		public S_Script script;
	}

	public const string TEXT = "TEXT";
	private const float FadeDuration = 0.5f;

	private static ScriptManager instance = null;

	public static ScriptManager Instance
	{
		get { return instance; }
	}

	[SerializeField] UIPanel panel;
	[SerializeField] UILabel nameLabel;
	[SerializeField] UILabel textLabel;
	[SerializeField] GameObject swallowTouchObject;

	/// <summary>The object the CALLBACK command sends its message to.</summary>
	[NonSerialized] public GameObject callbackTarget = null;
	/// <summary>Whether the queued script came from the server (MsgLoadScript).</summary>
	[NonSerialized] public bool isServerScript = false;

	private Queue<ScriptLine> lines = new Queue<ScriptLine>();
	private bool isProcessing = false;
	private bool waitingForTap = false;
	private bool hideAtEnd = true;
	private int defaultDepth;
	private int girlLayer;
	private UIGirl focusedGirl = null;
	private Action onFinish = null;
	private MsgScriptProgressAns progressAnsBackup = null;
	private Dictionary<string, UIGirl> girlsOnStage = new Dictionary<string, UIGirl>();
	private GameObject background = null;
	private bool hideTopBarUntilEnd = false;

	/// <summary>The background the CHANGE command set last.</summary>
	public string Background { get; private set; }

	public bool IsProcessing
	{
		get { return isProcessing; }
	}

	void Awake()
	{
		instance = this;
		defaultDepth = panel.depth;
		girlLayer = gameObject.layer;
		swallowTouchObject.SetActive(false);
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	#region Loading

	/// <summary>Queues a command with its parameters.</summary>
	public void LoadScript(string command, string text = null, string param1 = null, string param2 = null, string param3 = null, string param4 = null, int option = 0)
	{
		ScriptLine line = new ScriptLine();
		line.command = command;
		line.text = text;
		line.param = new string[] { param1, param2, param3, param4, option.ToString() };
		lines.Enqueue(line);
	}

	/// <summary>Queues the lines of a girl's script at a familiarity level (-1: any).</summary>
	public void LoadScript(int girlID, string scriptName, int familiarityLevel = -1, bool restrictCheck = false)
	{
		foreach (S_Script script in GameData.Instance.GetScript(scriptName, girlID, familiarityLevel, restrictCheck))
			Enqueue(script);
	}

	/// <summary>Queues a girl's script at the familiarity level she has, and plays it if asked.</summary>
	public void LoadGirlScript(int girlID, string scriptName, bool run = false)
	{
		foreach (S_Script script in GameData.Instance.GetScript(scriptName, girlID))
			Enqueue(script);
		if (run)
			RunScript();
	}

	/// <summary>
	/// One line of the girl's script, picked at random, for a single speech bubble; queued too
	/// unless only asked for. Null when the script has no line.
	/// </summary>
	public S_Script LoadSingleTextScript(int girlID, string scriptName, bool onlyGet = false)
	{
		List<S_Script> scripts = GameData.Instance.GetScript(scriptName, girlID);
		if (scripts.Count == 0)
			return null;
		S_Script script = scripts[UnityEngine.Random.Range(0, scripts.Count)];
		if (!onlyGet)
			Enqueue(script);
		return script;
	}

	/// <summary>Queues the scripts the server calls.</summary>
	public void LoadScriptSet(ScriptSet scriptSet)
	{
		foreach (CallScript call in scriptSet.CallScriptList)
			LoadScript(call.Girlid, call.Name, call.FmLevel, true);
	}

	/// <summary>
	/// A script set from the server; with a state it plays at once, and a top bar the state hid
	/// (SessionEventHandler) comes back when it has played.
	/// </summary>
	public void OnMsgLoadScript(ScriptSet scriptSet, ScriptState state = null)
	{
		isServerScript = true;
		LoadScriptSet(scriptSet);
		if (state != null)
		{
			hideTopBarUntilEnd |= state.HasHideTopBar && state.HideTopBar;
			RunScript();
		}
	}

	public void OnMsgScriptProgressAns(MsgScriptProgressAns msg)
	{
		progressAnsBackup = msg;
	}

	public void ResetProgressAnsBackup()
	{
		progressAnsBackup = null;
	}

	private void Enqueue(S_Script script)
	{
		ScriptLine line = new ScriptLine();
		line.command = TEXT;
		line.text = GameData.Instance.GetScriptText(script);
		line.param = new string[] { script.Id.ToString() };
		line.script = script;
		lines.Enqueue(line);
	}

	#endregion

	#region Playing

	/// <summary>
	/// Plays the queue; the callback runs when it has played out. While it plays, lines queued
	/// and callbacks given join the running play.
	/// </summary>
	public void RunScript(bool hideAtEnd = true, Action onFinish = null)
	{
		this.hideAtEnd = hideAtEnd;
		this.onFinish += onFinish;
		if (isProcessing)
			return;
		isProcessing = true;
		StartCoroutine(Play());
	}

	private IEnumerator Play()
	{
		while (lines.Count > 0)
		{
			ScriptLine line = lines.Dequeue();
			yield return StartCoroutine(PlayLine(line));
		}
		textLabel.text = string.Empty;
		nameLabel.text = string.Empty;
		if (hideAtEnd)
			ClearStage();
		if (hideTopBarUntilEnd && MainsceneUIManager.GetInstance() != null)
			MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
		hideTopBarUntilEnd = false;
		isProcessing = false;
		isServerScript = false;
		Action finished = onFinish;
		onFinish = null;
		if (finished != null)
			finished();
	}

	private IEnumerator PlayLine(ScriptLine line)
	{
		switch (line.command)
		{
			case TEXT:
				textLabel.text = line.text;
				if (line.script != null)
				{
					S_GirlInfo girl = GameData.Instance.GetSGirlInfo(line.script.Id);
					// Her memory of this script opens, or gains the scene of its familiarity level.
					GameData.Instance.UpdateGirlMemory(line.script.Id, line.script.ScriptName, line.script.FamiliarityLv);
					nameLabel.text = girl != null ? GameData.Instance.GetContentText(girl.Name) : string.Empty;
					if (focusedGirl != null && line.script.HasParameter1)
						focusedGirl.SetFace(line.script.Parameter1);
					if (focusedGirl != null && line.script.HasParameter2)
						yield return StartCoroutine(ISetGirlDress(focusedGirl, line.script.Parameter2));
				}
				waitingForTap = true;
				while (waitingForTap)
					yield return null;
				break;
			case "WAIT_FOR_SEC":
				yield return new WaitForSeconds(float.Parse(line.param[0], System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "CALLBACK":
				if (callbackTarget != null)
					callbackTarget.SendMessage(line.param[0], line.param[1], SendMessageOptions.DontRequireReceiver);
				break;
			case "CHANGE":
				yield return StartCoroutine(IChangeBackground(line.param[0]));
				break;
			case "DATE_NOTICE":
				// The text key, the seconds it shows and its icon.
				PopupManager.GetInstance().AddDateNotice(GameData.Instance.GetGameText(line.text),
					float.Parse(line.param[0], System.Globalization.CultureInfo.InvariantCulture), int.Parse(line.param[1]));
				break;
			case "FADE_CLOSE":
				TweenAlpha fade = TweenAlpha.Begin(panel.gameObject, FadeDuration, 0f);
				while (fade.enabled)
					yield return null;
				ClearStage();
				panel.alpha = 1f;
				break;
			default:
				// IN_L, IN_R, IN_M bring a girl (param: her id, her dress) to a place; OUT_* take her
				// away; FOCUS_* turn to the girl given, else to the one at the place.
				string place = line.command.Substring(line.command.IndexOf('_') + 1);
				int girlID;
				int.TryParse(line.param[0], out girlID);
				if (line.command.StartsWith("IN_") && girlID > 0)
				{
					RemoveGirl(place);
					yield return StartCoroutine(UIGirl.IMakeUIGirl(girlID, GameData.Instance.GetMyGirlInfo(girlID), line.param[1], panel.transform, false, false,
						(UIGirl girl) => PlaceGirl(girl, place)));
				}
				else if (line.command.StartsWith("OUT_"))
				{
					RemoveGirl(place);
				}
				else if (line.command.StartsWith("FOCUS_"))
				{
					UIGirl girl = null;
					foreach (UIGirl one in girlsOnStage.Values)
						if (one.girlID == girlID)
							girl = one;
					if (girl != null || girlsOnStage.TryGetValue(place, out girl))
						focusedGirl = girl;
				}
				break;
		}
	}

	private void PlaceGirl(UIGirl girl, string place)
	{
		if (girl == null)
			return;
		// Left, middle and right thirds of the screen.
		girl.transform.localPosition = new Vector3(("LMR".IndexOf(place) - 1) * 320f, 0f, 0f);
		girl.SetDepth(panel.depth + 1);
		foreach (Transform t in girl.GetComponentsInChildren<Transform>(true))
			t.gameObject.layer = girlLayer;
		girlsOnStage[place] = girl;
	}

	private void RemoveGirl(string place)
	{
		UIGirl girl;
		if (!girlsOnStage.TryGetValue(place, out girl))
			return;
		girlsOnStage.Remove(place);
		if (focusedGirl == girl)
			focusedGirl = null;
		if (girl != null)
			Destroy(girl.gameObject);
	}

	/// <summary>Takes the girls and the background off the stage.</summary>
	private void ClearStage()
	{
		foreach (string place in new List<string>(girlsOnStage.Keys))
			RemoveGirl(place);
		if (background != null)
			Destroy(background);
		background = null;
		Background = null;
	}

	/// <summary>
	/// Puts up a background behind the girls: a race one (RaceBG_...) or a date one (named after
	/// its place); DELETE takes it down.
	/// </summary>
	private IEnumerator IChangeBackground(string name)
	{
		if (background != null)
			Destroy(background);
		background = null;
		Background = name == "DELETE" ? null : name;
		if (Background == null)
			yield break;
		UnityEngine.Object obj = null;
		yield return ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.ILoadAsync(
			(name.StartsWith("RaceBG") ? "Prefabs/Background/RaceBG/" : "Prefabs/UI/DateBG/") + name, (UnityEngine.Object o, object p) => obj = o));
		if (obj != null && Background == name)
		{
			background = Instantiate(obj) as GameObject;
			background.transform.parent = panel.transform;
			background.transform.localPosition = Vector3.zero;
			background.transform.localScale = Vector3.one;
		}
	}

	/// <summary>A tap on the script window: the shown line is done.</summary>
	public void OnClickNext()
	{
		waitingForTap = false;
	}

	/// <summary>Drops the queue and stops playing.</summary>
	public void Reset()
	{
		StopAllCoroutines();
		lines.Clear();
		waitingForTap = false;
		isProcessing = false;
		isServerScript = false;
		onFinish = null;
		textLabel.text = string.Empty;
		nameLabel.text = string.Empty;
		hideTopBarUntilEnd = false;
		TweenAlpha.Begin(panel.gameObject, 0f, 1f);
		ClearStage();
	}

	public void ResetProcessing()
	{
		isProcessing = false;
	}

	#endregion

	#region Display

	/// <summary>While set, touches on the screen under the script are swallowed.</summary>
	public void SetSwallowTouch(bool value = true)
	{
		swallowTouchObject.SetActive(value);
	}

	public void SetFocusedGirl(UIGirl girl = null)
	{
		focusedGirl = girl;
	}

	/// <summary>The layer of the girls brought in from now on.</summary>
	public void SetGirlLayer(int layer)
	{
		girlLayer = layer;
	}

	public void SetDepth(int depth)
	{
		panel.depth = depth;
	}

	public int GetDepth()
	{
		return panel.depth;
	}

	public void ResetDepth()
	{
		panel.depth = defaultDepth;
	}

	/// <summary>Dresses the girl in a dress of the girl item table.</summary>
	public IEnumerator ISetGirlDress(UIGirl girl, int dressID)
	{
		yield return girl.ISetDress(dressID, GirlItemInfo.CreateBuilder().SetItemType(dressID).Build());
	}

	#endregion
}
