/*
 * Builds NGUI widgets for the garage and car shop: selectable list cells for cars, paint colors,
 * decals and collection entries, a panel describing a car used as an upgrade or combine base or
 * source, and a popup that animates an upgrade's result. The three shop cells share one pattern.
 * SetData stores a callback GameObject and a method name, and a click sends the cell's own
 * GameObject to that method through SendMessage, so the receiver reads the choice back with the
 * cell's getter. CarUpgradeInfo expects SetType before SetCarInfo, because the source types leave
 * the car and empty-car objects for SetCarInfo to set. CarUpgradeResult is created by its static
 * ShowUpgradeResult and destroys itself once the mechanic script it plays has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// List cell for one owned car; a click handler reads its CarInfo back through GetCarInfo.
/// </summary>
public class CarShopCarCell : MonoBehaviour
{
    [SerializeField]
    private UITexture carTexture;
    [SerializeField]
    private UISprite backgroundSprite;
    [SerializeField]
    private UISprite selectSprite;
    [SerializeField]
    private StarBar carGradeStarBar;

    private GameObject target;
    private string functionName;

    private CarInfo carInfo;

    public CarInfo GetCarInfo()
    {
        return carInfo;
    }

    /// <summary>
    /// Stores the click callback and the car, then looks up the car type so the background sprite
    /// name and the star count follow its grade; grade 3 gives "car_bg3" and three stars. The car
    /// image is not set here; SetCarTexture supplies it separately.
    /// </summary>
    public void SetData(CarInfo _carInfo, GameObject callbackTarget, string callbackFunctionName)
    {
        target = callbackTarget;
        functionName = callbackFunctionName;
        carInfo = _carInfo;

        S_Car sCar = GameData.Instance.GetCarType(carInfo.Cartype);
        backgroundSprite.spriteName = "car_bg" + sCar.Grade;
        carGradeStarBar.SetNumStar(sCar.Grade);
    }

    public void SetSelectCell(bool isSelected)
    {
        selectSprite.enabled = isSelected;
    }

    /// <summary>
    /// Replaces the held CarInfo with one rebuilt through its builder with the new color index, so
    /// later GetCarInfo calls return the changed color.
    /// </summary>
    public void SetColorIndex(int colorIndex)
    {
        carInfo = carInfo.ToBuilder().SetColorIndex(colorIndex).Build();
    }

    public void SetDecalIndex(int decalIndex)
    {
        carInfo = carInfo.ToBuilder().SetDecalIndex(decalIndex).Build();
    }

    public void SetCarTexture(Texture texture)
    {
        carTexture.mainTexture = texture;
    }

    /// <summary>
    /// Clicks reach the receiver only when both a target and a method name are set; otherwise the
    /// component disables itself. DontRequireReceiver keeps a target that lacks the named method
    /// from raising an error.
    /// </summary>
    private void OnClickCell()
    {
        bool bEnable = (target != null) && !string.IsNullOrEmpty(functionName);

        this.enabled = bEnable;
        if (bEnable)
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>
/// List cell for one paint color, identified by a color table name and an index within that table.
/// </summary>
public class CarShopColorCell : MonoBehaviour
{
    [SerializeField]
    private UISprite colorSprite;
    [SerializeField]
    private UISprite colorCoverSprite;
    [SerializeField]
    private UISprite selectSprite;

    private GameObject target;
    private string functionName;
    private string colorTable;
    /// <summary>
    /// Stays -1 until SetData runs, so GetColorIndex on a cell that was never filled returns -1.
    /// </summary>
    private int colorIndex = -1;
    public int GetColorIndex()
    {
        return colorIndex;
    }

    public void SetData(string _colorTable, int _colorIndex, GameObject callbackTarget, string callbackFunctionName)
    {
        target = callbackTarget;
        functionName = callbackFunctionName;
        colorTable = _colorTable;
        colorIndex = _colorIndex;

        // If the table has no entry for this index, nothing below runs and both sprites keep their
        // previous look.
        S_Color sColor = GameData.Instance.GetColorTable2(colorTable, colorIndex);

        if (sColor != null)
        {
            // UIDiffuse and UIMinor hold packed 0xRRGGBB values. Each byte is shifted out and
            // scaled to the range 0 to 1, so 0xFF8000 becomes (1, 0.502, 0).
            Color diffuse = new Color(((sColor.UIDiffuse >> 16) & 0xFF) / 255f, ((sColor.UIDiffuse >> 8) & 0xFF) / 255f, (sColor.UIDiffuse & 0xFF) / 255f);
            Color minor = new Color(((sColor.UIMinor >> 16) & 0xFF) / 255f, ((sColor.UIMinor >> 8) & 0xFF) / 255f, (sColor.UIMinor & 0xFF) / 255f);

            // Equal colors draw a flat swatch; different colors draw a gradient from the diffuse
            // color at the top to the minor color at the bottom.
            if (diffuse.Equals(minor) == true)
            {
                colorSprite.type = UIBasicSprite.Type.Simple;
                colorSprite.color = diffuse;
            }
            else
            {
                colorSprite.type = UIBasicSprite.Type.SimpleGradient;
                colorSprite.gradientTop = diffuse;
                colorSprite.gradientBottom = minor;
            }

            // Reflection intensity picks the cover overlay: above 1.5 gives the chrome cover,
            // above 0.05 up to 1.5 gives "color_1", and 0.05 or less gives "color_2".
            if (sColor.ReflectionIntensity > 1.5f)
                colorCoverSprite.spriteName = "color_chrome";
            else if (sColor.ReflectionIntensity > 0.05f)
                colorCoverSprite.spriteName = "color_1";
            else
                colorCoverSprite.spriteName = "color_2";
        }
    }

    public void SetSelectCell(bool isSelected)
    {
        selectSprite.enabled = isSelected;
    }

    /// <summary>
    /// Same forwarding as the car cell: the receiver gets this cell's GameObject and reads
    /// GetColorIndex from it.
    /// </summary>
    private void OnClickCell()
    {
        bool bEnable = (target != null) && !string.IsNullOrEmpty(functionName);

        this.enabled = bEnable;
        if (bEnable)
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>
/// List cell for one decal, identified only by its index.
/// </summary>
public class CarShopDecalCell : MonoBehaviour
{
    [SerializeField]
    private UITexture decalTexture;
    [SerializeField]
    private UILabel decalLabel;
    [SerializeField]
    private UISprite selectSprite;

    private GameObject target;
    private string functionName;
    private int decalIndex;

    public void SetData(int _decalIndex, GameObject callbackTarget, string callbackFunctionName)
    {
        decalIndex = _decalIndex;
        target = callbackTarget;
        functionName = callbackFunctionName;

        // The preview is loaded from a path built from the index, so index 7 loads
        // "Image/DecalUI/decal_7", and the widget is then resized to the texture's pixel size. The
        // label shows the bare index.
        decalTexture.mainTexture = ResourceManager.Instance.Load("Image/DecalUI/decal_" + decalIndex) as Texture;
        decalTexture.MakePixelPerfect();

        decalLabel.text = decalIndex.ToString();
    }

    public int GetDecalIndex()
    {
        return decalIndex;
    }

    public void SetSelectCell(bool isSelected)
    {
        selectSprite.enabled = isSelected;
    }

    /// <summary>
    /// Same forwarding as the other cells; the receiver reads GetDecalIndex from the GameObject it
    /// is sent.
    /// </summary>
    private void OnClickCell()
    {
        bool bEnable = (target != null) && !string.IsNullOrEmpty(functionName);

        this.enabled = bEnable;
        if (bEnable)
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>
/// Panel for one car slot on the upgrade or combine screen, showing grade, level, in-use and
/// exhibit flags, performance figures and up to four part slots.
/// </summary>
public class CarUpgradeInfo : MonoBehaviour
{
    [SerializeField]
    private GameObject carObject;
    [SerializeField]
    private UITexture carTexture;
    [SerializeField]
    private StarBar carGradeBar;
    [SerializeField]
    private UILabel carLevel;
    [SerializeField]
    private UILabel inUseLabel;
    [SerializeField]
    private UILabel exhibitLabel;

    [SerializeField]
    private GameObject emptyCarObject;
    [SerializeField]
    private UILabel emptyUpgradeLabel;
    [SerializeField]
    private UILabel emptyCombineLabel;

    [SerializeField]
    private UILabel statNameLabel;
    [SerializeField]
    private StarBar statGradeBar;
    [SerializeField]
    private UILabel statLevelLabel;
    [SerializeField]
    private UILabel statCarPerformanceLabel;
    [SerializeField]
    private UILabel statPartsPerformanceLabel;
    [SerializeField]
    private GameObject upgradeObject;
    [SerializeField]
    private UILabel statMajorUpgradeLabel;
    [SerializeField]
    private UILabel statUpgradeChanceLabel;

    [SerializeField]
    private GameObject[] partsArray;
    [SerializeField]
    private UISprite[] partsBGArray;
    [SerializeField]
    private UISprite[] partsLockArray;
    [SerializeField]
    private UITexture[] partsTextureArray;

    [SerializeField]
    private UILabel titleLabel;

    /// <summary>
    /// The role the panel plays; SetType switches the title and the visible sections according to
    /// it.
    /// </summary>
    public enum TYPE
    {
        UPGRADE_TARGET,
        UPGRADE_SOURCE,
        COMBINE_TARGET,
        COMBINE_SOURCE,
    }

    private TYPE type;
    private CarInfo carInfo;

    public CarInfo GetCarInfo()
    {
        return carInfo;
    }

    /// <summary>
    /// Target types force the car section visible and hide the upgrade section. Source types leave
    /// the car and empty-car objects alone, so SetCarInfo decides whether the empty placeholder
    /// shows, and they pick which placeholder hint label is visible. Only UPGRADE_SOURCE shows the
    /// upgrade section with the major-upgrade and success-chance figures.
    /// </summary>
    public void SetType(TYPE _type)
    {
        type = _type;

        switch (type)
        {
            case TYPE.UPGRADE_TARGET:
                titleLabel.text = GameData.Instance.GetGameText("upgrade_base_car");
                upgradeObject.SetActive(false);
                carObject.SetActive(true);
                emptyCarObject.SetActive(false);
                break;

            case TYPE.UPGRADE_SOURCE:
                titleLabel.text = GameData.Instance.GetGameText("upgrade_source_car");
                upgradeObject.SetActive(true);
                emptyUpgradeLabel.enabled = true;
                emptyCombineLabel.enabled = false;
                break;

            case TYPE.COMBINE_TARGET:
                titleLabel.text = GameData.Instance.GetGameText("combine_base_car");
                upgradeObject.SetActive(false);
                carObject.SetActive(true);
                emptyCarObject.SetActive(false);
                break;

            case TYPE.COMBINE_SOURCE:
                titleLabel.text = GameData.Instance.GetGameText("combine_source_car");
                upgradeObject.SetActive(false);
                emptyUpgradeLabel.enabled = false;
                emptyCombineLabel.enabled = true;
                break;
        }
    }

    /// <summary>
    /// A null car clears the panel to its empty state: zero stars, blank labels and every part slot
    /// hidden. Otherwise the car and stat sections are filled from the car's type, its attributes
    /// and the user data. In both cases the car image is copied from the given texture widget, or
    /// cleared when that widget is null.
    /// </summary>
    public void SetCarInfo(CarInfo _carInfo, UITexture _carTexture)
    {
        carInfo = _carInfo;

        if (carInfo == null)
        {
            carObject.SetActive(false);
            emptyCarObject.SetActive(true);

            carGradeBar.SetNumStar(0);
            carLevel.text = string.Empty;
            inUseLabel.enabled = false;
            exhibitLabel.enabled = false;

            statNameLabel.text = string.Empty;
            statGradeBar.SetNumStar(0);
            statLevelLabel.text = string.Empty;
            statCarPerformanceLabel.text = string.Empty;
            statPartsPerformanceLabel.text = string.Empty;

            for (int i = 0; i < 4; i++)
                partsArray[i].SetActive(false);
        }
        else
        {
            carObject.SetActive(true);
            emptyCarObject.SetActive(false);

            S_Car sCar = GameData.Instance.GetCarType(carInfo.Cartype);
            CarAttributes carAttr = carInfo.Attributes;
            // The parts contribution comes from GameData's total-attribute calculation for this
            // car id. It is shown as a signed performance delta beside the car's own performance.
            CarAttributes increaseAttr = GameData.Instance.GetCarTotalAttribute(carInfo.Carid, -1, false, false, false);
            int maxUpgradeLevel = (int)GameData.Instance.GetVConst("maxUpgradeLevel");
            // Grey suffix after the level, written in NGUI color markup. With a maximum of 10 and
            // level 3, the level label reads "[8CFFFF]Lv 3[7E7E7E]/10"; at or past the maximum it
            // ends in "/MAX".
            string maxLv = "[7E7E7E]/" + (carInfo.UpgradeLevel < maxUpgradeLevel ? maxUpgradeLevel.ToString() : "MAX");

            carGradeBar.SetNumStar(sCar.Grade);
            carLevel.text = "[8CFFFF]Lv " + carInfo.UpgradeLevel + maxLv;
            // The in-use label shows only when this car is the user's current car.
            inUseLabel.enabled = (GameData.Instance.user.UserInfo.Currentcar == carInfo.Carid);
            exhibitLabel.enabled = carInfo.IsExhibited;

            GameData.Instance.GetCarNameWithPostfix(carInfo, statNameLabel);
            statGradeBar.SetNumStar(sCar.Grade);
            statLevelLabel.text = "[8CFFFF]Lv " + carInfo.UpgradeLevel + maxLv;
            statCarPerformanceLabel.text = CommonFunction.CalculatePerformance(carAttr).ToString();
			// The format "+#;-#;+0" always shows a sign: 12 becomes "+12", -5 becomes "-5" and 0
			// becomes "+0".
			statPartsPerformanceLabel.text = CommonFunction.CalculatePerformance(increaseAttr).ToString("+#;-#;+0");

            // The car type's Slot count sets how many of the four slot objects appear, and the
            // car's SlotNum sets how many of those are unlocked.
            int maxSlotNum = GameData.Instance.GetCarType(carInfo.Cartype).Slot;
            int curSlotNum = carInfo.SlotNum;
            Dictionary<int, ItemInfo> slotItems;
            bool bExists = GameData.Instance.partOfCar.TryGetValue(carInfo.Carid, out slotItems);

            // A car with no entry in partOfCar shows no slots at all, even if its type has slots.
            if (bExists == true)
            {
                // The loop covers four fixed slots, so each parts array must hold at least four
                // elements. With Slot 3 and SlotNum 2, slots 0 and 1 are unlocked, slot 2 is
                // locked and slot 3 is hidden.
                for (int i = 0; i < 4; ++i)
                {
                    if (i < maxSlotNum)
                    {
                        partsArray[i].SetActive(true);

                        if (i < curSlotNum)
                        {
                            partsBGArray[i].enabled = true;
                            partsLockArray[i].enabled = false;

                            ItemInfo itemInfo;
                            // Slot items are keyed from 1, so array index i looks up key i + 1. An
                            // unlocked slot with no item shows only its empty background.
                            bExists = slotItems.TryGetValue(i + 1, out itemInfo);

                            if (bExists == true)
                            {
                                partsTextureArray[i].enabled = true;
                                partsTextureArray[i].mainTexture = GameData.Instance.GetItemTexture(itemInfo);
                            }
                            else
                            {
                                partsTextureArray[i].enabled = false;
                            }
                        }
                        else
                        {
                            partsTextureArray[i].enabled = false;
                            partsBGArray[i].enabled = false;
                            partsLockArray[i].enabled = true;
                        }
                    }
                    else
                    {
                        partsArray[i].SetActive(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < 4; ++i)
                    partsArray[i].SetActive(false);
            }
        }

        if (_carTexture == null)
            carTexture.mainTexture = null;
        else
            carTexture.mainTexture = _carTexture.mainTexture;
    }

    /// <summary>
    /// Only fields present in the answer are written. A missing success chance, a missing major
    /// attribute, or NONE_MAJOR leaves the previous label text in place.
    /// </summary>
    public void SetUpgradeInfo(MsgUpgradeInfoAns upgradeInfo)
    {
        if (upgradeInfo == null)
            return;

        if (upgradeInfo.HasSuccessChance == true)
            statUpgradeChanceLabel.text = upgradeInfo.SuccessChance + "%";

        if (upgradeInfo.HasMajorAttribute == true)
        {
            switch (upgradeInfo.MajorAttribute)
            {
                case MsgUpgradeInfoAns.Types.EnumMajorAttribute.NONE_MAJOR:
                {
                    break;
                }

                case MsgUpgradeInfoAns.Types.EnumMajorAttribute.ATTRIB_ACC:
                {
                    statMajorUpgradeLabel.text = GameData.Instance.GetGameText("attribAcc");
                    break;
                }

                case MsgUpgradeInfoAns.Types.EnumMajorAttribute.ATTRIB_DRIFT:
                {
                    statMajorUpgradeLabel.text = GameData.Instance.GetGameText("attribDrift");
                    break;
                }

                case MsgUpgradeInfoAns.Types.EnumMajorAttribute.ATTRIB_MAXSPD:
                {
                    statMajorUpgradeLabel.text = GameData.Instance.GetGameText("attribMaxSpd");
                    break;
                }

                case MsgUpgradeInfoAns.Types.EnumMajorAttribute.ATTRIB_STABILITY:
                {
                    statMajorUpgradeLabel.text = GameData.Instance.GetGameText("attribStability");
                    break;
                }
            }
        }
    }

    public void SetUpgradeBonusInfo(int parts, int specialFeatures, int gusto)
    {
    }

    /// <summary>
    /// These two setters overwrite the performance labels directly; unlike SetCarInfo, the parts
    /// value is written with no forced sign.
    /// </summary>
    public void SetCarPerformance(int performance)
    {
        statCarPerformanceLabel.text = performance.ToString();
    }

    public void SetPartsPerformance(int performance)
    {
        statPartsPerformanceLabel.text = performance.ToString();
    }
}

/// <summary>
/// Popup shown after an upgrade. It plays the reinforce effect, then shows the result, a mechanic
/// script and an animated experience bar, and closes itself when the script finishes.
/// </summary>
public class CarUpgradeResult : MonoBehaviour
{
    [SerializeField]
    private GameObject resultObject;
    [SerializeField]
    private GameObject successObject;
    [SerializeField]
    private GameObject levelObject;
    [SerializeField]
    private UILabel beforeLvLabel;
    [SerializeField]
    private UILabel afterLvLabel;
    [SerializeField]
    private UILabel beforeValueLabel;
    [SerializeField]
    private UILabel afterValueLabel;
    [SerializeField]
    private UISprite arrowSprite;
    [SerializeField]
    private GameObject skipButton;
    [SerializeField]
    private GameObject progressbarObject;
    [SerializeField]
    private UISprite prevExpSprite;
    [SerializeField]
    private UISprite normalExpSprite;
    [SerializeField]
    private UISprite bonusExpSprite;
    [SerializeField]
    private GameObject effectStartPos;
    [SerializeField]
    private GameObject effectEndPos;
    [SerializeField]
    private GameObject effectObject;
    private bool isWaitingTouch;
    private System.Action<bool> callback;

    private CarInfo targetCar;
    private CarInfo sourceCar;
    private bool isSuccess;
    private bool isSkipped;
    private int beforeLevel;
    private int afterLevel;
    private int beforeValue;
    private int afterValue;
    private int beforeExp;
    private int afterExp;
    /// <summary>
    /// Cumulative experience per level: entry i is the total experience needed to finish level i,
    /// and entry 0 is 0. Its eleven entries cover levels 0 to 10, so BuildAccumExpTable needs a
    /// maxUpgradeLevel of 10 or less.
    /// </summary>
    private int[] accumExpTable = new int[11];
    private Reinforce effect;
    private GameObject upperUICamera;

    /// <summary>
    /// Loads the result prefab, parents it under the upper UI camera at unit scale and local depth
    /// 600, and passes every argument on to ShowResult on the new instance.
    /// </summary>
    public static void ShowUpgradeResult(MsgUpgradeCarAns msg, bool _isSuccess, int beforeLevel, int afterLevel, int beforeValue, int afterValue, int beforeExp, int afterExp, CarInfo _targetCar, CarInfo _sourceCar, System.Action<bool> _bCallback)
    {
        GameObject window = Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/CarUpgradeResult")) as GameObject;
        window.transform.parent = MainsceneUIManager.GetInstance().GetUpperUICamera().transform;
        window.transform.localScale = Vector3.one;
        window.transform.localPosition = new Vector3(0f, 0f, 600f);
        CarUpgradeResult result = window.GetComponent<CarUpgradeResult>();
        result.ShowResult(msg, _isSuccess, beforeLevel, afterLevel, beforeValue, afterValue, beforeExp, afterExp, _targetCar, _sourceCar, _bCallback);
    }

    /// <summary>
    /// Turns on the upper UI camera and stores the results for the coroutines. Both the before and
    /// after labels start at the before level and value; IUpdateLevelInfoWindow later counts the
    /// after labels up to their final numbers.
    /// </summary>
    public void ShowResult(MsgUpgradeCarAns msg, bool _isSuccess, int _beforeLevel, int _afterLevel, int _beforeValue, int _afterValue, int _beforeExp, int _afterExp, CarInfo _targetCar, CarInfo _sourceCar, System.Action<bool> _bCallback)
    {
        upperUICamera = MainsceneUIManager.GetInstance().GetUpperUICamera();
        upperUICamera.SetActive(true);

        callback = _bCallback;
        isSuccess = true;
        beforeLevel = _beforeLevel;
        afterLevel = _afterLevel;
        beforeValue = _beforeValue;
        afterValue = _afterValue;
        beforeExp = _beforeExp;
        afterExp = _afterExp;
        targetCar = _targetCar;
        sourceCar = _sourceCar;

        levelObject.SetActive(isSuccess);
        beforeLvLabel.text = "Lv." + beforeLevel.ToString();
        afterLvLabel.text = "Lv." + beforeLevel.ToString();
        beforeValueLabel.text = beforeValue.ToString();
        afterValueLabel.text = beforeValue.ToString();

        StartCoroutine(IShowResult(msg));
    }

    /// <summary>
    /// Sequence: hide the result, success and bar objects, start the reinforce effect, wait, reveal
    /// the result with tweens, start the mechanic script, then run the experience bar. The window
    /// is closed when the script completes, not by this coroutine.
    /// </summary>
    public IEnumerator IShowResult(MsgUpgradeCarAns msg)
    {
        resultObject.SetActive(false);
        successObject.SetActive(false);
        progressbarObject.SetActive(false);

        effect = EffectManager.Instance.ReinforceEffectStart(sourceCar, targetCar);
        float startTime = RealTime.time;

        // Waits at most five seconds of RealTime, which is unaffected by the time scale, or until
        // OnClickSkip sets isSkipped.
        while (isSkipped == false && RealTime.time - startTime < 5f)
            yield return null;

        resultObject.SetActive(true);
        successObject.SetActive(true);
        resultObject.GetComponent<TweenAlpha>().PlayCustom(true);
        levelObject.GetComponent<TweenAlpha>().PlayCustom(true);
        levelObject.GetComponent<TweenPosition>().PlayCustom(true);
        skipButton.SetActive(false);

        isSkipped = true;

        // During that tutorial step a fixed tutorial script plays instead of a random mechanic
        // line.
        if ((int)GameData.Instance.tutorialStep == 0x2000)
            ScriptManagerPlay(20503, "Car_Upgrade_Tutorial_03");
        else
        {
            int randomValueFail = Random.Range(1, 5);
            int randomValueSuccess = Random.Range(1, 4);
            if (isSuccess == true)
                ScriptManagerPlay(20503, "Mechanic_Upgrade_Success_" + randomValueSuccess);
            else
                ScriptManagerPlay(20503, "Mechanic_Upgrade_Fail_" + randomValueFail);
        }

        yield return StartCoroutine(IRunExpProgressbar(msg));
    }

    /// <summary>
    /// Animates three stacked bars over cumulative experience: the previous amount, the amount
    /// after the normal gain, and the amount after the bonus gain. The level and value labels count
    /// up in parallel over the same duration.
    /// </summary>
    private IEnumerator IRunExpProgressbar(MsgUpgradeCarAns msg)
    {

        yield return new WaitForSeconds(0.5f);

        // 차량 업그레이드 Exp 테이블
        int beforeUpgradeLevel = beforeLevel;
        int afterUpgradeLevel = msg.ResultCarInfo.UpgradeLevel;

        int grade = GameData.Instance.GetCarType(msg.ResultCarInfo.Cartype).Grade;
        int maxUpgradeLevel = (int)GameData.Instance.GetVConst("maxUpgradeLevel");

        BuildAccumExpTable(grade, maxUpgradeLevel);

        // Totals are cumulative from level 1. With the table [0, 100, 300, 600], being 50 into
        // level 2 gives prvExp 150; a normal gain of 100 gives 250, and a bonus of 80 on top gives
        // 330.
        int prvExp = GetExpMin(beforeLevel) + beforeExp;
        int normalExp = prvExp + msg.NormalDeltaExp;
        int bonusExp = normalExp + msg.BonusDeltaExp;

        // Both totals are capped at the start of the maximum level, so the bar cannot run past it.
        // With the table above and a maximum of 3, the cap is 300, so the bonus total of 330
        // becomes 300.
        normalExp = Mathf.Min(GetExpMin(maxUpgradeLevel), normalExp);
        bonusExp = Mathf.Min(GetExpMin(maxUpgradeLevel), bonusExp);

        float curTime = 0f;
        // One second per level crossed, plus one. From 150 (level 2) to 300 (still level 2, since
        // 300 <= 300) takes 1 second; ending in level 3 would take 2.
        float endTime = (GetLevel(bonusExp) - GetLevel(prvExp) + 1) * 1f;

        Vector3 effectPos = new Vector3();

        // effect 시작 끄기
        ParticleSystem[] effectList = effectObject.GetComponentsInChildren<ParticleSystem>(true);

        // The particles start stopped and hidden; RunDelayedEffect shows and plays them after the
        // first frame of the bar animation.
        foreach (ParticleSystem fx in effectList)
        {
            fx.Stop();
        }
        effectObject.SetActive(false);

        progressbarObject.SetActive(true);
        // The label count-up shares endTime with this loop, so both finish together.
        StartCoroutine(IUpdateLevelInfoWindow(endTime, beforeLevel, afterLevel, beforeValue, afterValue));

        // Ratio of the screen's aspect to 16:9, which scales the effect position below: 1 at
        // 1920x1080 and about 1.33 at 2560x1080.
        float newAspect = ((float)Screen.width / (float)Screen.height) / 1.7777778f;

        bool bFirstRun = true;

        while (curTime < endTime)
        {
            // Sin(PI/2) is 1, so this is just the elapsed fraction from 0 to 1; FillProgressbar
            // then eases it with SmoothStep.
            float sinTime = (curTime / endTime) * Mathf.Sin(Mathf.PI * 0.5f);

            FillProgressbar(prevExpSprite, prvExp, bonusExp, prvExp, sinTime);
            float normalP = FillProgressbar(normalExpSprite, prvExp, bonusExp, normalExp, sinTime);
            float bonusP = FillProgressbar(bonusExpSprite, prvExp, bonusExp, bonusExp, sinTime);

            // While the bonus bar is ahead of the normal bar, time advances at 60 percent speed,
            // which stretches the bonus part of the fill.
            if (normalP < bonusP)
                curTime += Time.smoothDeltaTime * 0.6f; // 보너스 경험치가 가능하게 만들기 위해
            else
                curTime += Time.smoothDeltaTime;

            // The effect's x follows the bonus bar's fill within its current level, between the
            // start and end markers, so it jumps back to the start marker each time a new level
            // begins. Its x and y are then multiplied by the aspect ratio.
            effectPos = effectStartPos.transform.position;
            effectPos.x = Mathf.Lerp(effectPos.x, effectEndPos.transform.position.x, bonusP);
            effectObject.transform.position = effectPos;

            effectPos.x *= newAspect;
            effectPos.y *= newAspect;
            effectObject.transform.position = effectPos;

            // Only on the first pass: a 0.1 second pause, then the delayed particle start, which
            // adds its own 0.15 second wait.
            if (bFirstRun ==  true)
            {
                yield return new WaitForSeconds(0.1f);
                StartCoroutine(RunDelayedEffect(effectObject, effectList));
                bFirstRun = false;
            }

            yield return null;
        }

        // The loop stops at some fraction below 1, so a last fill at time 1 puts each bar in its
        // exact end state.
        FillProgressbar(prevExpSprite, prvExp, bonusExp, prvExp, 1f);
        FillProgressbar(normalExpSprite, prvExp, bonusExp, normalExp, 1f);
        FillProgressbar(bonusExpSprite, prvExp, bonusExp, bonusExp, 1f);

        // Emission is turned off rather than the systems stopped, so particles already emitted
        // finish their lifetime.
        foreach (ParticleSystem fx in effectList)
        {
            fx.enableEmission = false;
        }
    }

    private IEnumerator RunDelayedEffect(GameObject effectObject, ParticleSystem[] effectList)
    {
        yield return new WaitForSeconds(0.15f);
        effectObject.SetActive(true);
        foreach (ParticleSystem fx in effectList)
        {
            fx.Play();
        }
    }

    /// <summary>
    /// Eases from startExp to endExp by time and shows how far into the current level the value has
    /// got, capped at targetExp. Once the eased value enters a level above targetExp's level, the
    /// bar is emptied and 0 is returned, so a shorter bar vanishes when the animation crosses into
    /// the next level. With [0, 100, 300, 600], a curExp of 150 and a target of 250 give level 2
    /// and a fill of (150 - 100) / 200 = 0.25.
    /// </summary>
    private float FillProgressbar(UISprite sprite, float startExp, float endExp, float targetExp, float time)
    {
        float curExp = Mathf.SmoothStep(startExp, endExp, time);
        if (GetLevel(Mathf.FloorToInt(targetExp)) < GetLevel(Mathf.FloorToInt(curExp)))
        {
            sprite.fillAmount = 0f;
            return 0;
        }
        else
        {
            curExp = Mathf.Min(targetExp, curExp);

            int level = GetLevel((int)curExp);
            float startPersentageExp = GetExpMin(level);
            float endPersentageExp = GetExpMax(level);
            sprite.fillAmount = (curExp - startPersentageExp) / (endPersentageExp - startPersentageExp);
            return sprite.fillAmount;
        }
    }

    /// <summary>
    /// Adds up each level's CarExp for this grade from GameData into running totals, from level 1
    /// through maxUpgradeLevel.
    /// </summary>
    private void BuildAccumExpTable(int grade, int maxUpgradeLevel)
    {
        accumExpTable[0] = 0;
        for (int i = 1; i <= maxUpgradeLevel; i++)
        {
            S_CarLevel sCarLevel = GameData.Instance.GetSCarLevel(grade, i);
            accumExpTable[i] = accumExpTable[i - 1] + sCarLevel.CarExp;
        }
    }

    /// <summary>
    /// Start and end totals of a level. The level must be 1 or more, since GetExpMin reads the
    /// entry before it.
    /// </summary>
    private int GetExpMin(int level)
    {
        return accumExpTable[level - 1];
    }

    private int GetExpMax(int level)
    {
        return accumExpTable[level];
    }
    /// <summary>
    /// Returns the first level whose cumulative total is at least exp, so a value exactly on a
    /// boundary counts as the lower level: with [0, 100, 300, 600], 100 gives 1 and 101 gives 2.
    /// Values above the last total fall back to level 1.
    /// </summary>
    private int GetLevel(int exp)
    {
        int maxUpgradeLevel = (int)GameData.Instance.GetVConst("maxUpgradeLevel");

        for (int i = 1; i <= maxUpgradeLevel; i++)
        {
            if (exp <= accumExpTable[i])
                return i;
        }

        return 1;
    }

    /// <summary>
    /// Counts the after-level and after-value labels from before to after with the same easing as
    /// the bars, then writes the exact final numbers. The labels' tweens play only when the level
    /// went up.
    /// </summary>
    private IEnumerator IUpdateLevelInfoWindow(float duration, float beforeLevel, float afterLevel, float beforeValue, float afterValue)
    {
        float curTime = 0f;
        while (curTime < duration)
        {
            float position = (curTime / duration) * Mathf.Sin(Mathf.PI * 0.5f);

            afterLvLabel.text = "Lv." + (int)Mathf.SmoothStep(beforeLevel, afterLevel, position);
            afterValueLabel.text = ((int)Mathf.SmoothStep(beforeValue, afterValue, position)).ToString();
            curTime += Time.smoothDeltaTime;
            yield return null;
        }
        afterLvLabel.text = "Lv." + (int)afterLevel;
        afterValueLabel.text = ((int)afterValue).ToString();

        if (beforeLevel < afterLevel)
        {
            afterLvLabel.GetComponent<TweenAlpha>().PlayForward();
            afterValueLabel.GetComponent<TweenAlpha>().PlayForward();
            arrowSprite.GetComponent<TweenPosition>().PlayForward();
        }
    }

    /// <summary>
    /// Runs in this order: reset the garage stage during the tutorial, destroy the effect object,
    /// call the callback with true, and only then hide the camera and destroy the window.
    /// </summary>
    private void Close()
    {
        if ((int)GameData.Instance.tutorialStep == 0x2000)
        {
            // Sub-scene 4 is cast to SSMyGarage; the stage change is skipped when no sub-scene
            // comes back.
            SSMyGarage garage = (SSMyGarage)MainsceneUIManager.GetInstance().GetSubScene(4);
            if (garage != null)
                garage.SetStage(SSMyGarage.STAGE.GARAGE);
        }

        if (effect != null)
        {
            Destroy(effect.gameObject);
            effect = null;
        }

        // The callback always receives true from here.
        if (callback != null)
            callback(true);

        upperUICamera.SetActive(false);
        Destroy(gameObject);
    }

    private void OnPress(bool isPressed)
    {
        if (enabled == false)
            return;

        if (isPressed == true)
            isWaitingTouch = false;
    }

    /// <summary>
    /// Ends the effect phase early: the effect is told to skip, and isSkipped breaks the
    /// five-second wait in IShowResult.
    /// </summary>
    private void OnClickSkip()
    {
        skipButton.SetActive(false);

        if (effect != null)
            effect.EffectSkip();

        isSkipped = true;
    }

    /// <summary>
    /// Puts the script's character and the script manager on the UI_Upper layer, runs the script
    /// with touch swallowed, and starts CheckProcessing to clean up afterwards.
    /// </summary>
    public void ScriptManagerPlay(int girlId, string scriptName)
    {
        ScriptManager.Instance.SetGirlLayer(LayerMask.NameToLayer("UI_Upper"));
        ScriptManager.Instance.gameObject.layer = LayerMask.NameToLayer("UI_Upper");
        ScriptManager.Instance.LoadGirlScript(girlId, scriptName, true);
        ScriptManager.Instance.RunScript(true, null);
        ScriptManager.Instance.SetSwallowTouch(true);
        upperUICamera.gameObject.SetActive(true);

        StartCoroutine(CheckProcessing(true));
    }

    /// <summary>
    /// Polls every frame until the script stops processing, then releases touch, clears the focused
    /// character when asked, resets the manager, returns it to the UI_Normal layer and closes the
    /// popup. This is the path that ends the window.
    /// </summary>
    private IEnumerator CheckProcessing(bool needToSetFocusedGirlNull = false)
    {
        while (ScriptManager.Instance.IsProcessing)
            yield return null;

        ScriptManager.Instance.SetSwallowTouch(false);

        if (needToSetFocusedGirlNull == true)
            ScriptManager.Instance.SetFocusedGirl(null);

        ScriptManager.Instance.Reset();
        ScriptManager.Instance.gameObject.layer = LayerMask.NameToLayer("UI_Normal");

        Close();
    }
}

/// <summary>
/// Collection cell for one catalog car type rather than an owned car, with a cover shown when the
/// user has no record of the type.
/// </summary>
public class CollectionCarCell : MonoBehaviour
{
    private CollectionCarWindow collectionCarWindow;
    [SerializeField]
    private UISprite backgroundSprite;
    [SerializeField]
    private UITexture coverSprite;
    [SerializeField]
    private UITexture carTexture;
    [SerializeField]
    private StarBar carStarBar;
    [SerializeField]
    private UILabel performanceLabel;
    [SerializeField]
    private GameObject hideSprite;
    [SerializeField]
    private UISprite flagSprite;

    private S_Car sCar;
    private bool isImageLoadFiinshed;
    /// <summary>
    /// Starts true, and only SetData sets it to false, for types with no record.
    /// </summary>
    private bool hasCar = true;

    /// <summary>
    /// Builds a new CarInfo holding only the type id and its specified color, which is all that is
    /// needed to render or preview the type.
    /// </summary>
    public CarInfo GetCarInfo()
    {
        return CarInfo.CreateBuilder().SetCartype(sCar.Id).SetColorIndex(sCar.SpecifyColor).Build();
    }

    public bool HsaCar()
    {
        return hasCar;
    }

    public void SetData(CollectionCarWindow _collectionCarWindow, S_Car _sCar)
    {
        collectionCarWindow = _collectionCarWindow;
        sCar = _sCar;

        carStarBar.SetNumStar(sCar.Grade);
        // The performance shown here is the plain sum of the type's four base attributes.
        performanceLabel.text = (sCar.Attributes.AttribMaxSpd + sCar.Attributes.AttribAcc + sCar.Attributes.AttribStability + sCar.Attributes.AttribDrift).ToString();

        if (GameData.Instance.HasCarRecord(sCar.Id) == false)
        {
            hasCar = false;
            hideSprite.SetActive(true);
        }

        flagSprite.spriteName = "flag_" + GetFlagName();
    }

    /// <summary>
    /// A null texture keeps the background visible. A loaded texture hides the background, sets the
    /// image and marks loading as done, so later ILoadCellImage calls do nothing.
    /// </summary>
    private void SetCarTextureCallback(Texture inTexture)
    {
        SetBackgroundVisible(inTexture == null);

        if (inTexture != null)
        {
            carTexture.mainTexture = inTexture;
            isImageLoadFiinshed = true;
        }
    }

    private void SetBackgroundVisible(bool visible)
    {
        if (backgroundSprite != null)
        {
            backgroundSprite.gameObject.SetActive(visible);
        }
    }

    /// <summary>
    /// Renders the car type to a 318x180 texture through CarImageManager, running the coroutine on
    /// the supplied MonoBehaviour. It returns at once if an image has already arrived.
    /// </summary>
    public IEnumerator ILoadCellImage(MonoBehaviour coroutineObject)
    {
        if (isImageLoadFiinshed == true)
            yield break;

        CarInfo carInfo = CarInfo.CreateBuilder().SetCartype(sCar.Id).SetColorIndex(sCar.SpecifyColor).Build();

        yield return coroutineObject.StartCoroutine(CarImageManager.Instance.IRenderCarToTexture(carInfo, SetCarTextureCallback, 318, 180, 20f / 255f, 126f / 255f));
    }

    /// <summary>
    /// Opens the show room for this cell's type; SetData must have run first so that the window and
    /// the type are set.
    /// </summary>
    private void OnClickCell()
    {
        collectionCarWindow.SetShowRoom(sCar);
    }

    /// <summary>
    /// The flag sprite name is "flag_" followed by the text of the type's CarFlag.
    /// </summary>
    private string GetFlagName()
    {
        return sCar.CarFlag.ToString();
    }
}
