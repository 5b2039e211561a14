using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the girls' scripts: lines are queued (from the script table, from the server's script
/// set, or as single commands) and RunScript plays the queue in order. A speech line shows its
/// text and waits for a tap (OnClickNext); commands move girls, change the background, wait, or
/// call back the object that asked for the script.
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
	private Dictionary<string, int> girlsOnStage = new Dictionary<string, int>();

	/// <summary>The background the CHANGE command set last.</summary>
	public string Background { get; private set; }
	/// <summary>The text shown now, empty between speech lines.</summary>
	public string CurrentText { get; private set; }

	public bool IsProcessing
	{
		get { return isProcessing; }
	}

	void Awake()
	{
		instance = this;
		defaultDepth = panel.depth;
		girlLayer = gameObject.layer;
		CurrentText = string.Empty;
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

	/// <summary>A script set from the server; with a state it plays at once.</summary>
	public void OnMsgLoadScript(ScriptSet scriptSet, ScriptState state = null)
	{
		isServerScript = true;
		LoadScriptSet(scriptSet);
		if (state != null)
			RunScript();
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
		CurrentText = string.Empty;
		textLabel.text = string.Empty;
		if (hideAtEnd)
			girlsOnStage.Clear();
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
				CurrentText = line.text;
				textLabel.text = line.text;
				if (line.script != null)
				{
					S_GirlInfo girl = GameData.Instance.GetSGirlInfo(line.script.Id);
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
				Background = line.param[0];
				break;
			default:
				// IN_L, IN_R, IN_M bring a girl to a place; OUT_* take her away; FOCUS_* turn to her.
				string place = line.command.Substring(line.command.IndexOf('_') + 1);
				int girlID;
				if (line.command.StartsWith("IN_") && int.TryParse(line.param[0], out girlID))
					girlsOnStage[place] = girlID;
				else if (line.command.StartsWith("OUT_"))
					girlsOnStage.Remove(place);
				break;
		}
	}

	/// <summary>A tap on the script window: the shown line is done.</summary>
	public void OnClickNext()
	{
		waitingForTap = false;
	}

	/// <summary>The girl standing at a place (L, R or M); 0 when none.</summary>
	public int GetGirlAt(string place)
	{
		int girlID;
		return girlsOnStage.TryGetValue(place, out girlID) ? girlID : 0;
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
		CurrentText = string.Empty;
		textLabel.text = string.Empty;
		girlsOnStage.Clear();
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
