// Stand-in for NGUI: UILabel, a text widget that keeps its text and style and measures it with a simple fixed-advance layout
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] Vector2 mEffectDistance = Vector2.one;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] bool mApplyGradient;
	[SerializeField] Color mGradientTop = Color.white;
	[SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);

	public string text { get { return mText; } set { mText = value ?? ""; Measure(); } }
	public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Clamp(value, 0, 256); Measure(); } }
	public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
	public Vector2 effectDistance { get { return mEffectDistance; } set { mEffectDistance = value; } }
	public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; Measure(); } }
	public bool applyGradient { get { return mApplyGradient; } set { mApplyGradient = value; } }
	public Color gradientTop { get { return mGradientTop; } set { mGradientTop = value; } }
	public Color gradientBottom { get { return mGradientBottom; } set { mGradientBottom = value; } }

	/// <summary>Size the text takes once printed (markup removed, lines wrapped at the width unless the label grows freely).</summary>
	public Vector2 printedSize
	{
		get
		{
			List<Line> lines = Layout();
			float w = 0f;
			foreach (Line l in lines) w = Mathf.Max(w, l.width);
			return new Vector2(w, lines.Count == 0 ? 0f : lines.Count * mFontSize);
		}
	}

	/// <summary>The [url=...] link under the world position, or null.</summary>
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		Vector3 local = transform.InverseTransformPoint(worldPos);
		Vector2 size = printedSize;
		Vector2 po = pivotOffset;
		// Text is laid out from the top-left of the widget's rectangle.
		float left = -po.x * width;
		float top = -po.y * height + height;
		int row = Mathf.FloorToInt((top - local.y) / Mathf.Max(1, mFontSize));
		List<Line> lines = Layout();
		if (local.x < left || row < 0 || row >= lines.Count) return null;
		float x = left;
		Line line = lines[row];
		for (int i = 0; i < line.chars.Count; ++i)
		{
			float adv = Advance(line.chars[i].c);
			if (local.x < x + adv) return line.chars[i].url;
			x += adv;
		}
		return null;
	}

	public string GetUrlAtPosition(Vector2 worldPos) { return GetUrlAtPosition(new Vector3(worldPos.x, worldPos.y, 0f)); }

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Vector2 s = printedSize;
		if (mOverflow == Overflow.ResizeFreely) SetDimensions(Mathf.CeilToInt(s.x), Mathf.CeilToInt(s.y));
	}

	struct Glyph { public char c; public string url; }
	class Line { public List<Glyph> chars = new List<Glyph>(); public float width; }

	// Wide (east-Asian) characters take a full font size, the rest half of it.
	float Advance(char c) { return c >= 0x1100 ? mFontSize : mFontSize * 0.5f; }

	void Measure()
	{
		if (mOverflow != Overflow.ResizeFreely && mOverflow != Overflow.ResizeHeight) return;
		Vector2 s = printedSize;
		if (mOverflow == Overflow.ResizeFreely) SetDimensions(Mathf.CeilToInt(s.x), Mathf.CeilToInt(s.y));
		else SetDimensions(width, Mathf.CeilToInt(s.y));
	}

	List<Line> Layout()
	{
		List<Line> lines = new List<Line>();
		if (string.IsNullOrEmpty(mText)) return lines;
		// ShrinkContent and ClampContent only wrap lines at the width here, and the text never
		// shrinks or gets cut off. In NGUI, ShrinkContent scales the font down to fit the
		// rectangle, and ClampContent cuts off text that does not fit.
		float maxWidth = mOverflow == Overflow.ResizeFreely ? float.MaxValue : Mathf.Max(width, mFontSize);
		Line cur = new Line();
		lines.Add(cur);
		string url = null;
		string t = mText;
		for (int i = 0; i < t.Length; ++i)
		{
			char c = t[i];
			if (c == '[')
			{
				int end = t.IndexOf(']', i + 1);
				// This stub always treats known markup as printing nothing. NGUI does this only
				// while the label's supportEncoding is on, and otherwise prints the brackets as
				// text.
				if (end > i && IsMarkup(t.Substring(i + 1, end - i - 1), ref url)) { i = end; continue; }
			}
			if (c == '\r') continue;
			if (c == '\n') { cur = new Line(); lines.Add(cur); continue; }
			float adv = Advance(c);
			if (cur.width + adv > maxWidth && cur.chars.Count > 0) { cur = new Line(); lines.Add(cur); }
			cur.chars.Add(new Glyph { c = c, url = url });
			cur.width += adv;
		}
		return lines;
	}

	// The markup that prints nothing: colours [rrggbb] [rrggbbaa] [-], alpha [aa], styles [b] [i] [u] [s] [c] [sub] [sup] and links [url=..] [/url].
	static bool IsMarkup(string tag, ref string url)
	{
		if (tag.StartsWith("url=", StringComparison.Ordinal)) { url = tag.Substring(4); return true; }
		if (tag == "/url") { url = null; return true; }
		switch (tag)
		{
			case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s":
			case "c": case "/c": case "sub": case "/sub": case "sup": case "/sup": case "/t": return true;
		}
		if (tag.Length == 2 || tag.Length == 6 || tag.Length == 8)
		{
			foreach (char ch in tag) if (!Uri.IsHexDigit(ch)) return false;
			return true;
		}
		return false;
	}
}
