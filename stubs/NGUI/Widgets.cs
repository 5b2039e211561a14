// Stand-in for NGUI: widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UITexture, UIAtlas, UIDrawCall) that keep their values
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of widgets and panels: alpha and the anchors of the four edges.</summary>
public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	// Not serialized: a view file holds no anchors, and the loader would give each target a child object.
	[NonSerialized] public AnchorPoint leftAnchor = new AnchorPoint(0f);
	[NonSerialized] public AnchorPoint rightAnchor = new AnchorPoint(1f);
	[NonSerialized] public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	[NonSerialized] public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	/// <summary>Anchors all four edges to the object, or frees them when it is null.</summary>
	public void SetAnchor(GameObject go)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.target = t;
		rightAnchor.target = t;
		bottomAnchor.target = t;
		topAnchor.target = t;
	}

	/// <summary>Called when the object moved to another parent: cached links are looked up again.</summary>
	public virtual void ParentHasChanged() { }
}

/// <summary>A rectangle drawn by a panel: colour, alpha, depth, size and pivot.</summary>
public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;
	[NonSerialized] UIPanel mPanel;
	[NonSerialized] bool mPanelFound;

	/// <summary>When set, a BoxCollider on the same object follows the widget's size.</summary>
	public bool autoResizeBoxCollider;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }
	public int width { get { return mWidth; } set { SetDimensions(value, mHeight); } }
	public int height { get { return mHeight; } set { SetDimensions(mWidth, value); } }
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	/// <summary>The panel that draws this widget: the nearest UIPanel among the object and its parents.</summary>
	public UIPanel panel
	{
		get
		{
			if (!mPanelFound || mPanel == null)
			{
				mPanel = gameObject == null ? null : NGUITools.FindInParents<UIPanel>(gameObject);
				mPanelFound = mPanel != null;
			}
			return mPanel;
		}
		set { mPanel = value; mPanelFound = value != null; }
	}

	public virtual void SetDimensions(int w, int h)
	{
		mWidth = Mathf.Max(w, 0);
		mHeight = Mathf.Max(h, 0);
		if (autoResizeBoxCollider) ResizeCollider();
	}

	/// <summary>Makes the size match the source art; the base widget has none.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
	}

	public virtual void MarkAsChanged()
	{
		if (autoResizeBoxCollider) ResizeCollider();
	}

	public override void ParentHasChanged() { mPanel = null; mPanelFound = false; }

	/// <summary>The four corners in the widget's local space: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight;
			float x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		}
	}

	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; ++i) c[i] = transform.TransformPoint(c[i]);
			return c;
		}
	}

	void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		Vector2 po = pivotOffset;
		box.center = new Vector3((0.5f - po.x) * mWidth, (0.5f - po.y) * mHeight, box.center.z);
		box.size = new Vector3(mWidth, mHeight, box.size.z);
	}
}

/// <summary>What sprites and textures share: how the art fills the rectangle.</summary>
public abstract class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced, SimpleGradient }
	public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }
	public enum AdvancedType { Invisible, Sliced, Tiled }
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected FillDirection mFillDirection = FillDirection.Radial360;
	[SerializeField] protected float mFillAmount = 1f;
	[SerializeField] protected bool mInvert;
	[SerializeField] protected Flip mFlip = Flip.Nothing;

	public AdvancedType centerType = AdvancedType.Sliced;
	public AdvancedType leftType = AdvancedType.Sliced;
	public AdvancedType rightType = AdvancedType.Sliced;
	public AdvancedType bottomType = AdvancedType.Sliced;
	public AdvancedType topType = AdvancedType.Sliced;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);

	public virtual Type type { get { return mType; } set { mType = value; } }
	public Flip flip { get { return mFlip; } set { mFlip = value; } }
	public FillDirection fillDirection { get { return mFillDirection; } set { mFillDirection = value; } }
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
	public bool invert { get { return mInvert; } set { mInvert = value; } }
}

/// <summary>A widget showing one sprite of an atlas by name.</summary>
public class UISprite : UIBasicSprite
{
	UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

	/// <summary>Takes the size of the sprite in the atlas, when the atlas knows it.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sp = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
		if (sp != null && sp.width > 0 && sp.height > 0 && (type == Type.Simple || type == Type.Filled || type == Type.SimpleGradient))
			SetDimensions(sp.width, sp.height);
	}
}

/// <summary>A widget showing a whole texture (or the uvRect part of it).</summary>
public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMaterial;
	[SerializeField] Shader mShader;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture { get { return mTexture != null ? mTexture : (mMaterial != null ? mMaterial.mainTexture : null); } set { mTexture = value; } }
	public Material material { get { return mMaterial; } set { mMaterial = value; } }
	public Shader shader { get { return mMaterial != null ? mMaterial.shader : mShader; } set { mShader = value; if (mMaterial != null) mMaterial.shader = value; } }
	public Rect uvRect { get { return mRect; } set { mRect = value; } }

	/// <summary>Takes the size of the shown part of the texture.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex != null && tex.width > 0 && tex.height > 0)
			SetDimensions(Mathf.RoundToInt(tex.width * mRect.width), Mathf.RoundToInt(tex.height * mRect.height));
	}
}

/// <summary>One sprite of an atlas: its name and size.</summary>
[Serializable]
public class UISpriteData
{
	public string name;
	public int width;
	public int height;
}

/// <summary>A set of named sprites sharing one texture.</summary>
public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData sp in spriteList) if (sp != null && sp.name == name) return sp;
		return null;
	}

	/// <summary>Names of the sprites whose name contains the text (all when it is empty), sorted.</summary>
	public List<string> GetListOfSprites(string match)
	{
		List<string> list = new List<string>();
		foreach (UISpriteData sp in spriteList)
			if (sp != null && !string.IsNullOrEmpty(sp.name) && (string.IsNullOrEmpty(match) || sp.name.IndexOf(match, StringComparison.OrdinalIgnoreCase) >= 0))
				list.Add(sp.name);
		list.Sort(string.CompareOrdinal);
		return list;
	}
}

/// <summary>The draw call of a panel; only its clipping kinds are named here.</summary>
public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }
}
