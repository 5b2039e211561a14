/*
 * Displays one character on an NGUI panel as layered textures (body, eye pair, expression faces
 * and mouth shapes), with a dress and up to four accessory textures parented under girlLayer. Each
 * frame, Update advances two countdown state machines: eye blinking, which runs only on the base
 * face, and mouth flapping while speech lasts. SetFaceInternal is the single place that swaps
 * expression textures and resets both. Touch handlers pick a voice line and face from table data
 * by familiarity grade, play it, and then restore the earlier face. The static IMakeUIGirl
 * coroutine loads and assembles the prefab, dress and accessories; later dress and accessory
 * changes use coroutines hosted on ResourceManager, and a game-data change event re-applies them
 * unless the ignore flags are set.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class UIGirl : MonoBehaviour
{
    /// <summary>
    /// Enum values index the face, openMouth and closeMouth arrays, so their order must match how
    /// those arrays are filled in the prefab.
    /// </summary>
    public enum Face
    {
        Base        = 0,
        Peevish,
        Angry,
        Happy,
        Boring,
        Shy,
        /// <summary>
        /// Count is not a face; it sizes the three expression arrays to six entries.
        /// </summary>
        Count,
    }

    /// <summary>
    /// Boss faces are cast to the same int slots as Face, so face_N1 through face_N4 reuse array
    /// indices 0 to 3. face_N1 equals Face.Base and therefore gets the blinking and closed-mouth
    /// behaviour of the base face.
    /// </summary>
    public enum BossFace
    {
        face_N1     = 0,
        face_N2,
        face_N3,
        face_N4,
        Count,
    }

    /// <summary>
    /// Key for every game-data lookup and for resource paths of the form Girl/&lt;id&gt;/...; Awake
    /// already reads it, so it must be set on the prefab.
    /// </summary>
    public int girlID;

    /// <summary>
    /// Starts at -1 so the first SetFaceInternal call, made from Awake, is never skipped by the
    /// same-face early return.
    /// </summary>
    int currentFace = -1;

	/// <summary>
	/// 身体贴图
	/// </summary>
    public UITexture        body;
	/// <summary>
	/// 睁眼和闭眼
	/// </summary>
    public UITexture[]      eye = new UITexture[2];
	/// <summary>
	/// 6中表情
	/// </summary>
    public UITexture[]      face = new UITexture[(int)Face.Count];
	/// <summary>
	/// 张嘴贴图 有6种表情
	/// </summary>
    public UITexture[]      openMouth = new UITexture[(int)Face.Count];
	/// <summary>
	/// 闭嘴贴图 有6种表情
	/// </summary>
	public UITexture[]      closeMouth = new UITexture[(int)Face.Count];

    // 터치 밎 드래그 Panel (스크롤 가능 유무로 인해 ScrollView 와 분리)
    public UIPanel          touchPanel;
    /// <summary>
    /// SetBoxCollider resizes and moves the BoxCollider on this object to cover the scroll view
    /// contents.
    /// </summary>
    public GameObject       touchObject;
    public GameObject       bodyTouchObject;
    public GameObject       breastTouchObject;
    public GameObject       hipTouchObject;

    /// <summary>
    /// Its UIPanel holds the depth, clipping mode and clip region that the depth, drag and height
    /// methods change.
    /// </summary>
    public UIScrollView     scrollView;
	/// <summary>
	/// 这个主要是控制美女的大小，因为动画会闪烁 所以将缩放放到外面来了
	/// </summary>
    public GameObject focusLayer;

    /// <summary>
    /// Scaled by the SetTransform methods; a negative x scale mirrors the character horizontally.
    /// </summary>
    public GameObject transformLayer;

    /// <summary>
    /// Parent of the dress and accessory objects; SetColor and the dummy-based layout operate on
    /// it.
    /// </summary>
    public GameObject girlLayer;

    /// <summary>
    /// Together with functionName, the click handlers send functionName to target with this
    /// gameObject as argument, provided the component is enabled and both are set.
    /// </summary>
    public GameObject target;

    public string functionName;

    /// <summary>
    /// Frame size passed to SetTransformByDummyObject with the DUMMY_GIRLCELL child.
    /// </summary>
    int girlCellWidth = 331;
    int girlCellHeight = 433;

	/// <summary>
	/// 忽略用户数据变化时的换装
	/// </summary>
    bool ignoreUserDataChangeDress;
	/// <summary>
	/// 忽略用户数据变化时的饰品
	/// </summary>
	bool ignoreUserDataChangeAccessory;
	/// <summary>
	/// 是否允许触摸
	/// </summary>
	bool touchVoiceEnabled;
	/// <summary>
	/// 是否是boss角色
	/// </summary>
    bool isbossCharacter;

    S_GirlInfo sGirlInfo;
    /// <summary>
    /// Fetched lazily in IPlayTouchVoice and kept; its GirlTouchAction lists are the pools
    /// GetTouchAction draws from.
    /// </summary>
    S_GirlInfo basicSGirlInfo;

    /// <summary>
    /// Checked after every asynchronous load so that a resource arriving after OnDestroy is not
    /// instantiated onto a destroyed character.
    /// </summary>
    bool isDestroyed = false;
    /// <summary>
    /// Focus compares against this and returns without work when the requested state already holds.
    /// </summary>
    bool isFocus = false;
    UIRoot uiRoot;
    float threshold;

    /// <summary>
    /// The last colour given to SetColor; newly attached dress and accessory textures copy it so
    /// they match the current tint.
    /// </summary>
    Color girlColor = Color.white;

    /// <summary>
    /// Created on first use in IShowEmotionEffect and reused by later calls.
    /// </summary>
    GirlEffect girlEffect;

    /// <summary>
    /// The state names the phase currently held; eyeAnimationDuration counts down the seconds left
    /// in it.
    /// </summary>
    private enum EYE_ANIMATION_STATE
    {
        NO_ANIMATION,
        EYE_OPEN,
        EYE_CLOSE,
    }
    private EYE_ANIMATION_STATE eyeAnimationState = EYE_ANIMATION_STATE.NO_ANIMATION;
    private float eyeAnimationDuration = 0;
    private enum MOUTH_ANIMATION_STATE
    {
        NO_ANIMATION,
        MOUTH_OPEN,
        MOUTH_CLOSE,
    }
    /// <summary>
    /// The mouth states work the same way: mouthAnimationDuration is the time left in the current
    /// open or closed phase.
    /// </summary>
    private MOUTH_ANIMATION_STATE mouthAnimationState = MOUTH_ANIMATION_STATE.NO_ANIMATION;
    private float mouthAnimationDuration = 0;
    /// <summary>
    /// Total speaking time left. It ends the animation only when useStopDuration is true; otherwise
    /// the mouth moves until StopMouthAnimation.
    /// </summary>
    private float mouthAnimationStopDuration = 0;
    private bool useStopDuration = true;
    /// <summary>
    /// Count of open/close cycles left in the current word before a short pause.
    /// </summary>
    private int numWord = 0;
    /// <summary>
    /// Seconds each open or closed phase lasts, drawn as 0.15 to 0.20.
    /// </summary>
    private float speechSpeed = 0;

    private enum VOICE_TOUCH_TYPE
    {
        BODY,
        BREAST,
        HIP,
    }
    /// <summary>
    /// Non-null with a clip while a touch voice plays; IPlayTouchVoice refuses to start another in
    /// that state.
    /// </summary>
    private AudioSource touchVoiceAudioSource;
    private S_TouchAction lastTouchAction;
    /// <summary>
    /// Face in use before a touch voice changed it; restored when the clip ends or when the object
    /// is disabled mid-voice.
    /// </summary>
    private int faceBackup;

    /// <summary>
    /// Set in OnDisable so the highlight coroutine's wait loop ends and the original material is
    /// put back.
    /// </summary>
    bool killOutlineAnimation = false;

    private UITexture _outlineAnimTexture;
    private UITexture outlineAnimTexture{
        get{
            return _outlineAnimTexture;
        }
        set{
            _outlineAnimTexture = value;
        }
    }
    /// <summary>
    /// Material of the highlighted texture before the outline material replaced it; _RestoreTexture
    /// puts it back.
    /// </summary>
    private Material originalTextureMaterial;
    /// <summary>
    /// Instantiated from the resource once and then reused for every highlight.
    /// </summary>
    private Material outlineMaterial;
    private float outlineAnimationDuration;

    #region 의상
	/// <summary>
	/// 当前穿着的衣服
	/// </summary>
    UITexture dressTexture;
    /// <summary>
    /// -1 means no dress attached. ISetDress skips reloading when asked for the dress already
    /// recorded here.
    /// </summary>
    int currentDressID = -1;
	/// <summary>
	/// 装着的饰品
	/// </summary>
    UITexture[] accessoryTextureArray = new UITexture[4];
    /// <summary>
    /// Item ids per accessory slot, with index 0 to 3 matching accessoryTextureArray; -1 marks an
    /// empty slot.
    /// </summary>
    int[] currentAccessoryIDArray = new int[4] { -1, -1, -1, -1 };
    /// <summary>
    /// Last item info applied to the dress; SetGirlItemInfo compares pattern name and colour
    /// against it to avoid re-applying an unchanged pattern.
    /// </summary>
    GirlItemInfo currentDressGirlItemInfo;

    #endregion

    /// <summary>
    /// Wake-up order: the face is reset first, then the component subscribes to data changes, fits
    /// the touch collider and reads the boss flag for girlID.
    /// </summary>
    void Awake()
    {
        isDestroyed = false;

        // Because currentFace starts at -1, this call goes through, hides every expression and
        // mouth texture, and starts blinking when both eye textures are assigned.
        SetFace("face_basic");

        // Subscription to a singleton event; OnDestroy removes it so the event does not keep
        // calling a destroyed component.
        GameEvent.Instance.onGirldataChange += OnGirlDataChange;

        SetBoxCollider();

        isbossCharacter = GameData.Instance.GetIsBossCharacter(girlID);

    }

    /// <summary>
    /// Marks the component destroyed before unsubscribing, so ResourceManager-hosted coroutines
    /// still running for it stop attaching objects.
    /// </summary>
    void OnDestroy()
    {
        isDestroyed = true;

        GameEvent.Instance.onGirldataChange -= OnGirlDataChange;
        StopEyeAnimation();
        StopMouthAnimation();
    }

    void OnEnable()
    {
        killOutlineAnimation = false;
    }

    /// <summary>
    /// Coroutines started on this component stop when it is disabled, so a running IPlayTouchVoice
    /// never reaches its restore step. If a touch voice was active, its face is restored here
    /// instead.
    /// </summary>
    void OnDisable()
    {
        killOutlineAnimation = true;

        if (touchVoiceAudioSource != null) {
            touchVoiceAudioSource = null;
            SetFaceInternal(faceBackup);
        }
    }

    /// <summary>
    /// Both animations use the same frame delta and only count down their own timers, so they run
    /// independently.
    /// </summary>
    void Update()
    {
        float deltaTime = Time.deltaTime;

        EyeAnimation(deltaTime);
        MouthAnimation(deltaTime);
    }

    public UIScrollView GetScrollView()
    {
        return scrollView;
    }

    /// <summary>
    /// Each part is re-applied only when its ignore flag is clear and game data has an owned-girl
    /// record for girlID. Both calls start coroutines on ResourceManager, so they reload from game
    /// data rather than from a passed-in record.
    /// </summary>
    void OnGirlDataChange()
    {
        if (!ignoreUserDataChangeDress)
        {
            MyGirlInfo gInfo = GameData.Instance.GetMyGirlInfo(girlID);
            if (gInfo != null)
            {
                SetDressByGirlInfo();
            }
        }
        if (!ignoreUserDataChangeAccessory)
        {
            MyGirlInfo gInfo = GameData.Instance.GetMyGirlInfo(girlID);
            if (gInfo != null)
            {
                SetAccessaryByGirlInfo();
            }
        }
    }

    public void SetIgnoreUserDataChangeDress(bool _ignoreUserDataChangeDress)
    {
        ignoreUserDataChangeDress = _ignoreUserDataChangeDress;
    }

    public void SetIgnoreUserDataChangeAccessory(bool _ignoreUserDataChangeAccessory)
    {
        ignoreUserDataChangeAccessory = _ignoreUserDataChangeAccessory;
    }

    public void SetTouchVoiceEnabled(bool enable)
    {
        touchVoiceEnabled = enable;
    }

    /// <summary>
    /// Measures all widgets under the scroll view relative to the scroll view itself, centres the
    /// collider on them and sizes it to match. Each dimension is held to at least 1, so an empty
    /// scroll view still gets a 1 by 1 collider rather than a zero-size one.
    /// </summary>
    public void SetBoxCollider()
    {
        Bounds boundScroll = NGUIMath.CalculateRelativeWidgetBounds(scrollView.transform, scrollView.transform);
        BoxCollider boxCollider = touchObject.GetComponent<BoxCollider>();
        boxCollider.transform.localPosition = new Vector3(boundScroll.center.x, boundScroll.center.y, 0);
        boxCollider.size = new Vector3(Mathf.Max(1f, boundScroll.size.x), Mathf.Max(1f, boundScroll.size.y), 1f);

    }

    public int GetDepth()
    {
        return this.scrollView.GetComponent<UIPanel>().depth;
    }
    /// <summary>
    /// The touch panel is placed one step below the scroll view panel, so depth 10 puts the touch
    /// panel at 9. Without a touch panel, only the scroll view panel changes.
    /// </summary>
    public void SetDepth(int depth)
    {
        UIPanel panel = this.scrollView.GetComponent<UIPanel>();
        panel.depth = depth;
        panel.Refresh();

        if (this.touchPanel == null)
        {
            return;
        }

        this.touchPanel.depth = depth - 1;
        this.touchPanel.Refresh();
    }
    public void SetColliderDepth(int depth)
    {

    }

    /// <summary>
    /// Looks only for a direct child named base and returns zero when it is absent. Half the
    /// texture width is added and half the height subtracted, which gives the centre when the pivot
    /// is top-left: position (10, 20) with a 100 by 80 texture gives (60, -20).
    /// </summary>
    public Vector2 GetFacePos()
    {
        Vector2 pos = Vector2.zero;

        Transform f = this.gameObject.transform.FindChild("base");
        if (f != null)
        {
            GameObject obj = f.gameObject;
             if (obj != null)
             {
                 pos.x = obj.transform.localPosition.x;
                 pos.y = obj.transform.localPosition.y;
                 UITexture tex = obj.GetComponent<UITexture>();
                 if (tex != null)
                 {
                     pos.x += tex.width * 0.5f;
                     pos.y -= tex.height * 0.5f;
                 }
             }
        }
        
        return pos;
    }
    

    /// <summary>
    /// Tints every UITexture found under this object, black or white. Unlike SetColor, it does not
    /// update girlColor, so a dress or accessory attached later takes girlColor rather than the
    /// silhouette colour.
    /// </summary>
    public void SetSilhouette(bool isSilhouette)
    {
        UITexture[] v = base.transform.GetComponentsInChildren<UITexture>();
        foreach (UITexture t in v)
        {
            t.color = isSilhouette ? Color.black : Color.white;
        }
    }
    /// <summary>
    /// Focused means a 1.1 scale on focusLayer and full white; unfocused means scale 1 and 0.6
    /// grey. The animated path is taken only when the object is active, because StartCoroutine
    /// cannot run on an inactive object; the colour tween starts from the body's current colour.
    /// </summary>
    public void Focus(bool _isFocus = true, bool useAnimation = true)
    {
        if (_isFocus == this.isFocus)
        {
            return;
        }
        isFocus = _isFocus;

        Vector3 tarScale = isFocus ? new Vector3(1.1f, 1.1f, 1) : Vector3.one;
        Color color = isFocus ? Color.white : new Color(0.6f, 0.6f, 0.6f);

        if (gameObject.activeSelf && useAnimation)
        {
            TweenScale.Begin(this.focusLayer, 0.3f, tarScale);
            StartCoroutine(PlayTweenColor(body.color, color, 0.3f));
        }
        else
        {
            this.focusLayer.transform.localScale = tarScale;
            SetColor(color);
        }
    }

    public bool GetDragEnable()
    {
        return this.scrollView.enabled;
    }

    /// <summary>
    /// Clipping is set on every call, but ResetPosition runs only when the enabled state actually
    /// changes.
    /// </summary>
    public void SetDragEnable(bool dragEnable)
    {
        scrollView.GetComponent<UIPanel>().clipping = dragEnable ? UIDrawCall.Clipping.ConstrainButDontClip : UIDrawCall.Clipping.None;

        if (scrollView.enabled != dragEnable)
        {
            scrollView.enabled = dragEnable;
            scrollView.ResetPosition();
        }
    }

    /// <summary>
    /// The clip region keeps the full content width plus 100 and is aligned to the top of the
    /// contents. For a content centre y of 0, a content height of 800 and a height of 400, the
    /// centre y is 0 + 400 - 200 = 200, so the window spans y 0 to 400.
    /// </summary>
    public void SetScrollViewHeight(float height)
    {
        Bounds boundScroll = NGUIMath.CalculateRelativeWidgetBounds(scrollView.transform, scrollView.transform);
        UIPanel panel = scrollView.GetComponent<UIPanel>();
        panel.baseClipRegion = new Vector4(boundScroll.center.x, boundScroll.center.y + (boundScroll.size.y * 0.5f) - (height * 0.5f), boundScroll.size.x + 100, height);
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Moves the scroll view by the negative of its current y offset, which returns its local y to
    /// 0.
    /// </summary>
    public void ScrollBack(bool useAnimation)
    {
        scrollView.MoveRelative(new Vector3(0f, -scrollView.transform.localPosition.y, 0f));
    }
    
    /// <summary>
    /// Reads the owned-girl record when none is passed. Both peevish emotions map to face_peevish,
    /// joyful maps to face_joyful and any other emotion maps to face_basic; with no record or no
    /// emotion set, the face is left as it is.
    /// </summary>
    public void SetFaceByGirlInfo(MyGirlInfo gInfo = null)
    {
        if (gInfo == null)
        {
            gInfo = GameData.Instance.GetMyGirlInfo(girlID);
        }
        if (gInfo != null && gInfo.HasEmotion)
        {
            if (gInfo.Emotion == (int)S_GirlSchedule.Types.EMOTION.PEEVISH || gInfo.Emotion == (int)S_GirlSchedule.Types.EMOTION.FEEL_PEEVISH)
            {
                SetFace("face_peevish");
            }
			else if (gInfo.Emotion == (int)S_GirlSchedule.Types.EMOTION.JOYFUL)
            {
                SetFace("face_joyful");
            }
            else
            {
                SetFace("face_basic");
            }
        }
    }
    
    /// <summary>
    /// Script face ids are trimmed and matched without regard to case. SYSTEM takes the face from
    /// game data, ND leaves the face unchanged, and an unmatched id also changes nothing. For
    /// example, " Face_Shy " becomes face_shy and selects Face.Shy.
    /// </summary>
    public void SetFace(string faceid)
    {
        faceid = faceid.Trim().ToUpper();
        if (faceid.Equals("SYSTEM"))
        {
            SetFaceByGirlInfo();
        }
        else if (faceid.Equals("ND"))
        {
        }
        else
        {
            faceid = faceid.Trim().ToLower();

            if (faceid.Equals("face_basic"))
            {
                SetFace(Face.Base);
            }
            else if (faceid.Equals("face_peevish"))
            {
                SetFace(Face.Peevish);
            }
            else if (faceid.Equals("face_angry"))
            {
                SetFace(Face.Angry);
            }
            else if (faceid.Equals("face_joyful"))
            {
                SetFace(Face.Happy);
            }
            else if (faceid.Equals("face_boring"))
            {
                SetFace(Face.Boring);
            }
            else if (faceid.Equals("face_shy"))
            {
                SetFace(Face.Shy);
            }
            else if (faceid.Equals("face_n1"))
            {
                SetFace(BossFace.face_N1);
            }
            else if (faceid.Equals("face_n2"))
            {
                SetFace(BossFace.face_N2);
            }
            else if (faceid.Equals("face_n3"))
            {
                SetFace(BossFace.face_N3);
            }
            else if (faceid.Equals("face_n4"))
            {
                SetFace(BossFace.face_N4);
            }
        }
    }

    public void SetFace(Face type)
    {
        SetFaceInternal((int)type);
    }

    public void SetFace(BossFace type)
    {
        SetFaceInternal((int)type);
    }

    /// <summary>
    /// The single point that changes expressions. A repeated face returns at once; otherwise
    /// blinking is stopped, every expression and mouth texture is hidden, and the chosen face is
    /// shown. A face without a texture falls back to Base in currentFace, but the branch below
    /// tests the requested type, so in that case face[Base] is shown without blinking.
    /// </summary>
    private void SetFaceInternal(int type)
    {
        if (currentFace == type)
        {
            return;
        }

        StopEyeAnimation();

        currentFace = type;
        // Base is exempt from the fallback because it is the fallback target itself.
        if (currentFace != (int)Face.Base && face[currentFace] == null)
        {
            currentFace = (int)Face.Base;
        }

        // Hides every slot first, so exactly one expression remains visible after the branch
        // below.
        for (int i = 0; i < (int)Face.Count; ++i)
        {
            if (face[i] != null)
            {
                face[i].enabled = false;
            }
            if (openMouth[i] != null)
            {
                openMouth[i].enabled = false;
            }
            if (closeMouth[i] != null)
            {
                closeMouth[i].enabled = false;
            }
        }
        if (type == (int)Face.Base)
        {
            // Blinking needs both the open-eye and closed-eye textures; without them the static
            // base face texture is shown instead.
            if (eye[0] == null || eye[1] == null)
            {
                for (int i = 0; i < 1; ++i)
                {
                    if (eye[i] != null)
                    {
                        eye[i].enabled = false;
                    }
                }
                if (face[(int)Face.Base] != null)
                {
                    face[(int)Face.Base].enabled = true;
                }
            }
            else
            {
                // face[Base] stays hidden here, and the eye pair, switched by alpha in OpenEye and
                // CloseEye, provides the base look.
                PlayEyeAnimation();
            }
        }
        else
        {
            if (face[currentFace] != null)
            {
                face[currentFace].enabled = true;
            }
        }

        // Runs after currentFace is updated so that ResetMouth picks the mouth textures of the new
        // face.
        ResetMouth();
    }

    /// <summary>
    /// A fade-in tweens from fully transparent black to white and a fade-out runs the reverse; both
    /// go through SetColor over colorDuration.
    /// </summary>
    public void RunFadeEffect(bool isFadeIn, float alphaDuration, float colorDuration)
    {
        Color alphaZero = new Color(0, 0, 0, 0);

        if (isFadeIn)
        {
            StartCoroutine(PlayTweenColor(alphaZero, Color.white, colorDuration));
        }
        else
        {
            StartCoroutine(PlayTweenColor(Color.white, alphaZero, colorDuration));
        }
    }

    public void ShowEmotionEffect(Face type)
    {
        StartCoroutine(IShowEmotionEffect(type));
    }

    /// <summary>
    /// Sequence: zoom focusLayer to 1.2 over 0.3 s while a parallel coroutine switches the face at
    /// 0.5 s; wait 0.5 s, play the effect to its end, return to the focus scale and restore the
    /// face saved at the start.
    /// </summary>
    public IEnumerator IShowEmotionEffect(Face type)
    {
        int faceBackup = currentFace;

        if (girlEffect == null)
        {
            // The effect object is placed under focusLayer 70 units up, so it scales along with
            // the zoom.
            GameObject effectObject = GameObject.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/GirlEffect")) as GameObject;
            effectObject.transform.parent = focusLayer.transform;
            effectObject.transform.localScale = Vector3.one;
            effectObject.transform.localPosition = new Vector3(0, 70, 0);

            girlEffect = effectObject.GetComponent<GirlEffect>();
        }
        StartCoroutine(IEmotionFaceAnimation(type));

        TweenScale.Begin(focusLayer, 0.3f, new Vector3(1.2f, 1.2f, 1));

        yield return new WaitForSeconds(0.5f);

        yield return StartCoroutine(girlEffect.IPlay(type));

        Vector3 focusScale = isFocus ? new Vector3(1.1f, 1.1f, 1) : Vector3.one;
        TweenScale.Begin(focusLayer, 0.3f, focusScale);
        
        SetFaceInternal(faceBackup);
    }

    private IEnumerator IEmotionFaceAnimation(Face type)
    {
        yield return new WaitForSeconds(0.5f);

        SetFace(type);
    }

    public void ShowEffectOnAccessory(int sGirlItemID)
    {
        StartCoroutine(IShowEffectOnAccessory(sGirlItemID));
    }

    /// <summary>
    /// Reports an error and does nothing when the item belongs to another girl or its category is
    /// not 2. Otherwise it finds the slot currently holding that item id; if none holds it, nothing
    /// is shown.
    /// </summary>
    private IEnumerator IShowEffectOnAccessory(int sGirlItemID)
    {
        S_GirlItemInfo sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(sGirlItemID);
        if (sGirlItemInfo != null)
        {
            if (sGirlItemInfo.GirlId != girlID)
            {
                CommonFunction.SendErrorReport("UIGirl/IShowEffectOnAccessory/ girlID : " + girlID.ToString() + ", sGirlItemID : " + sGirlItemID.ToString());
            }
            else if (sGirlItemInfo.Category != 2)
            {
                CommonFunction.SendErrorReport("UIGirl/IShowEffectOnAccessory/ Category : " + sGirlItemInfo.Category.ToString() + ", sGirlItemID : " + sGirlItemID.ToString());
            }
            else
            {
                int slotIndex = -1;
                for (int i = 0; i < 4; ++i)
                {
                    if (currentAccessoryIDArray[i] == sGirlItemID)
                    {
                        slotIndex = i;
                        break;
                    }
                }
                if (slotIndex > -1)
                {
                    GameObject effectObject = GameObject.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/AccessoryEffect")) as GameObject;
                    UITexture accessoryTexture = accessoryTextureArray[slotIndex];

                    effectObject.transform.parent = accessoryTexture.transform;
                    // The effect is sized from the larger texture side, with a floor of 150,
                    // divided by 300. A 200 by 120 accessory gives 200 / 300 ≈ 0.67, while an 80
                    // by 60 one uses the floor: 150 / 300 = 0.5.
                    float scaleValue = Mathf.Max(accessoryTexture.width, accessoryTexture.height);
                    scaleValue = Mathf.Max(scaleValue, 150);
                    scaleValue /= 300;
                    effectObject.transform.localScale = new Vector3(scaleValue, scaleValue, 1.0f);
                    // Offsets by half the width right and half the height down, so the effect sits
                    // at the texture centre for a top-left pivot.
                    effectObject.transform.localPosition = new Vector3(accessoryTexture.width * 0.5f, -accessoryTexture.height * 0.5f, 0);

                    Animation[] animationArray = effectObject.GetComponentsInChildren<Animation>();
                    foreach (Animation ani in animationArray)
                    {
                        ani.Play();
                    }

                    // The effect is a child of the accessory texture, so it goes away with the
                    // accessory if that is replaced within the five seconds.
                    yield return new WaitForSeconds(5.0f);

                    GameObject.Destroy(effectObject);
                }
            }
        }
    }
    
    /// <summary>
    /// Both eye textures stay enabled; only their alpha changes, with eye[0] (open) at 1 and eye[1]
    /// (closed) at 0. CloseEye does the reverse.
    /// </summary>
    private void OpenEye()
    {
        for (int i = 0; i < 2; ++i)
        {
            if (eye[i] != null)
            {
                eye[i].alpha = (i == 0) ? 1 : 0;
            }
        }
    }

    private void CloseEye()
    {
        for (int i = 1; i >= 0; --i)
        {
            if (eye[i] != null)
            {
                eye[i].alpha = (i == 1) ? 1 : 0;
            }
        }
    }

    /// <summary>
    /// Starts in the open phase with 0.5 s left, so the first blink closes the eyes half a second
    /// later.
    /// </summary>
    public void PlayEyeAnimation()
    {
        eyeAnimationState = EYE_ANIMATION_STATE.EYE_OPEN;
        eyeAnimationDuration = 0.5f;
    }

    public void StopEyeAnimation()
    {
        eyeAnimationState = EYE_ANIMATION_STATE.NO_ANIMATION;
        OpenEye();
    }

    /// <summary>
    /// Ends itself once the face is not Base. Random.Range with ints excludes the upper bound, so
    /// the eyes stay closed for 0.3 or 0.4 s and open for 0.5 to 1.9 s.
    /// </summary>
    private void EyeAnimation(float delta)
    {
        if (eyeAnimationState != UIGirl.EYE_ANIMATION_STATE.NO_ANIMATION)
        {
            if (currentFace != (int)Face.Base)
            {
                eyeAnimationState = EYE_ANIMATION_STATE.NO_ANIMATION;
            }
            else
            {
                eyeAnimationDuration -= delta;
                if (eyeAnimationDuration <= 0)
                {
                    if (eyeAnimationState == EYE_ANIMATION_STATE.EYE_OPEN)
                    {
                        eyeAnimationState = EYE_ANIMATION_STATE.EYE_CLOSE;
                        CloseEye();
                        eyeAnimationDuration = UnityEngine.Random.Range(3, 5) / 10.0f;
                    }
                    else if (eyeAnimationState == EYE_ANIMATION_STATE.EYE_CLOSE)
                    {
                        eyeAnimationState = EYE_ANIMATION_STATE.EYE_OPEN;
                        OpenEye();
                        eyeAnimationDuration = UnityEngine.Random.Range(5, 20) / 10.0f;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Both helpers act only on the mouth textures of currentFace, so the face must be set before
    /// the mouth animates.
    /// </summary>
    private void OpenMouth()
    {
        if (openMouth[currentFace] != null)
        {
            openMouth[currentFace].enabled = true;
        }
        if (closeMouth[currentFace] != null)
        {
            closeMouth[currentFace].enabled = false;
        }
    }
    private void CloseMouth()
    {
        if (openMouth[currentFace] != null)
        {
            openMouth[currentFace].enabled = false;
        }
        if (closeMouth[currentFace] != null)
        {
            closeMouth[currentFace].enabled = true;
        }
    }
    /// <summary>
    /// The base face shows its closed mouth; any other face hides both of its mouth textures.
    /// </summary>
    private void ResetMouth()
    {
        if (currentFace == (int)Face.Base)
        {
            CloseMouth();
        }
        else
        {
            if (openMouth[currentFace] != null)
            {
                openMouth[currentFace].enabled = false;
            }
            if (closeMouth[currentFace] != null)
            {
                closeMouth[currentFace].enabled = false;
            }
        }
    }

    /// <summary>
    /// Allows 0.08 s per character: 25 characters give 2.0 s. An empty string gives 0, which the
    /// overload below treats as having no time limit.
    /// </summary>
    public float PlayMouthAnimation(string speechText)
    {
        float strDuration = speechText.Length * 0.08f;
        PlayMouthAnimation(strDuration);

        return strDuration;
    }


    /// <summary>
    /// The state starts as closed with 0 s left, so the next Update opens the mouth at once. A
    /// duration of 0 or less disables the stop timer, and the mouth then moves until
    /// StopMouthAnimation. The first word has 2 to 5 openings.
    /// </summary>
    public float PlayMouthAnimation(float duration = 0)
    {
        mouthAnimationState = MOUTH_ANIMATION_STATE.MOUTH_CLOSE;
        mouthAnimationDuration = 0;
        mouthAnimationStopDuration = duration;
        useStopDuration = duration > 0;
        numWord = UnityEngine.Random.Range(2, 6);
        speechSpeed = UnityEngine.Random.Range(15, 21) / 100.0f;

        return duration;
    }

    public void StopMouthAnimation()
    {
        mouthAnimationState = MOUTH_ANIMATION_STATE.NO_ANIMATION;
        ResetMouth();
    }

    /// <summary>
    /// Each opening uses up one word cycle. When the count reaches 0 at the end of a phase, a new
    /// count and speed are drawn and half a phase passes with the state unchanged. With 2 cycles at
    /// 0.2 s, the mouth goes open 0.2, closed 0.2, open 0.2, then stays open 0.1 more before
    /// closing.
    /// </summary>
    private void MouthAnimation(float delta)
    {
        if (mouthAnimationState != MOUTH_ANIMATION_STATE.NO_ANIMATION)
        {
            mouthAnimationStopDuration -= delta;
            if (useStopDuration && mouthAnimationStopDuration <= 0)
            {
                mouthAnimationState = MOUTH_ANIMATION_STATE.NO_ANIMATION;
                ResetMouth();
            }
            else
            {
                mouthAnimationDuration -= delta;
                if (mouthAnimationDuration <= 0)
                {
                    if (numWord <= 0)
                    {
                        numWord = UnityEngine.Random.Range(2, 6);
                        speechSpeed = UnityEngine.Random.Range(15, 21) / 100.0f;
                        mouthAnimationDuration = speechSpeed * 0.5f;
                    }
                    else if (mouthAnimationState == MOUTH_ANIMATION_STATE.MOUTH_OPEN)
                    {
                        mouthAnimationState = MOUTH_ANIMATION_STATE.MOUTH_CLOSE;
                        CloseMouth();
                        mouthAnimationDuration = speechSpeed;
                    }
                    else if (mouthAnimationState == MOUTH_ANIMATION_STATE.MOUTH_CLOSE)
                    {
                        mouthAnimationState = MOUTH_ANIMATION_STATE.MOUTH_OPEN;
                        OpenMouth();
                        mouthAnimationDuration = speechSpeed;
                        numWord--;
                    }
                }
            }
        }
    }

    private void PlayTouchVoice(VOICE_TOUCH_TYPE type)
    {
        StartCoroutine(IPlayTouchVoice(type));
    }

    /// <summary>
    /// Limit-expanded girls are treated as grade G4, whatever their familiarity level. Returns null
    /// when the touch type or grade matches no branch, or when the chosen list is empty for G1 to
    /// G4.
    /// </summary>
    private S_TouchAction GetTouchAction(VOICE_TOUCH_TYPE type)
    {
        S_TouchAction ret = null;
        int familiarityLevel = GameData.Instance.GetIsGirlLimitExpanded(girlID) ? (int)S_TouchActionSet.Types.GradeID.G4 : GameData.Instance.GetFamiliarityLevel(girlID);


        if (type == VOICE_TOUCH_TYPE.BODY)
        {
            // A body touch has a 1 in 3 chance (index 0 of 0, 1, 2) of a joyful greeting built in
            // code, and otherwise picks a random entry from the TouchN list.
            int randomIndex = UnityEngine.Random.Range(0, 3);
            if (randomIndex == 0)
            {
                S_TouchAction.Builder builder = S_TouchAction.CreateBuilder();
                builder.SetFace("face_joyful");
                // Levels below 2 use the f1 greeting variant and higher levels use f2.
                builder.SetVoice("vo" + this.girlID.ToString() + "_Greetings_Basic_" + (familiarityLevel < 2 ? "f1" : "f2"));
                ret = builder.Build();
            }
            else
            {
                ret = basicSGirlInfo.GirlTouchAction.GetTouchN(UnityEngine.Random.Range(0, basicSGirlInfo.GirlTouchAction.TouchNCount));
            }
        }
        else if (type == VOICE_TOUCH_TYPE.BREAST || type == VOICE_TOUCH_TYPE.HIP)
        {
            if (familiarityLevel == (int)S_TouchActionSet.Types.GradeID.G1)
            {
                // Touch and TouchFL act as one pool. With 3 Touch and 2 TouchFL entries, indices 0
                // to 2 select Touch and 3 to 4 select TouchFL at index - 3.
                int sum = basicSGirlInfo.GirlTouchAction.TouchCount + basicSGirlInfo.GirlTouchAction.TouchFLCount;
                int randomIndex = UnityEngine.Random.Range(0, sum);
                if (randomIndex < basicSGirlInfo.GirlTouchAction.TouchCount)
                {
                    ret = basicSGirlInfo.GirlTouchAction.GetTouch(randomIndex);
                }
                else
                {
                    ret = basicSGirlInfo.GirlTouchAction.GetTouchFL(randomIndex - basicSGirlInfo.GirlTouchAction.TouchCount);
                }
            }
            else if (familiarityLevel == (int)S_TouchActionSet.Types.GradeID.G2)
            {
                // G2 draws from the same pool, in the same way, as G1.
                int sum = basicSGirlInfo.GirlTouchAction.TouchCount + basicSGirlInfo.GirlTouchAction.TouchFLCount;
                int randomIndex = UnityEngine.Random.Range(0, sum);
                if (randomIndex < basicSGirlInfo.GirlTouchAction.TouchCount)
                {
                    ret = basicSGirlInfo.GirlTouchAction.GetTouch(randomIndex);
                }
                else
                {
                    ret = basicSGirlInfo.GirlTouchAction.GetTouchFL(randomIndex - basicSGirlInfo.GirlTouchAction.TouchCount);
                }
            }
            else if (familiarityLevel == (int)S_TouchActionSet.Types.GradeID.G3)
            {
                // Both G3 and G4 size the pool with TouchFHCount and pick from the FH list. An
                // empty pool makes Range(0, 0) return 0.
                int sum = basicSGirlInfo.GirlTouchAction.SurpriseCount + basicSGirlInfo.GirlTouchAction.TouchFHCount;
                int randomIndex = UnityEngine.Random.Range(0, sum);
                if (randomIndex < basicSGirlInfo.GirlTouchAction.SurpriseCount)
                {
                    ret = basicSGirlInfo.GirlTouchAction.GetSurprise(randomIndex);
                }
                else
                {
                    ret = basicSGirlInfo.GirlTouchAction.GetTouchFH(randomIndex - basicSGirlInfo.GirlTouchAction.SurpriseCount);
                }
            }
            else if (familiarityLevel == (int)S_TouchActionSet.Types.GradeID.G4)
            {
                int sum = basicSGirlInfo.GirlTouchAction.SurpriseCount + basicSGirlInfo.GirlTouchAction.TouchFHCount;
                int randomIndex = UnityEngine.Random.Range(0, sum);
                if (randomIndex < basicSGirlInfo.GirlTouchAction.SurpriseCount)
                {
                    ret = basicSGirlInfo.GirlTouchAction.GetSurprise(randomIndex);
                }
                else
                {
                    ret = basicSGirlInfo.GirlTouchAction.GetTouchFH(randomIndex - basicSGirlInfo.GirlTouchAction.SurpriseCount);
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Runs on this component, so disabling it stops the coroutine and OnDisable restores the face.
    /// The basic girl info is fetched only once user data exists, and nothing plays when there is
    /// no touch-action data.
    /// </summary>
    private IEnumerator IPlayTouchVoice(VOICE_TOUCH_TYPE type)
    {
        // 재생 중일 경우 제외
        if (touchVoiceAudioSource != null && touchVoiceAudioSource.clip != null)
        {
            yield break;
        }

        if (basicSGirlInfo == null && GameData.Instance != null && GameData.Instance.user != null)
        {
            basicSGirlInfo = GameData.Instance.GetBasicSGirlInfo(girlID);
        }
        if (basicSGirlInfo != null && basicSGirlInfo.HasGirlTouchAction)
        {
            S_TouchAction touchAction = null;
            // Makes up to 10 draws to find an action whose voice or face differs from the last
            // one. If all 10 match, the last draw is still played and lastTouchAction stays as it
            // was.
            for (int k=0; k<10; k++)
            {
                touchAction = GetTouchAction(type);
                if (lastTouchAction == null || touchAction.Voice != lastTouchAction.Voice || touchAction.Face != lastTouchAction.Face)
                {
                    lastTouchAction = touchAction;
                    break;
                }
            }

            if (touchAction != null)
            {
                // Saved before SetFace so the face can be restored when the clip ends, or in
                // OnDisable.
                faceBackup = currentFace;
                // Any voice already playing is cancelled both before and after the face change,
                // and the source field is cleared so the check below only sees the source from
                // this request.
                SoundManager.Instance.ForceCancelVoice();
                SetFace(touchAction.Face);
                SoundManager.Instance.ForceCancelVoice();
                touchVoiceAudioSource = null;
                // The callback stores the source it receives. A null source for a voice that is
                // not pre-downloaded asks the player to download it.
                SoundManager.Instance.PlayVoice(touchAction.Voice, this, delegate (AudioSource source) {
                    touchVoiceAudioSource = source;

                    if (touchVoiceAudioSource == null && !PatchManager.Instance.isPreDownloadVoice(touchAction.Voice))
                    {
                        PopupManager.GetInstance().AddVoiceDownloadPopup(touchAction.Voice);
                    }
                });
                // Gives the voice request 0.2 s to deliver its source. If a clip is playing by
                // then, the coroutine waits out its length and then restores mouth and face.
                yield return new WaitForSeconds(0.2f);
                if (touchVoiceAudioSource != null && touchVoiceAudioSource.clip != null)
                {
                    yield return new WaitForSeconds(touchVoiceAudioSource.clip.length);

                    ResetMouth();
                    SetFaceInternal(faceBackup);
                    touchVoiceAudioSource = null;
                }
            }
        }
    }
     
    /// <summary>
    /// Touch voice depends on touchVoiceEnabled, but the message to target is sent either way.
    /// </summary>
    void OnClickBody ()
    {
        if (touchVoiceEnabled == true)
        {
            PlayTouchVoice(VOICE_TOUCH_TYPE.BODY);
        }

        if (this.enabled == true && this.target != null && string.IsNullOrEmpty (functionName) == false) {
			target.SendMessage (functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

    /// <summary>
    /// When the sexualVoice constant is 0, or absent with its default of 0, the click is handled as
    /// a body click; that path also forwards the message, so returning here avoids sending it
    /// twice. The hip handler follows the same rule.
    /// </summary>
    void OnClickBreast()
    {
        if(GameData.Instance.GetVConstNumber("sexualVoice", 0) == 0)
        {
            OnClickBody();
            return;
        }
        if (touchVoiceEnabled == true)
        {
            PlayTouchVoice(VOICE_TOUCH_TYPE.BREAST);
        }
        if (this.enabled == true && this.target != null && string.IsNullOrEmpty(functionName) == false)
        {
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnClickHip()
    {
        if(GameData.Instance.GetVConstNumber("sexualVoice", 0) == 0)
        {
            OnClickBody();
            return;
        }
        if (touchVoiceEnabled == true)
        {
            PlayTouchVoice(VOICE_TOUCH_TYPE.HIP);
        }
        if (this.enabled == true && this.target != null && string.IsNullOrEmpty(functionName) == false)
        {
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
	}

    public void SetTransformByDummyObject(string dummyName, UISprite frameBoxSprite)
    {
        SetTransformByDummyObject(dummyName, frameBoxSprite.width, frameBoxSprite.height);
    }

    /// <summary>
    /// The dummy child's localScale holds the frame size it represents. girlLayer is scaled by
    /// frame / dummy scale and shifted so the dummy lands on the frame's top-left corner (-w/2,
    /// +h/2). For a 331 by 433 frame and a dummy of scale (662, 866) at (100, -50), the scale is
    /// 0.5 and the layer moves to (-215.5, 241.5).
    /// </summary>
    public void SetTransformByDummyObject(string dummyName, int frameBoxWidth, int frameBoxHeight)
    {
        Transform childItem = girlLayer.transform.FindChild(dummyName);
        if (childItem != null)
        {
            GameObject dummyObject = childItem.gameObject;
            if (dummyObject != null)
            {
                float scaleX = frameBoxWidth / dummyObject.transform.localScale.x;
                float scaleY = frameBoxHeight / dummyObject.transform.localScale.y;

                girlLayer.transform.localScale = new Vector3(scaleX, scaleY, 1.0f);
                girlLayer.transform.localPosition = new Vector3(-(dummyObject.transform.localPosition.x * scaleX + (frameBoxWidth * 0.5f)), -(dummyObject.transform.localPosition.y * scaleY - (frameBoxHeight * 0.5f)), 0);
            }

            // The collider is refitted only when the dummy child exists; otherwise the layout and
            // collider are left as they were.
            SetBoxCollider();
        }
    }

    /// <summary>
    /// Defaults to 180. A numeric HeightValue takes precedence, and otherwise the content text for
    /// Height is parsed as a number when it is not empty.
    /// </summary>
    private float GetGirlHeight()
    {
        float height = 180.0f;

        if (GameData.Instance != null && GameData.Instance.GetSGirlInfo(girlID) != null)
        {
            S_GirlInfo sGirlInfo = GameData.Instance.GetSGirlInfo(girlID);
            if (sGirlInfo.HasHeightValue)
            {
                height = sGirlInfo.HeightValue;
            }
            else
            {
                string heightString = GameData.Instance.GetContentText(sGirlInfo.Height);
                if (!string.IsNullOrEmpty(heightString))
                {
                    height = float.Parse(heightString);
                }
            }
        }

        return height;
    }

    /// <summary>
    /// The vertical offset is 60 by default. With height adjustment, the height is clamped to 150
    /// to 180 and mapped linearly onto 30 to 90, then truncated: a height of 165 gives 60, and 172
    /// gives 30 + 60 × 22/30 = 74.
    /// </summary>
    public void SetTransformCenter(float scaleX, float scaleY, bool useHeightAdjust = false)
    {
        SetTransformByDummyObject("DUMMY_GIRLCELL", girlCellWidth, girlCellHeight);
        transformLayer.transform.localScale = new Vector3(scaleX, scaleY, 1.0f);

        float height = 60;
        if (useHeightAdjust)
        {
            float girlHeight = Mathf.Clamp(GetGirlHeight(), 150, 180);        

            height = (int)Mathf.Lerp(30, 90, (girlHeight - 150) / 30);
        }
        transform.localPosition = new Vector3(0, height, 0);

        this.SetBoxCollider();
    }

    /// <summary>
    /// Left script position: scale 1.34, shifted 370 left, with the same height offset rule as
    /// SetTransformCenter.
    /// </summary>
    public void SetTransformScriptInL(bool useHeightAdjust)
    {
        SetTransformByDummyObject("DUMMY_GIRLCELL", girlCellWidth, girlCellHeight);
        transformLayer.transform.localScale = new Vector3(1.34f, 1.34f, 1.0f);

        float height = 60;
        if (useHeightAdjust)
        {
            float girlHeight = Mathf.Clamp(GetGirlHeight(), 150, 180);

            height = (int)Mathf.Lerp(30, 90, (girlHeight - 150) / 30);
        }
        transform.localPosition = new Vector3(-370, height, 0);

        this.SetBoxCollider();
    }

    /// <summary>
    /// Right script position: the negative x scale mirrors the character to face the other way, at
    /// 370 right.
    /// </summary>
    public void SetTransformScriptInR(bool useHeightAdjust)
    {
        SetTransformByDummyObject("DUMMY_GIRLCELL", girlCellWidth, girlCellHeight);
        transformLayer.transform.localScale = new Vector3(-1.34f, 1.34f, 1.0f);

        float height = 60;
        if (useHeightAdjust)
        {
            float girlHeight = Mathf.Clamp(GetGirlHeight(), 150, 180);

            height = (int)Mathf.Lerp(30, 90, (girlHeight - 150) / 30);
        }
        transform.localPosition = new Vector3(370, height, 0);

        this.SetBoxCollider();
    }

    /// <summary>
    /// Middle script position: the same 1.34 scale, centred horizontally.
    /// </summary>
    public void SetTransformScriptInM(bool useHeightAdjust)
    {
        SetTransformByDummyObject("DUMMY_GIRLCELL", girlCellWidth, girlCellHeight);
        transformLayer.transform.localScale = new Vector3(1.34f, 1.34f, 1.0f);

        float height = 60;
        if (useHeightAdjust)
        {
            float girlHeight = Mathf.Clamp(GetGirlHeight(), 150, 180);

            height = (int)Mathf.Lerp(30, 90, (girlHeight - 150) / 30);
        }
        transform.localPosition = new Vector3(0, height, 0);

        SetBoxCollider();
    }

    /// <summary>
    /// Shrinks the dummy-fitted layout to 55% and lowers it 19 units. A fitted position of (-215.5,
    /// 241.5) becomes about (-118.5, 113.8).
    /// </summary>
    public void SetTransformBattleArea()
    {
        SetTransformByDummyObject("DUMMY_GIRLCELL", girlCellWidth, girlCellHeight);

        float scale = 0.55f;
        girlLayer.transform.localScale = new Vector3(girlLayer.transform.localScale.x * scale, girlLayer.transform.localScale.y * scale, girlLayer.transform.localScale.z);
        girlLayer.transform.localPosition = new Vector3(girlLayer.transform.localPosition.x * scale, girlLayer.transform.localPosition.y * scale - 19, girlLayer.transform.localPosition.z);

        SetBoxCollider();
    }


    /// <summary>
    /// Refreshes only the scroll view panel; the touch panel is left untouched.
    /// </summary>
    public void Refresh()
    {
        UIPanel panel = scrollView.GetComponent<UIPanel>();
        if(panel != null)
        {
            panel.Refresh();
        }
    }

    public void HighlightDress()
    {
    }

    public void HighlightAccessary(int n)
    {
    }

    /// <summary>
    /// Puts the saved material back and clears both references, so calling it again does nothing.
    /// </summary>
    private void _RestoreTexture()
    {
        if (outlineAnimTexture != null)
        {
            outlineAnimTexture.material = originalTextureMaterial;
            outlineAnimTexture = null;
            originalTextureMaterial = null;
        }
    }

    /// <summary>
    /// Only one texture carries the outline at a time: the previous coroutine is stopped by name
    /// and its texture restored first. The name-based StartCoroutine below is what allows
    /// StopCoroutine with a string to find it. Inactive objects are skipped because they cannot run
    /// coroutines.
    /// </summary>
    public void Highlight(UITexture texture, float thickness, float rate, Color c, float duration)
    {
        if (texture == null)
        {
            return;
        }
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        StopCoroutine("_HighlightCoroutine");
        _RestoreTexture();

        outlineAnimTexture = texture;
        originalTextureMaterial = outlineAnimTexture.material;

        if (outlineMaterial == null)
        {
            outlineMaterial = UnityEngine.Object.Instantiate(ResourceManager.Instance.Load("Effect/TextureOutline_Red")) as Material;
        }

        int textureWidth = outlineAnimTexture.mainTexture.width;
        int textureHeight = outlineAnimTexture.mainTexture.height;
        // Holds the pixel size and its reciprocals; a 256 by 512 texture gives (256, 512, 1/256,
        // 1/512). It is written both to the material and as a global shader value.
        Vector4 imageSize = new Vector4(textureWidth, textureHeight, 1f / textureWidth, 1f / textureHeight);
        outlineMaterial.SetVector("_SilhouetteImageSize", imageSize);
        Shader.SetGlobalVector("_SilhouetteImageSize", imageSize);
        outlineMaterial.SetFloat("_SilhouetteWidth", thickness);
        Shader.SetGlobalFloat("_SilhouetteWidth", thickness);
        outlineMaterial.mainTexture = texture.mainTexture;

        outlineAnimTexture.material = outlineMaterial;
        outlineAnimationDuration = duration;

        StartCoroutine("_HighlightCoroutine");
    }

    /// <summary>
    /// Waits until the duration has passed or OnDisable sets the kill flag, then restores the
    /// original material.
    /// </summary>
    private IEnumerator _HighlightCoroutine()
    {
        float startTime = Time.time;
        while (Time.time <= startTime + outlineAnimationDuration && !killOutlineAnimation)
        {
            yield return null;
        }

        _RestoreTexture();
    }

    /// <summary>
    /// t rises from 0 towards 1 as time passes. The final SetColor applies the exact end colour,
    /// because the last frame inside the loop usually stops short of t = 1.
    /// </summary>
    public IEnumerator PlayTweenColor(Color startColor, Color endColor, float duration)
    {
        float startTime = Time.time;
        while (Time.time - startTime <= duration)
        {
            float t = (Time.time - startTime) / duration;

            Color color = new Color();
            color.r = Mathf.Lerp(startColor.r, endColor.r, t);
            color.g = Mathf.Lerp(startColor.g, endColor.g, t);
            color.b = Mathf.Lerp(startColor.b, endColor.b, t);
            color.a = Mathf.Lerp(startColor.a, endColor.a, t);
            SetColor(color);
            yield return null;
        }

        SetColor(endColor);
    }

    /// <summary>
    /// Same timing pattern as PlayTweenColor, applied to the scale of girlLayer.
    /// </summary>
    public IEnumerator PlayTweenScale(Vector3 startScale, Vector3 endScale, float duration)
    {
        float startTime = Time.time;
        while (Time.time - startTime <= duration)
        {
            float t = (Time.time - startTime) / duration;
            girlLayer.transform.localScale = Vector3.Lerp(startScale, endScale, t);
            yield return null;
        }
        girlLayer.transform.localScale = endScale;
    }

    /// <summary>
    /// The true argument includes inactive children, so hidden expressions and mouths also receive
    /// the tint.
    /// </summary>
    public void SetColor(Color color)
    {
        girlColor = color;

        UITexture[] layerTextures = this.girlLayer.GetComponentsInChildren<UITexture>(true);
        foreach (UITexture texture in layerTextures)
        {
            texture.color = girlColor;
        }
    }
    
    /// <summary>
    /// Starts the prefab load without waiting, picks and loads a dress, loads accessories one after
    /// another, and then polls once per frame until every flag is set. Dress choice: a dress string
    /// other than ND takes priority, then the owned or visiting record, then the basic dress. The
    /// callback receives null when the prefab did not load.
    /// </summary>
    public static IEnumerator IMakeUIGirl(int girlID, MyGirlInfo myGirlInfo, string dressString, Transform parentTransform, bool isVisitGirl, bool changeSetAccessory, Action<UIGirl> callback)
    {
        bool girlLoaded = false;
        bool dressLoaded = false;
        // One flag per part. Parts with nothing to load are marked done immediately, so the wait
        // loop only waits for real loads.
        bool[] accessoryLoaded = new bool[4];

        UnityEngine.Object girlObj = null;
        UnityEngine.Object dressObj = null;
        UnityEngine.Object[] accessoryObjArray = new UnityEngine.Object[4];

        UIGirl uiGirl = null;

        ResourceManager.Instance.StartCoroutine(
            ResourceManager.Instance.ILoadAsync(
                "Girl/Girl_" + girlID.ToString()
                , delegate (UnityEngine.Object obj, object param)
                {
                    girlLoaded = true;
                    girlObj = obj;
                }
                , false
            ));

        GirlItemInfo girlItemInfo = null;
        S_GirlItemInfo sGirlItemInfo = null;
        if (!string.IsNullOrEmpty(dressString) && !dressString.Equals("ND"))
        {
            girlItemInfo = GetDressGirlItemInfoWithDressString(girlID, dressString);
            if (girlItemInfo != null)
            {
                sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(girlItemInfo.ItemType);
            }
        }
        else
        {
            if (myGirlInfo != null)
            {
                girlItemInfo = GetDressGirlItemInfoWithMyGirlInfo(myGirlInfo, isVisitGirl);
                if (girlItemInfo != null)
                {
                    sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(girlItemInfo.ItemType);
                }
            }
            else
            {
                int dressID = CommonFunction.GetGirlBasicDressTypeID(girlID);
                if (dressID > -1)
                {
                    sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(dressID);
                }
            }
        }
        if (sGirlItemInfo != null)
        {
            ResourceManager.Instance.StartCoroutine(
                ResourceManager.Instance.ILoadAsync(
                    "Girl/" + girlID.ToString() + "/" + sGirlItemInfo.Resource
                    , delegate (UnityEngine.Object obj, object param)
                    {
                        dressObj = obj;
                        dressLoaded = true;
                    }
                    , false
                ));
        }
        else
        {
            dressLoaded = true;
        }
        S_GirlItemInfo[] sGirlItemInfoArray = new S_GirlItemInfo[4];
        // Accessories come from the record only when the dress string is empty or SYSTEM. For
        // other strings, the only accessory is the dress's set item, loaded when
        // changeSetAccessory is true.
        if (myGirlInfo != null && (string.IsNullOrEmpty(dressString) || dressString.Trim().ToUpper().Equals("SYSTEM")))
        {
            sGirlItemInfoArray = GetAccessorySGirlItemArrayWithMyGirlInfo(myGirlInfo, isVisitGirl);
        }
        else
        {
            if (changeSetAccessory && sGirlItemInfo != null && sGirlItemInfo.HasGroup)
            {
                // The set item is put in array index 0 here and attached to slot 0 below, whatever
                // its own Slot value.
                sGirlItemInfoArray[0] = GameData.Instance.GetSGirlItemInfo(sGirlItemInfo.Group);
            }
        }
        for (int i = 0; i < 4; ++i)
        {
            if (sGirlItemInfoArray[i] != null)
            {
                // Each load is yielded, so accessories load one at a time; i travels as the load
                // parameter so the callback knows which slot finished.
                yield return ResourceManager.Instance.StartCoroutine(
                    ResourceManager.Instance.ILoadAsync(
                        "Girl/" + girlID.ToString() + "/" + sGirlItemInfoArray[i].Resource
                        , delegate (UnityEngine.Object obj, object param)
                        {
                            int idx = (int)param;
                            accessoryLoaded[idx] = true;
                            accessoryObjArray[idx] = obj;
                        }
                        , false
                        , i
                    ));
            }
            else
            {
                accessoryLoaded[i] = true;
            }
        }

        while (!girlLoaded || !dressLoaded || !accessoryLoaded[0] || !accessoryLoaded[1] || !accessoryLoaded[2] || !accessoryLoaded[3])
        {
            yield return null;
        }

        // Assembly order: instantiate the prefab, attach the dress and its pattern info, then
        // attach accessories, reparent under parentTransform at unit scale, and refresh the panel.
        if (girlObj != null)
        {
            GameObject girlObject = GameObject.Instantiate(girlObj) as GameObject;
            if (girlObject != null)
            {
                uiGirl = girlObject.GetComponent<UIGirl>();

                if (dressObj != null)
                {
                    GameObject dressObject = GameObject.Instantiate(dressObj) as GameObject;
                    if (dressObject != null && sGirlItemInfo != null)
                    {
                        uiGirl.SetDressObject(dressObject, sGirlItemInfo.Id);
                    }

                    // Item info, and with it any pattern, is applied only when a dress object was
                    // loaded.
                    uiGirl.SetGirlItemInfo(girlItemInfo);
                }

                for (int i = 0; i < sGirlItemInfoArray.Length; ++i)
                {
                    if (accessoryObjArray[i] != null)
                    {
                        GameObject accessoryObject = GameObject.Instantiate(accessoryObjArray[i]) as GameObject;
                        if (accessoryObject != null)
                        {
                            uiGirl.SetAccessoryObject(accessoryObject, sGirlItemInfoArray[i].Id, i);
                        }
                    }
                }

                if (parentTransform != null)
                {
                    girlObject.transform.parent = parentTransform;
                    girlObject.transform.localScale = Vector3.one;
                    girlObject.transform.localPosition = Vector3.zero;
                }

                uiGirl.Refresh();
            }
        }
        if (callback != null)
        {
            callback(uiGirl);
        }
    }

    // /*VisitGirl일 때는 isVisitGirl 을 true로*/
    public static GirlItemInfo GetDressGirlItemInfoWithMyGirlInfo(MyGirlInfo myGirlInfo, bool isVisitGirl = false)
    {
        // Own girl: a visible special dress wins, then the equipped dress slot, then the basic
        // dress. Visiting girl: the visit dress, then the visit special dress, then the basic
        // dress. The built items carry only ItemType; a null record returns null.
        GirlItemInfo retGirlItemInfo = null;

        if (myGirlInfo != null)
        {
            if (!isVisitGirl)
            {
                if (myGirlInfo.SpecialDressSlot > 0 && myGirlInfo.SpecialDressVisibleCheck)
                {
                    retGirlItemInfo = GameData.Instance.GetGirlItemInfo(myGirlInfo.SpecialDressSlot);
                }
                else if (myGirlInfo.DressSlot > 0)
                {
                    retGirlItemInfo = GameData.Instance.GetGirlItemInfo(myGirlInfo.DressSlot);
                }
                else
                {
                    retGirlItemInfo = GirlItemInfo.CreateBuilder().SetItemType(CommonFunction.GetGirlBasicDressTypeID(myGirlInfo.Girlid)).Build();
                }
            }
            else
            {
                if (myGirlInfo.HasVisitDress)
                {
                    retGirlItemInfo = GirlItemInfo.CreateBuilder().SetItemType(myGirlInfo.VisitDress.ItemType).Build();
                }
                else if (myGirlInfo.HasVisitSpecialDress)
                {
                    retGirlItemInfo = GirlItemInfo.CreateBuilder().SetItemType(myGirlInfo.VisitSpecialDress.ItemType).Build();
                }
                else
                {
                    retGirlItemInfo = GirlItemInfo.CreateBuilder().SetItemType(CommonFunction.GetGirlBasicDressTypeID(myGirlInfo.Girlid)).Build();
                }
            }
        }

        return retGirlItemInfo;
    }

    /// <summary>
    /// SYSTEM uses the owned record, or the basic dress when there is none. During a date, an
    /// equipped date-slot dress is replaced by the basic dress unless a visible special dress is in
    /// use. ND gives null.
    /// </summary>
    public static GirlItemInfo GetDressGirlItemInfoWithDressString(int girlID, string dressString)
    {
        GirlItemInfo retGirlItemInfo = null;

        if (!string.IsNullOrEmpty(dressString))
        {
            dressString = dressString.Trim().ToUpper();
            if (dressString.Equals("SYSTEM"))
            {
                MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);
                if (myGirlInfo != null)
                {
                    retGirlItemInfo = UIGirl.GetDressGirlItemInfoWithMyGirlInfo(myGirlInfo);

                    if (GameData.Instance.isDuringDate && myGirlInfo.DressSlot > 0)
                    {
                        if ((myGirlInfo.SpecialDressSlot <= 0) || (myGirlInfo.SpecialDressSlot > 0 && !myGirlInfo.SpecialDressVisibleCheck))
                        {
                            GirlItemInfo girlItemInfo = GameData.Instance.GetGirlItemInfo(myGirlInfo.DressSlot);
                            if (girlItemInfo != null)
                            {
                                S_GirlItemInfo sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(girlItemInfo.ItemType);
                                if (sGirlItemInfo != null && sGirlItemInfo.Slot == (int)S_GirlItemInfo.Types.GIRLITEM_SLOT.GIRLITEM_SLOT_DATE)
                                {
                                    retGirlItemInfo = GirlItemInfo.CreateBuilder().SetItemType(CommonFunction.GetGirlBasicDressTypeID(girlID)).Build();
                                }
                            }
                        }
                    }
                }
                else
                {
                    retGirlItemInfo = GirlItemInfo.CreateBuilder().SetItemType(CommonFunction.GetGirlBasicDressTypeID(girlID)).Build();
                }
            }
            else
            {
                if (dressString.Equals("ND"))
                {
                    retGirlItemInfo = null;
                }
                else
                {
                    // Numbers 1, 2 and 3 select the basic, job and bikini dress for this girl; any
                    // other number is used directly as the item type. A negative result falls back
                    // to the basic dress, so "2" for a girl without a job dress yields the basic
                    // dress.
                    int dressItemID = int.Parse(dressString);

                    switch (dressItemID)
                    {
                        case 1:
                            dressItemID = CommonFunction.GetGirlBasicDressTypeID(girlID);
                            break;
                        case 2:
                            dressItemID = CommonFunction.GetGirlJobDressTypeID(girlID);
                            break;
                        case 3:
                            dressItemID = CommonFunction.GetGirlBikiniDressTypeID(girlID);
                            break;
                    }
                    if (dressItemID < 0)
                        dressItemID = CommonFunction.GetGirlBasicDressTypeID(girlID);

                    retGirlItemInfo = GirlItemInfo.CreateBuilder().SetItemType(dressItemID).Build();
                }
            }
        }

        return retGirlItemInfo;
    }

    /// <summary>
    /// Only SYSTEM and ND, compared without regard to case or surrounding spaces, return false;
    /// every other string, including numeric ids, returns true.
    /// </summary>
    public static bool GetNeedToChangeSetAccessoryWithDressString(string dressString)
    {
        string dressTrimedString = dressString.Trim().ToUpper();
        if (dressTrimedString.Equals("SYSTEM") || dressTrimedString.Equals("ND"))
        {
            return false;
        }
        return true;
    }

    // Dress
    public int GetCurrentDressID()
    {
        return currentDressID;
    }

    /// <summary>
    /// Reparenting keeps the world position, so the prefab's own local position is saved and
    /// re-applied under girlLayer. The old dress is destroyed 0.01 s later, and the new texture
    /// takes the current tint.
    /// </summary>
    public void SetDressObject(GameObject dressObject, int dressID)
    {
        if (dressObject != null)
        {
            Vector3 savedPos = dressObject.transform.localPosition;

            dressObject.transform.parent = girlLayer.transform;
            dressObject.transform.localPosition = savedPos;
            dressObject.transform.localRotation = new Quaternion(0, 0, 0, 0);
            dressObject.transform.localScale = Vector3.one;

            if (dressTexture != null)
            {
                GameObject.Destroy(dressTexture.gameObject, 0.01f);
                dressTexture = null;
            }
            dressTexture = dressObject.GetComponent<UITexture>();
            dressTexture.color = girlColor;

            currentDressID = dressID;

            NGUITools.MarkParentAsChanged(dressObject);
        }
    }

    /// <summary>
    /// The pattern is re-applied only when the name or colour changed from the stored info. The
    /// stored info is replaced even when the new one is null.
    /// </summary>
    public void SetGirlItemInfo(GirlItemInfo girlItemInfo)
    {
        if (girlItemInfo != null && dressTexture != null)
        {
            PatternTexture pt = dressTexture.gameObject.GetComponent<PatternTexture>();
            if (pt != null)
            {
                if (currentDressGirlItemInfo == null || (currentDressGirlItemInfo.PatternName != girlItemInfo.PatternName || currentDressGirlItemInfo.PatternColor != girlItemInfo.PatternColor))
                {
                    pt.SetData(girlItemInfo);
                }
            }
        }

        currentDressGirlItemInfo = girlItemInfo;
    }

    /// <summary>
    /// Hosted on ResourceManager, so the load continues even if this object is disabled;
    /// isDestroyed guards the attach step.
    /// </summary>
    public void SetDress(int sGirlItemID, GirlItemInfo girlItemInfo, bool changeSetAccessory = false)
    {
        ResourceManager.Instance.StartCoroutine(ISetDress(sGirlItemID, girlItemInfo, changeSetAccessory));
    }

    /// <summary>
    /// A missing item, an item of another girl, or a non-dress item falls back to the basic dress.
    /// If the dress id is already current, the load is skipped but item info and the set accessory
    /// are still applied.
    /// </summary>
    public IEnumerator ISetDress(int sGirlItemID, GirlItemInfo girlItemInfo, bool changeSetAccessory = false)
    {
        S_GirlItemInfo sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(sGirlItemID);
        if (sGirlItemInfo == null || sGirlItemInfo.GirlId != girlID || sGirlItemInfo.Category != (int)S_GirlItemInfo.Types.GIRLITEM_CATEGORY.GIRLITEM_CATEGORY_DRESS)
        {
            yield return ResourceManager.Instance.StartCoroutine(ISetBasicDress());
        }
        else
        {
            if (sGirlItemID != currentDressID)
            {
                UnityEngine.Object obj = null;
                yield return ResourceManager.Instance.StartCoroutine(
                    ResourceManager.Instance.ILoadAsync(
                        "Girl/" + girlID.ToString() + "/" + sGirlItemInfo.Resource
                        , delegate (UnityEngine.Object _obj, object param)
                        {
                            obj = _obj;
                        }
                        , false
                    ));

                if (obj != null && !isDestroyed)
                {
                    GameObject dressObject = GameObject.Instantiate(obj) as GameObject;
                    SetDressObject(dressObject, sGirlItemID);
                }
            }

            SetGirlItemInfo(girlItemInfo);

            if (changeSetAccessory && sGirlItemInfo.HasGroup)
            {
                // The set accessory goes through ISetAccessory, which places it by its own Slot
                // value; the empty callback only satisfies the parameter.
                yield return ResourceManager.Instance.StartCoroutine(
                    ISetAccessory(sGirlItemInfo.Group, null, delegate (GameObject accessoryGameObject, object indexValue) {}));
            }
        }
    }

    /// <summary>
    /// Does nothing when the girl has no basic dress id above 0; unlike ISetDress, it defaults to
    /// also applying the set accessory.
    /// </summary>
    public void SetBasicDress(bool changeSetAccessory = true)
    {
        ResourceManager.Instance.StartCoroutine(ISetBasicDress(changeSetAccessory));
    }

    public IEnumerator ISetBasicDress(bool changeSetAccessory = true)
    {
        int sGirlItemID = CommonFunction.GetGirlBasicDressTypeID(girlID);
        if (sGirlItemID > 0)
        {
            yield return ResourceManager.Instance.StartCoroutine(ISetDress(sGirlItemID, null, changeSetAccessory));
        }
    }


    public void SetJobDress()
    {
        ResourceManager.Instance.StartCoroutine(ISetJobDress());
    }

    /// <summary>
    /// Job and bikini dresses always apply their set accessory.
    /// </summary>
    public IEnumerator ISetJobDress()
    {
        int sGirlItemID = CommonFunction.GetGirlJobDressTypeID(girlID);
        if (sGirlItemID > 0)
        {
            yield return ResourceManager.Instance.StartCoroutine(ISetDress(sGirlItemID, null, true));
        }
    }

    public void SetBikiniDress()
    {
        ResourceManager.Instance.StartCoroutine(ISetBikiniDress());
    }

    public IEnumerator ISetBikiniDress()
    {
        int sGirlItemID = CommonFunction.GetGirlBikiniDressTypeID(girlID);
        if (sGirlItemID > 0)
        {
            yield return ResourceManager.Instance.StartCoroutine(ISetDress(sGirlItemID, null, true));
        }
    }

    public void SetDressByGirlInfo(MyGirlInfo myGirlInfo = null, bool isVisitGirl = false)
    {
        ResourceManager.Instance.StartCoroutine(ISetDressByGirlInfo(myGirlInfo, isVisitGirl));
    }

    /// <summary>
    /// With no record available, the dress lookup returns null and the basic dress is used. The set
    /// accessory is not applied on this path.
    /// </summary>
    public IEnumerator ISetDressByGirlInfo(MyGirlInfo myGirlInfo = null, bool isVisitGirl = false)
    {
        if (myGirlInfo == null)
        {
            myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);
        }

        GirlItemInfo girlItemInfo = GetDressGirlItemInfoWithMyGirlInfo(myGirlInfo, isVisitGirl);
        if (girlItemInfo != null)
        {
            yield return ResourceManager.Instance.StartCoroutine(ISetDress(girlItemInfo.ItemType, girlItemInfo));
        }
        else
        {
            yield return ResourceManager.Instance.StartCoroutine(ISetBasicDress());
        }
    }

    // Accessory
    public static S_GirlItemInfo[] GetAccessorySGirlItemArrayWithMyGirlInfo(MyGirlInfo myGirlInfo, bool isVisitGirl = false)
    {
        // Array index 0 to 3 corresponds to accessory slot 1 to 4 for owned girls and to visit
        // accessory 1 to 4 for visiting girls; slots without an item stay null.
        S_GirlItemInfo[] sGirlItemInfoArray = new S_GirlItemInfo[4];

        if (myGirlInfo != null)
        {
            if (!isVisitGirl)
            {
                if (myGirlInfo.HasAccessorySlot1)
                {
                    GirlItemInfo girlItemInfo = GameData.Instance.GetGirlItemInfo(myGirlInfo.AccessorySlot1);
                    if (girlItemInfo != null)
                    {
                        sGirlItemInfoArray[0] = GameData.Instance.GetSGirlItemInfo(girlItemInfo.ItemType);
                    }
                }
                if (myGirlInfo.HasAccessorySlot2)
                {
                    GirlItemInfo girlItemInfo = GameData.Instance.GetGirlItemInfo(myGirlInfo.AccessorySlot2);
                    if (girlItemInfo != null)
                    {
                        sGirlItemInfoArray[1] = GameData.Instance.GetSGirlItemInfo(girlItemInfo.ItemType);
                    }
                }
                if (myGirlInfo.HasAccessorySlot3)
                {
                    GirlItemInfo girlItemInfo = GameData.Instance.GetGirlItemInfo(myGirlInfo.AccessorySlot3);
                    if (girlItemInfo != null)
                    {
                        sGirlItemInfoArray[2] = GameData.Instance.GetSGirlItemInfo(girlItemInfo.ItemType);
                    }
                }
                if (myGirlInfo.HasAccessorySlot4)
                {
                    GirlItemInfo girlItemInfo = GameData.Instance.GetGirlItemInfo(myGirlInfo.AccessorySlot4);
                    if (girlItemInfo != null)
                    {
                        sGirlItemInfoArray[3] = GameData.Instance.GetSGirlItemInfo(girlItemInfo.ItemType);
                    }
                }
            }
            else
            {
                if (myGirlInfo.HasVisitAccessory1)
                {
                    sGirlItemInfoArray[0] = GameData.Instance.GetSGirlItemInfo(myGirlInfo.VisitAccessory1.ItemType);
                }
                if (myGirlInfo.HasVisitAccessory2)
                {
                    sGirlItemInfoArray[1] = GameData.Instance.GetSGirlItemInfo(myGirlInfo.VisitAccessory2.ItemType);
                }
                if (myGirlInfo.HasVisitAccessory3)
                {
                    sGirlItemInfoArray[2] = GameData.Instance.GetSGirlItemInfo(myGirlInfo.VisitAccessory3.ItemType);
                }
                if (myGirlInfo.HasVisitAccessory4)
                {
                    sGirlItemInfoArray[3] = GameData.Instance.GetSGirlItemInfo(myGirlInfo.VisitAccessory4.ItemType);
                }
            }
        }

        return sGirlItemInfoArray;
    }

    public int[] GetCurrentAccessoryIDArray()
    {
        // The field itself is returned, so changes made by a caller alter this component's slot
        // records.
        return currentAccessoryIDArray;
    }

    /// <summary>
    /// slotIndex is 0 to 3. Any accessory already in that slot is destroyed, and the new texture
    /// takes the current tint.
    /// </summary>
    public void SetAccessoryObject(GameObject accessoryObject, int accessoryID, int slotIndex)
    {
        if (accessoryObject != null)
        {
            Vector3 savedPos = accessoryObject.transform.localPosition;

            accessoryObject.transform.parent = girlLayer.transform;
            accessoryObject.transform.localPosition = savedPos;
            accessoryObject.transform.localRotation = new Quaternion(0, 0, 0, 0);
            accessoryObject.transform.localScale = Vector3.one;
            if (accessoryTextureArray[slotIndex] != null)
            {
                GameObject.Destroy(accessoryTextureArray[slotIndex].gameObject);
                accessoryTextureArray[slotIndex] = null;
            }
            accessoryTextureArray[slotIndex] = accessoryObject.GetComponent<UITexture>();
            accessoryTextureArray[slotIndex].color = girlColor;

            currentAccessoryIDArray[slotIndex] = accessoryID;
        }
    }

    public void SetAccessory(int sGirlItemID)
    {
        ResourceManager.Instance.StartCoroutine(ISetAccessory(sGirlItemID, null, null));
    }

    /// <summary>
    /// Accepts only this girl's accessory items. The Slot value maps slot 1 to 4 onto index 0 to 3,
    /// and any other value stays at index 0. After a successful load the callback runs with the
    /// object; on every path it then runs once more with null, so callers that count completions
    /// must tolerate two calls.
    /// </summary>
    public IEnumerator ISetAccessory(int sGirlItemID, object param, Action<GameObject, object> callback)
    {
        S_GirlItemInfo sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(sGirlItemID);
        if (sGirlItemInfo != null && sGirlItemInfo.GirlId == girlID && sGirlItemInfo.Category == (int)S_GirlItemInfo.Types.GIRLITEM_CATEGORY.GIRLITEM_CATEGORY_ACCESSORY)
        {
            int slotIndex = 0;

            switch (sGirlItemInfo.Slot)
            {
                case (int)S_GirlItemInfo.Types.GIRLITEM_SLOT.GIRLITEM_SLOT_1:
                    slotIndex = 0;
                    break;
                case (int)S_GirlItemInfo.Types.GIRLITEM_SLOT.GIRLITEM_SLOT_2:
                    slotIndex = 1;
                    break;
                case (int)S_GirlItemInfo.Types.GIRLITEM_SLOT.GIRLITEM_SLOT_3:
                    slotIndex = 2;
                    break;
                case (int)S_GirlItemInfo.Types.GIRLITEM_SLOT.GIRLITEM_SLOT_4:
                    slotIndex = 3;
                    break;
            }

            // An id already in its slot is not reloaded.
            if (slotIndex >= 0 && slotIndex <= 3 && currentAccessoryIDArray[slotIndex] != sGirlItemID)
            {
                UnityEngine.Object obj = null;
                yield return ResourceManager.Instance.StartCoroutine(
                    ResourceManager.Instance.ILoadAsync(
                        "Girl/" + girlID.ToString() + "/" + sGirlItemInfo.Resource
                        , delegate (UnityEngine.Object _obj, object _param)
                        {
                            obj = _obj;
                        }
                        , false
                    ));

                if (obj != null && !isDestroyed)
                {
                    GameObject accessoryObject = GameObject.Instantiate(obj) as GameObject;
                    if (accessoryObject != null)
                    {
                        SetAccessoryObject(accessoryObject, sGirlItemID, slotIndex);
                    }
                    if (callback != null)
                    {
                        callback(accessoryObject, param);
                    }
                }
            }
        }

        if (callback != null)
        {
            callback(null, param);
        }
    }

    /// <summary>
    /// Takes a 1-based slot, 1 to 4. The id is reset to -1 only when a texture was present.
    /// </summary>
    public void UnsetAccessory(int slot)
    {
        if (accessoryTextureArray[slot - 1] != null)
        {
            GameObject.Destroy(accessoryTextureArray[slot - 1].gameObject);
            accessoryTextureArray[slot - 1] = null;
            currentAccessoryIDArray[slot - 1] = -1;
        }
    }

    public void UnsetAllAccessory()
    {
        for (int i = 1; i <= 4; ++i)
        {
            UnsetAccessory(i);
        }
    }

    public void SetAccessaryByGirlInfo(MyGirlInfo myGirlInfo = null, bool isVisitGirl = false)
    {
        ResourceManager.Instance.StartCoroutine(ISetAccessaryByGirlInfo(myGirlInfo, isVisitGirl));
    }

    /// <summary>
    /// Starts every slot's load in parallel and clears slots that have no item. Then it polls each
    /// frame until every slot's flag is set, either through the ISetAccessory callback or directly
    /// for empty slots.
    /// </summary>
    public IEnumerator ISetAccessaryByGirlInfo(MyGirlInfo myGirlInfo = null, bool isVisitGirl = false)
    {
        if (myGirlInfo == null)
        {
            myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);
        }

        S_GirlItemInfo[] sGirlItemInfoArray = GetAccessorySGirlItemArrayWithMyGirlInfo(myGirlInfo, isVisitGirl);

        bool[] accessoryLoaded = new bool[4];
        for (int i = 0; i < 4; ++i)
        {
            if (sGirlItemInfoArray[i] != null)
            {
                ResourceManager.Instance.StartCoroutine(
                    ISetAccessory(sGirlItemInfoArray[i].Id
                        , i
                        , delegate (GameObject accessoryGameObject, object param)
                        {
                            // param carries the array index given above, which may differ from the
                            // slot the item actually lands in.
                            accessoryLoaded[(int)param] = true;
                        })
                    );
            }
            else
            {
                accessoryLoaded[i] = true;
                UnsetAccessory(i + 1);
            }
        }

        while (!accessoryLoaded[0] || !accessoryLoaded[1] || !accessoryLoaded[2] || !accessoryLoaded[3])
        {
            yield return null;
        }

    }
}
