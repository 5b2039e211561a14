// Stand-in for NGUI: UIInput, a text field that keeps its value, shows it on its label and runs onChange
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Nothing here reads keys, unlike NGUI's UIInput, which takes typed text into the selected field.
/// The value changes only when code sets value or text, and onChange runs only then.
/// </summary>
public class UIInput : MonoBehaviour
{
	public enum KeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	/// <summary>The input that has the focus, if any.</summary>
	public static UIInput selection;
	/// <summary>The input whose onChange is running.</summary>
	public static UIInput current;

	public UILabel label;
	public KeyboardType keyboardType = KeyboardType.Default;
	public int characterLimit;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue = "";
	[NonSerialized] protected string mDefaultText;
	int mSelectionStart;
	int mSelectionEnd;

	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (v == mValue) { UpdateLabel(); return; }
			mValue = v;
			mSelectionStart = mSelectionEnd = v.Length;
			UpdateLabel();
			Run(onChange);
		}
	}

	public string text { get { return value; } set { this.value = value; } }

	/// <summary>Shown by the label while the value is empty.</summary>
	public string defaultText
	{
		get { return mDefaultText ?? ""; }
		set { mDefaultText = value; UpdateLabel(); }
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value) selection = this;
			else if (selection == this) selection = null;
		}
	}

	public int selectionStart { get { return mSelectionStart; } set { mSelectionStart = Mathf.Clamp(value, 0, mValue.Length); } }
	public int selectionEnd { get { return mSelectionEnd; } set { mSelectionEnd = Mathf.Clamp(value, 0, mValue.Length); } }

	void Awake()
	{
		if (mDefaultText == null && label != null) mDefaultText = label.text;
	}

	void OnSelect(bool selected) { isSelected = selected; }

	void OnDisable() { if (selection == this) selection = null; }

	void UpdateLabel()
	{
		if (label == null) return;
		label.text = string.IsNullOrEmpty(mValue) ? (mDefaultText ?? "") : mValue;
	}

	void Run(List<EventDelegate> list)
	{
		UIInput before = current;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = before; }
	}
}
