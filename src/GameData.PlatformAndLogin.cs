/*
 * Connects the game to its platform SDKs: HSP login and payment, GameAnalytics, MAT, AdX, Facebook
 * and LogNCrash. It also holds tutorial button unlocks, notice reopen rules and store item counts.
 * The login path starts in RunNewLoginProcess, which sends a pre-login request and registers a
 * handler. That handler opens a Google, Facebook or guest popup, and each popup either records the
 * login type through SetLoginPrefs or starts an account switch coroutine. The
 * isInitializeAnalytics flag is set only by a successful InitializeAnalytics, and it gates every
 * GameAnalytics trace here. The "NoticeReopen" PlayerPrefs string is written by SaveNoticeReopen
 * and read back by IsOpenCheckNoticeReopenTime.
 */
using Facebook;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Toast;
using Toast.Analytics;
using Toast.LogNCrash;
using Toast.LogNCrash.Implementation;

/// <summary>
/// 게임내 정보를 관리 한다
/// </summary>
public partial class GameData : MetaData
{
    /// <summary>
    /// 하우투 플레이 대전맵 튜토리얼을 위한 함수
    /// </summary>
    public void FocusBattleMapZoneRace(int zoneID, int raceIndex)
    {
        // Without a MainsceneUIManager instance the call does nothing.
        if (MainsceneUIManager.GetInstance() != null)
        {
            // The as-cast yields null when the battle map sub scene is not an SSBattleMap, and the
            // next check then skips the call.
            SSBattleMap ssBattleMap = MainsceneUIManager.GetInstance().GetSubScene(SUB_SCENES.BATTLE_MAP) as SSBattleMap;
            // The zone is focused only while the battle map object is active, so the call is
            // ignored while another sub scene is on screen.
            if (ssBattleMap != null && ssBattleMap.gameObject.activeSelf)
            {
                ssBattleMap.FocusZoneRace(zoneID, raceIndex);
            }
        }
    }
    // 튜토리얼을 종료 할때 해당되는 기능의 버튼을 새롭게 활성화 한다
    public void ShowButtonUnlockAnimation(EnumCompletion type)
    {
        // Every branch below runs only when the UI manager exists, including the branches that
        // only set flags.
        MainsceneUIManager instance = MainsceneUIManager.GetInstance();

        if (instance != null)
        {
            switch (type)
            {
                // Main scene buttons are unlocked only when the main sub scene is the current one.
                // Otherwise this case changes nothing.
                case EnumCompletion.MODE_RACE_COMPLETION:
                    // 부품구매 튜토리얼 종료
                    if (instance.GetCurrentSubSceneType() == SUB_SCENES.MAIN)
                    {
                        ((SSMain)instance.GetSubScene(SUB_SCENES.MAIN)).SetButtonLockItem(true, true);
                    }
                    break;
                case EnumCompletion.MODE_DATE_COMPLETION:
                    // 데이트 구매 튜토리얼 종료
                    if (instance.GetCurrentSubSceneType() == SUB_SCENES.MAIN)
                    {
                        ((SSMain)instance.GetSubScene(SUB_SCENES.MAIN)).SetButtonLockDate(true, true);
                    }
                    break;
                case EnumCompletion.MODE_NUDE_COMPLETION:
                    // 자랑하기 튜토리얼 종료
                    if (instance.GetCurrentSubSceneType() == SUB_SCENES.MAIN)
                    {
                        ((SSMain)instance.GetSubScene(SUB_SCENES.MAIN)).SetButtonLockParts(true, true);
                        ((SSMain)instance.GetSubScene(SUB_SCENES.MAIN)).SetButtonLockCollection(true, true);
                    }

                    // These two flags are set whether or not the main sub scene is current, unlike
                    // the button unlocks just above them.
                    btnOpenShowRoom = true;
                    btnOpenPartsInMyGarage = true;
                    break;
                // The full tutorial case touches no button directly; it only sets the mail and
                // friend flags.
                case EnumCompletion.COMPLETION_TUTORIAL:
                    btnOpenMail = true;
                    btnOpenFriend = true;
                    break;
                case EnumCompletion.MODE_PARTS_COMPLETION:
                    // 파트업그레이드 튜토리얼 종료
                    btnOpenUpgradeCar = true;
                    break;
                // This case uses a direct cast instead of an as-cast, so it depends on the battle
                // map sub scene being an SSBattleMap.
                case EnumCompletion.PRACTICE_MATCH_ING_COMPLETION:
                    // 승객 태우기 튜토리얼 종료
                    if (instance.GetCurrentSubSceneType() == SUB_SCENES.BATTLE_MAP)
                    {
                        ((SSBattleMap)instance.GetSubScene(SUB_SCENES.BATTLE_MAP)).GetBattleMapGirlWindow().SetButtonLockPassenger(true, true);
                    }
                    break;
                // Any other completion value leaves all buttons and flags unchanged.
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// 스크립트 로그 활성화 유무
    /// </summary>
    /// <returns>return Bool</returns>
    public bool isShowingCommonGUI()
    {
        // Returns true as soon as any one of the five debug flags is set, and false only when all
        // of them are off.
        return scriptDebug || optionDebug || networkDebug || logDebug || serverDebug;
    }

    /// <summary>
    /// 네트워크 로그 추가 
    /// </summary>
    public void AddNetworkLog(string log)
    {
    }

    /// <summary>
    /// 스크립트에서 로그 추가
    /// </summary>
    /// <param name="log">스크립트 로그</param>
    public void AddLog(string log)
    {
    }

    /// <summary>
    /// Builds a UI URI from the flag and launches it. Only the flag "webview" gets the url attached
    /// as the "weburl" parameter; any other flag opens its screen with no url.
    /// </summary>
    public void OpenWebview(string flag, string url)
    {
        HSPUiUri uri = HSPUiFactory.GetUiUri(flag);

        if (flag != null && flag.Equals("webview"))
        {
            uri.SetParameter("weburl", url);
        }

        HSPUiLauncher.GetInstance().Launch(uri);
    }

    void OnApplicationFocus(bool focus)
    {
    }

    /// <summary>
    /// AutoLogin reads this flag. While it is true, the re-login that runs on resume is skipped.
    /// </summary>
    public void SetIsAutoLogin(bool _isAutoLogin)
    {
        isAutoLogin = _isAutoLogin;
    }

    /// <summary>
    /// When auto login is off, this logs in again through HSPCore with the pause-login callback. It
    /// then closes the option popup if one exists.
    /// </summary>
    public void AutoLogin()
    {
        if (isAutoLogin)
        {
            return;
        }

        // A new callback object is made on every call, so each re-login gets its own callback.
        HSPCallback.CallbackApplicationPauseLogin callback = new HSPCallback.CallbackApplicationPauseLogin();

        HSPCore.GetInstance().Login(false, callback, null);

        if (PopupManager.GetInstance() != null)
        {
            // Closing the option popup stops it from staying open over the re-login that was just
            // started.
            OptionPopup option = PopupManager.GetInstance().GetPopup<OptionPopup>();

            if (option != null)
            {
                option.SetPopup(false);
            }
        }
    }

    /// <summary>
    /// Unity sends this on pause (true) and on resume (false). A resume while already logged in
    /// triggers AutoLogin. Unused assets are unloaded and a GC runs on both pause and resume. After
    /// that come the analytics and MAT session calls.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (HSPCore.GetInstance() != null)
        {
            if (HSPCore.IsLoggedIn && (!paused))
            {
                AutoLogin();
            }
        }

        // Runs on every pause and every resume, whether or not a login happened.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        try
        {
            // Pause traces deactivation and resume traces activation. Both are skipped until
            // InitializeAnalytics has succeeded.
            if (paused)
            {
                if (isInitializeAnalytics)
                {
                    GameAnalytics.traceDeactivation();
                }
            }
            else
            {
                if (isInitializeAnalytics)
                {
                    GameAnalytics.traceActivation();
                }
            }
        }
        catch (UnityEngine.UnityException e)
        {
            // Only UnityException is caught and sent to LogNCrash. Other exception types still
            // leave the method.
            LogNCrash.SendError(e.ToString());
        }

        try
        {
            if (!paused)
            {
                // A MAT session is measured only on resume; pausing does nothing with MAT.
                MATSDK.MATBinding.MeasureSession();
            }
            else
            {

            }
        }
        catch (UnityEngine.UnityException e)
        {
            LogNCrash.SendError(e.ToString());
        }
    }

    /// <summary>
    /// EC2 서 확인한 프로모션이 있을 때, true
    /// </summary>
    /// <returns></returns>
    public bool IsAnalyticsPromotion()
    {
        // If the SDK throws a UnityException, the error is logged and the method reports no
        // promotion by returning false.
        try
        {
            return GameAnalytics.isPromotionAvailable();
        }
        catch (UnityEngine.UnityException e)
        {
            LogNCrash.SendError(e.ToString());
        }

        return false;
    }

    /// <summary>
    /// EC2서 확인한 프로모션이 있을 때, 프로모션 페이지 시작
    /// </summary>
    public void LaunchPromotionPage()
    {
        // A UnityException from the SDK is only logged, so a failed launch shows nothing to the
        // player.
        try
        {
            // 프로모션 페이지 표시
            GameAnalytics.launchPromotionPage();
        }
        catch (UnityEngine.UnityException e)
        {
            LogNCrash.SendError(e.ToString());
        }
    }

    /// <summary>
    /// 게임 분석시스템 시작을 위한 초기화
    /// </summary>
    public void InitializeAnalytics(string appId, string companyId)
    {
        // initializeSdk returns 0 on success. Any other result leaves isInitializeAnalytics false,
        // so every Trace method that checks the flag returns early and OnApplicationPause skips
        // activation tracing.
        try
        {
            int result = 0;

            // The version string from GetVersionString is reported to the analytics SDK together
            // with the app and company ids.
            result = GameAnalytics.initializeSdk(appId, companyId, GetVersionString(), true);

            if (result != 0)
            {
                // 초기화에 실패했으므로 씬을 재시작하거나, 네트워크를 재시도 해야한다
            }
            else
            {
                // 캠페인 리스너를 등록한다
                GameAnalyticsCampaignListener campaignListener = new GameAnalyticsCampaignListener();

                // The flag is set on the singleton before the listener and user id calls. If one
                // of those calls then throws a UnityException, the flag is already true.
                Instance.isInitializeAnalytics = true;
                GameAnalytics.setCampaignListener(campaignListener);
                // The analytics user id is the HSP member number as a string.
                GameAnalytics.setUserId(HSPCore.GetInstance().GetMemberNo().ToString(), true);
                // This is the first activation trace; later ones come from OnApplicationPause on
                // resume.
                GameAnalytics.traceActivation();
            }
        }
        catch (UnityEngine.UnityException e)
        {
            LogNCrash.SendError(e.ToString());
        }
    }

    /// <summary>
    /// 미들웨어 SDK 초기화
    /// </summary>
    public void InitializeSdk()
    {
        // LogNCrash 초기화
        Toast.LogNCrash.Implementation.Result result = LogNCrash.Initialize();
        // The LogNCrash result changes nothing: the MAT and Facebook setup below runs whether
        // initialization succeeded or not.
        if (result.isSuccessful)
        {
        }

        // Management 초기화
        MATSDK.MATBinding.Init(MAT_ADVERTISER_ID, MAT_CONVERSION_KEY);
        // MAT is given its package name, Facebook event logging and delegate mode here, before any
        // event is measured through MATBinding.
        MATSDK.MATBinding.SetPackageName(MAT_PACKAGE_NAME);
        MATSDK.MATBinding.SetFacebookEventLogging(true, false); // Facebook을 이용한 event파악
        MATSDK.MATBinding.SetDelegate(true);

        // Facebook Init
        try
        {
            // ActivateApp runs inside the init callback, so it only runs after Facebook
            // initialization has finished.
            FB.Init(() => {
                FB.ActivateApp();
            });
        }
        catch (UnityEngine.UnityException e)
        {
            LogNCrash.SendError(e.ToString());
        }
    }

    /// <summary>
    /// 시작 SDK
    /// </summary>
    public void StartSdk()
    {
        // Only the first call runs the body. It clears isStartSdkFirst, so every later call
        // returns at once.
        if (isStartSdkFirst)
        {
            isStartSdkFirst = false;
        }
        else
        {
            return;
        }
        
        // Conversion
        try
        {
            // Conversion and AdX each have their own try block, so a UnityException in one still
            // lets the other run.
            ConversionTracker.Instance.Excution();
        }
        catch (UnityEngine.UnityException e)
        {
            LogNCrash.SendError(e.ToString());
        }

        // AdX Start
        try
        {
            AdXTrackingAppStart();
        }
        catch (UnityEngine.UnityException e)
        {
            LogNCrash.SendError(e.ToString());
        }
    }

    /// <summary>
    /// 게임 분석 시스템에 친구 수 로그
    /// </summary>
    public void TraceFriendCount(int friendCount)
    {
        // Friend counts are dropped while analytics is not initialized.
        if (!isInitializeAnalytics)
        {
            return;
        }
        GameAnalytics.traceFriendCount(friendCount);
    }

    /// <summary>
    /// 튜튜리얼의 시작 지점
    /// </summary>
    /// <param name="data"></param>
    public void TraceStartSpeed(string data)
    {
        // After the flag check this method does no further work, and the same holds for
        // TraceEndSpeed.
        if (!isInitializeAnalytics)
        {
            return;
        }
    }

    /// <summary>
    /// 튜튜리얼이 끝난 지점
    /// </summary>
    /// <param name="data"></param>
    public void TraceEndSpeed(string data)
    {
        if (!isInitializeAnalytics)
        {
            return;
        }
    }

    /// <summary>
    /// 게임 분석 시스템을 통해 구매 이벤트 로그를 남긴다
    /// </summary>
    /// <param name="itemCode">아이템 코드</param>
    /// <param name="payment">구매 가격</param>
    /// <param name="unitCost">구매 단위</param>
    /// <param name="currency">통화 단위</param>
    /// <param name="level">유저 레벨</param>
    public void TracePurchase(string itemCode, float payment, float unitCost, string currency, int level)
    {
        // 매니지먼트
        MATSDK.MATItem item = new MATSDK.MATItem(itemCode);
        // The MAT item gets its unit price, its quantity, its revenue and the user level as
        // attribute1.
        item.unitPrice = unitCost;
        // quantity = floor(payment / unitCost). For payment 3300 and unitCost 1100 this is 3.
        // PurchaseSuccess passes the same cost for both, which gives 1.
        item.quantity = Mathf.FloorToInt(payment / unitCost);
        item.revenue = payment;
        item.attribute1 = level.ToString();

        MATSDK.MATItem[] itemArray = new MATSDK.MATItem[1] { item };

        // The MAT purchase event is sent even when GameAnalytics is not initialized. Its reference
        // id is the member number, "_" and the local time from DateTime.Now.ToString(), whose
        // format follows the current culture.
        MATSDK.MATBinding.MeasureEvent(new MATSDK.MATEvent("purchase")
        {
            eventItems = itemArray,
            currencyCode = currency,
            advertiserRefId = HSPCore.GetInstance().GetMemberNo().ToString() + "_" + System.DateTime.Now.ToString()
        });

        // Only the GameAnalytics part of the purchase depends on the flag; the MAT event above has
        // already been sent.
        if (!isInitializeAnalytics)
        {
            return;
        }
        GameAnalytics.tracePurchase(itemCode, payment, unitCost, currency, level);
    }

    /// <summary>
    /// 게임 분석 시스템을 통해 아이템소비 이벤트 로그를 남긴다
    /// </summary>
    /// <param name="usageCode">아이템의 이름</param>
    /// <param name="type">리얼캐시인지 게임 캐쉬인지 타입</param>
    /// <param name="consumptionAmount">아이템 감소 량</param>
    /// <param name="level">유저 레벨</param>
    public void TraceItemConsumption(string usageCode, string type, int consumptionAmount, int level)
    {
        // Consumption is reported as a money consumption with the usage code, the type, the amount
        // and the level. It is dropped before analytics is initialized.
        if (!isInitializeAnalytics)
        {
            return;
        }
        GameAnalytics.traceMoneyConsumption(usageCode, type, consumptionAmount, level);
    }
    /// <summary>
    /// 게임 분석 시스템을 통해 아이템 획득 이벤트 로그를 남긴다
    /// </summary>
    /// <param name="usageCode">아이템의 이름</param>
    /// <param name="type">리얼캐시인지 게임 캐쉬인지 타입</param>
    /// <param name="consumptionAmount">아이템 증가 량</param>
    /// <param name="level">유저 레벨</param>    
    public void TraceItemAcquisition(string usageCode, string type, int consumptionAmount, int level)
    {
        // Acquisition goes to traceMoneyAcquisition with the same arguments. It is dropped before
        // analytics is initialized.
        if (!isInitializeAnalytics)
        {
            return;
        }
        GameAnalytics.traceMoneyAcquisition(usageCode, type, consumptionAmount, level);
    }
    /// <summary>
    /// 게임 분석 시스템을 통해 레벨업 로그를 남긴다
    /// </summary>
    /// <param name="level">유저 레벨</param>
    public void TraceLevelUp(int level)
    {
        // Management
        if (level == 10)
        {
            // The MAT "level10" event fires only when the new level is exactly 10. It fires
            // whether or not analytics is initialized.
            MATSDK.MATEvent reachLevel = new MATSDK.MATEvent("level10");
            MATSDK.MATBinding.MeasureEvent(reachLevel);
        }

        if (!isInitializeAnalytics)
        {
            return;
        }
        GameAnalytics.traceLevelUp(level);
    }

    // Management 의 제공 이벤트 로그
    public void TraceMATEvent(string eventName, object value = null)
    {
        // Without value the event name is used as given.
        if (value != null)
        {
            // The name may gain a tutorial suffix here before it is sent to MAT.
            eventName = SetSeperator(eventName, value);
        }

        MATSDK.MATEvent matEvent = new MATSDK.MATEvent(eventName);

        MATSDK.MATBinding.MeasureEvent(matEvent);
    }

    /// <summary>
    /// For "TEXTTUTORIAL_A" and a boxed 3, this returns "TEXTTUTORIAL_A_&lt;EnumCompletion name for
    /// 3&gt;_3". If no enum member has that value, the name part is the number itself, giving
    /// "_3_3". Names without the marker come back unchanged.
    /// </summary>
    public string SetSeperator(string eventName, object value)
    {
        StringBuilder nameBuilder = new StringBuilder(eventName);

        // Only names containing "TEXTTUTORIAL" get a suffix, "_<completion enum name>_<number>".
        // value must be a boxed int, because unboxing any other type throws.
        if (eventName.Contains("TEXTTUTORIAL"))
        {
            nameBuilder.AppendFormat("_{0}_{1}", ((EnumCompletion)(int)value).ToString(), (int)value);
        }

        return nameBuilder.ToString();
    }

    /// <summary>
    /// Runs the pre-login coroutine on this MonoBehaviour.
    /// </summary>
    public void RunNewLoginProcess()
    {
        StartCoroutine(IRunNewLoginProcess());
    }

    /// <summary>
    /// Registers the pre-login answer handler, sends the pre-login request with the member number,
    /// and shows a network loading dialog with a 10-second timeout. It then yields a single frame
    /// and ends.
    /// </summary>
    public IEnumerator IRunNewLoginProcess()
    {
        // 프리 로그인 수신 핸들러 등록
        GameEvent.PrevLoginInfo pfunc = delegate(MsgPrevLoginInfoAns msg)
        {
            // Character name and level are used only in the branch for accounts with progress,
            // where they are shown in the mapping popup.
            string name = msg.UserInfo.Charname;
            string level = msg.UserInfo.Charlevel.ToString();
            string loginType = (type).ToString();

            // A Completion above 1 on a non-guest login counts as an existing account with
            // progress, and the player is asked to keep it. Google gets the Google popup and every
            // other non-guest type gets the Facebook one. A guest always falls through to the
            // guest popup.
            if (msg.UserInfo.Completion > 1 && HSPCore.GetInstance().GetLoginType() != HSPCore.HSPLoginType.GUEST)
            {
                if (HSPCore.GetInstance().GetLoginType() == HSPCore.HSPLoginType.GOOGLE)
                {
                    StartGoogleLogin(true, HSPCore.GetInstance().GetMemberNo(), name, level);
                }
                else
                {
                    StartFacebookLogin(true, HSPCore.GetInstance().GetMemberNo(), name, level);
                }
            }
            else if (HSPCore.GetInstance().GetLoginType() == HSPCore.HSPLoginType.GOOGLE)
            {
                StartGoogleLogin(false);
            }
            else if (HSPCore.GetInstance().GetLoginType() == HSPCore.HSPLoginType.FACEBOOK)
            {
                StartFacebookLogin(false);
            }
            else if (HSPCore.GetInstance().GetLoginType() == HSPCore.HSPLoginType.GUEST)
            {
                StartGuestLogin();
            }
        };

        // The event is cleared before adding the handler, so only this handler answers and
        // repeated runs do not stack handlers.
        if (GameEvent.prevLoginInfo != null)
        {
            GameEvent.prevLoginInfo = null;
        }

        GameEvent.prevLoginInfo += pfunc;

        // The pre-login request carries only the member number; the full HspLogin is built later
        // by the login start methods.
        Session.Instance._pre.Send(
            MsgPrevLoginInfoReq.CreateBuilder()
                .SetHspLogin(HspLogin.CreateBuilder()
                    .SetMemberNo(HSPCore.GetInstance().GetMemberNo().ToString())
                    .Build())
                .Build());

        // 3. 로딩아이콘 열기 : 타임아웃 10sec
        LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () =>
        {
            // When the 10 seconds pass, NetworkTimeout(false) is called on the singleton.
            GameData.Instance.NetworkTimeout(false);
        });

        // One yield keeps this method a coroutine; the rest of the flow goes on in the answer
        // handler.
        yield return null;
    }

    /// <summary>
    /// With isAvailable, a mapping popup shows the level and name. Confirming stores "GOOGLE", and
    /// declining switches from Google to Facebook. Without it, a three-button popup maps indexes in
    /// label order: 0 switches to Facebook, 1 keeps Google, 2 switches to guest.
    /// </summary>
    public void StartGoogleLogin(bool isAvailable, long sno = 0, string _name = "", string _level = "")
    {
        if (isAvailable)
        {
            // The answer is a bool: true keeps this Google account, and false starts the switch
            // coroutine.
            PopupManager.GetInstance().AddMappingPopup("Connection_popup_label_wannastart_google", "Connection_popup_button_confirm_facebook", "Connection_popup_button_start_thisacc", _level, _name, delegate(bool b)
            {
                if (b)
                {
                    SetLoginPrefs("GOOGLE");
                }
                else
                {
                    // 팝업 연출
                    StartCoroutine(HSPNAppController.GetInstance().ProcessLogoutin("GOOGLE", "FACEBOOK"));
                }
            });
        }
        else
        {
            // The button indexes 0, 1 and 2 follow the order of the three button labels after the
            // title.
            PopupManager.GetInstance().AddThreeButtonCommonPopup("Connection_popup_label_donhaveacc_google", "Connection_popup_button_confirm_facebook", "Connection_popup_button_start_google", "Connection_popup_button_start_guest", delegate(int val)
            {
                if (val == 0)
                {
                    StartCoroutine(HSPNAppController.GetInstance().ProcessLogoutin("GOOGLE", "FACEBOOK"));
                }
                else if (val == 1)
                {
                    SetLoginPrefs("GOOGLE");
                }
                else if (val == 2)
                {
                    StartCoroutine(HSPNAppController.GetInstance().ProcessLogoutin("GOOGLE", "GUEST"));
                }
            });
        }
    }

    /// <summary>
    /// This mirrors StartGoogleLogin with the roles swapped. Declining or index 0 switches from
    /// Facebook to Google, index 1 or confirming keeps Facebook, and index 2 switches to guest.
    /// </summary>
    public void StartFacebookLogin(bool isAvailable, long sno = 0, string _name = "", string _level = "")
    {
        if (isAvailable)
        {
            PopupManager.GetInstance().AddMappingPopup("Connection_popup_label_wannastart_facebook", "Connection_popup_button_confirm_google", "Connection_popup_button_start_thisacc", _level, _name, delegate (bool b)
            {
                if (b)
                {
                    SetLoginPrefs("FACEBOOK");
                }
                else
                {
                    // 팝업 연출
                    StartCoroutine(HSPNAppController.GetInstance().ProcessLogoutin("FACEBOOK", "GOOGLE"));
                }
            });
        }
        else
        {
            PopupManager.GetInstance().AddThreeButtonCommonPopup("Connection_popup_label_donhaveacc_facebook", "Connection_popup_button_confirm_google", "Connection_popup_button_start_facebook", "Connection_popup_button_start_guest", delegate(int val)
            {
                if (val == 0)
                {
                    StartCoroutine(HSPNAppController.GetInstance().ProcessLogoutin("FACEBOOK", "GOOGLE"));
                }
                else if (val == 1)
                {
                    SetLoginPrefs("FACEBOOK");
                }
                else if (val == 2)
                {
                    StartCoroutine(HSPNAppController.GetInstance().ProcessLogoutin("FACEBOOK", "GUEST"));
                }
            });
        }
    }

    /// <summary>
    /// For guests, 0 switches to Facebook and 1 to Google, following the label order. Index 2 keeps
    /// the guest account by storing "GUEST".
    /// </summary>
    public void StartGuestLogin()
    {
        PopupManager.GetInstance().AddThreeButtonCommonPopup("Connection_popup_label_wannastart_guest", "Connection_popup_button_confirm_facebook", "Connection_popup_button_confirm_google", "Connection_popup_button_start_guest", delegate(int val)
        {
            if (val == 0)
            {
                StartCoroutine(HSPNAppController.GetInstance().ProcessLogoutin("GUEST", "FACEBOOK"));
            }
            else if (val == 1)
            {
                StartCoroutine(HSPNAppController.GetInstance().ProcessLogoutin("GUEST", "GOOGLE"));
            }
            else if (val == 2)
            {
                SetLoginPrefs("GUEST");
            }
        });
    }
    
    /// <summary>
    /// 로그인 타입을 PlayerPrefs에 세팅한다
    /// </summary>
    /// <param name="loginType">로그인 타입</param>
    public void SetLoginPrefs(string loginType)
    {
        // Stores the chosen login type, writes the "HAVEULOGGEDIN" marker and moves the session
        // state to AccountMapped. The stored strings match the values that HSPLogin checks.
        PlayerPrefs.SetString("LoginType", loginType);
        PlayerPrefs.SetString("HAVEULOGGEDIN", "YEAP");
        Session.Instance.curState = Session.SN_State.AccountMapped;
    }

    /// <summary>
    /// HSP SDK를 이용해 로그인 한다
    /// </summary>
    public void HSPLogin(string loginType)
    {
        // Only the exact strings "FACEBOOK" and "GOOGLE" pick those providers. Any other value,
        // null included, logs in as guest.
        if (loginType == "FACEBOOK")
        {
            HSPCallback.CallbackLogin callback = new HSPCallback.CallbackLogin();

            HSPCore.GetInstance().Login(HSPCore.HSPOAuthProviderType.FACEBOOK_USER, callback);
        }
        else if (loginType == "GOOGLE")
        {
            HSPCallback.CallbackLogin callback = new HSPCallback.CallbackLogin();

            HSPCore.GetInstance().Login(HSPCore.HSPOAuthProviderType.GOOGLE_USER, callback);
        }
        else
        {
            HSPCallback.CallbackLogin callback = new HSPCallback.CallbackLogin();

            HSPCore.GetInstance().Login(HSPCore.HSPOAuthProviderType.GUEST, callback);
        }
    }

    /// <summary>
    /// Builds the HspLogin for the session from HSP data and the social id and sets authUser.
    /// Unlike LoginStart and ReloginStart, it opens no network connection.
    /// </summary>
    public void NewAppLoginStart(string socialId)
    {
        string countryCode = HSPUtil.GetCountryCode();

        // A missing country or language code is replaced with an empty string before it reaches
        // the builder.
        if (countryCode == null)
        {
            countryCode = string.Empty;
        }

        string languageCode = HSPUtil.GetSystemLanguageCode();

        if (languageCode == null)
        {
            languageCode = string.Empty;
        }
        
        // The member number, ticket and login type come from HSPCore at this moment, so they
        // reflect the most recent HSP login.
        Session.Instance.hspLogin = HspLogin.CreateBuilder()
            .SetCountryCode(countryCode)
            .SetMemberNo(HSPCore.GetInstance().GetMemberNo().ToString())
            .SetTicket(HSPCore.GetInstance().GetTicket())
            .SetLoginType((int)HSPCore.GetInstance().GetLoginType())
            .SetSocialInfo(SocialMemberInfo.CreateBuilder()
                .SetId(socialId)
                .Build())
            .SetCountryCode(countryCode)
            .SetLanguageCode(languageCode)
            .Build();

        Session.Instance.authUser = HSPCore.GetInstance().GetMemberNo().ToString();
    }

    /// <summary>
    /// Sends the AdX signup event, clears isLogin and rebuilds the HspLogin. It then drops the
    /// current session and connection, sets bLoginChecker and starts the network again.
    /// </summary>
    public void LoginStart(string socialId)
    {
        AdXTrackingLogin();

        isLogin = false;

        string countryCode = HSPUtil.GetCountryCode();

        if(countryCode == null)
        {
            countryCode = string.Empty;
        }

        string languageCode = HSPUtil.GetSystemLanguageCode();

        if (languageCode == null)
        {
            languageCode = string.Empty;
        }

        Session.Instance.hspLogin = HspLogin.CreateBuilder()
            .SetCountryCode(countryCode)
            .SetMemberNo(HSPCore.GetInstance().GetMemberNo().ToString())
            .SetTicket(HSPCore.GetInstance().GetTicket())
            .SetLoginType((int)HSPCore.GetInstance().GetLoginType())
            .SetSocialInfo(SocialMemberInfo.CreateBuilder()
                .SetId(socialId)
                .Build())
            .SetCountryCode(countryCode)
            .SetLanguageCode(languageCode)
            .Build();

        Session.Instance.authUser = HSPCore.GetInstance().GetMemberNo().ToString();

        // The session info is cleared and the connection dropped before StartNetwork, so the new
        // connection is started with the HspLogin just built.
        Session.Instance.sessionInfo = null;
        Session.Instance.Disconnect();

        bLoginChecker = true;

        Session.Instance.StartNetwork();
    }

    /// <summary>
    /// Like LoginStart, but it keeps the current connection and session info and does not set
    /// bLoginChecker. It sends a relogin request with the new HspLogin and waits for up to 10
    /// seconds.
    /// </summary>
    public void ReloginStart(string socialId)
    {
        AdXTrackingLogin();

        isLogin = false;

        string countryCode = HSPUtil.GetCountryCode();

        if (countryCode == null)
        {
            countryCode = string.Empty;
        }

        string languageCode = HSPUtil.GetSystemLanguageCode();

        if (languageCode == null)
        {
            languageCode = string.Empty;
        }

        Session.Instance.hspLogin = HspLogin.CreateBuilder()
            .SetCountryCode(countryCode)
            .SetMemberNo(HSPCore.GetInstance().GetMemberNo().ToString())
            .SetTicket(HSPCore.GetInstance().GetTicket())
            .SetLoginType((int)HSPCore.GetInstance().GetLoginType())
            .SetSocialInfo(SocialMemberInfo.CreateBuilder()
                .SetId(socialId)
                .Build())
            .SetCountryCode(countryCode)
            .SetLanguageCode(languageCode)
            .Build();

        // The request reads Session.Instance.hspLogin, so the assignment above has to come first.
        Session.Instance._.Send(MsgReloginReq.CreateBuilder()
            .SetHspLogin(Session.Instance.hspLogin)
            .Build());

        LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () =>
        {
            // When the wait times out, NetworkTimeout(false) is called, the same as for the
            // pre-login request.
            NetworkTimeout(false);
        });

        Session.Instance.authUser = HSPCore.GetInstance().GetMemberNo().ToString();

        Session.Instance.StartNetwork();
    }

    /// <summary>
    /// HSP SDK를 이용해 구매 프로세스를 시작한다
    /// </summary>
    /// <param name="productId">상품 ID</param>
    public void Purchase(string productId, int count, float cost)
    {
        // A null or empty product id returns before any listener is added or purchase started.
        if (productId == null || productId.Equals(string.Empty))
        {
            return;
        }

        // The pause listener is registered with HSPCore before the payment starts.
        HSPCore.GetInstance().AddAfterLoginListener(afterLoginListenePause);
        // The callback holds the product id, count and cost for the purchase result.
        HSPPayment.Purchase(productId, new HSPCallback.PurchaseCallback(productId, count, cost));
    }

    /// <summary>
    /// 구매아이템 전달 프로세스를 수행한다
    /// </summary>
    public void PurchaseSuccess(string _productId, int _count, float _cost)
    {
        // Closes the popup, asks HSP to deliver the bought items, and reports the sale to AdX and
        // the trace methods in KRW.
        PopupManager.GetInstance().CloseNPUPopup();
        HSPItemDelivery.RequestItemDelivery(new HSPCallback.ItemDeliveryCallback());

        const string CURRENCY = "KRW";

        // The cost is turned into text with float.ToString, so its format follows the current
        // culture.
        AdXTrackingPurchase(_cost.ToString(), CURRENCY);
        // The cost is given as both payment and unit cost, so the MAT quantity is 1. The level
        // comes from the current user's character.
        TracePurchase(_productId, _cost, _cost, CURRENCY, user.UserInfo.Charlevel);
    }

    /// <summary>
    /// 구매 실패: the platform took no payment, so nothing is delivered; the store says so.
    /// </summary>
    public void PurchaseFailed()
    {
        // The loading dialog is closed first so that the failure popup is not left behind it.
        LoadingDialog.Instance.EndLoad();
        PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.NONE, GetGameText("purchase_failed"), GetGameText("popup_common_ok"));
    }

    /// <summary>
    /// 구매 아이템 전달 성공
    /// </summary>
    public void ItemDeliverySuccess(long transactionId, List<HSPItemDelivery.HSPItemInfo> itemInfoList)
    {
        // 구매 아이템이 있을 때만 네트워크 처리
        if (itemInfoList.Count > 0)
        {
            // An empty delivery list sends nothing and shows no loading. Otherwise all items go in
            // one buy request, keyed by the transaction id as a string.
            MsgBuyProductReq.Builder req = MsgBuyProductReq.CreateBuilder();
            req.SetTransactionId(transactionId.ToString());

            foreach (HSPItemDelivery.HSPItemInfo item in itemInfoList)
            {
                // The numeric item sequence, quantity and sender member number are sent as
                // strings.
                req.AddHspItemInfo(HspItemInfo.CreateBuilder()
                    .SetItemId(item.GetItemId())
                    .SetItemSequence(item.GetItemSequence().ToString())
                    .SetQuantity(item.GetQuantity().ToString())
                    .SetStoreId(item.GetStoreId())
                    .SetSentMemberNo(item.GetSentMemberNo().ToString())
                    .Build());
            }

            Session.Instance._.Send(
                req.Build()
            );

            // The same 10-second network wait as the login requests, ending in
            // NetworkTimeout(false).
            LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () =>
            {
                NetworkTimeout(false);
            });
        }
    }

    /// <summary>
    /// 구매 아이템 전달 실패 (재요청 : 계속), 종료
    /// </summary>
    public void ItemDeliveryFailed()
    {
        // isDeliveryFailed stays true while the popup is open. Retry clears it and requests
        // delivery again, and exit quits the application.
        isDeliveryFailed = true;
        PopupManager.GetInstance().AddTwoButtonCommonSPopup(TwoButtonCommonPopup.TITLE_TYPE.NONE, Instance.GetGameText(string.Empty), Instance.GetGameText("item_delivery_failed"), Instance.GetGameText("item_delivery_failed_reagree"), Instance.GetGameText("item_delivery_failed_exit"), delegate(bool useRemapping)
        {
            if (useRemapping)
            {
                isDeliveryFailed = false;
                HSPItemDelivery.RequestItemDelivery(new HSPCallback.ItemDeliveryCallback());
            }
            else
            {
                Application.Quit();
            }
        });
    }

    /// <summary>
    /// 구매 아이템 전달 완료
    /// </summary>
    public void ItemDeliveryFinish(long transactionId, List<long> itemSeqList)
    {
        // Passes the transaction id and the delivered item sequences to HSP to finish the
        // delivery.
        HSPItemDelivery.FinishItemDelivery(transactionId, itemSeqList);
    }

    /// <summary>
    /// 클라이언트 공지 팝업 오픈 재확인
    /// </summary>
    /// <param name="noticeContent">공지</param>
    /// <returns>공지 타입별 설정 체크</returns>
    public bool IsOpenCheckNoticeReopen(NoticeContent noticeContent)
    {
        // The reopen time check comes first, and a notice blocked by it is never shown. After that
        // the action type decides: Notice, MyGarage and DateStart always pass. Synthesis and
        // AttributeExtraction need the full tutorial, and unknown actions fail.
        if (IsOpenCheckNoticeReopenTime(noticeContent))
        {
            switch ((EnumNoticeAction)noticeContent.ActionType)
            {
                case EnumNoticeAction.Notice:
                    return true;

                case EnumNoticeAction.Shop:
                    if (Instance.IsTutorialType(EnumCompletion.COMPLETION_SIMPLE_TUTORIAL))
                    {
                        return true;
                    }
                    else
                    {
                        // Before the simple tutorial is complete, a shop notice opens unless it
                        // points at the Coin tab.
                        if (noticeContent.StoreTab != (int)StoreType.Coin)
                        {
                            return true;
                        }
                    }
                    break;

                case EnumNoticeAction.MyGarage:
                    return true;

                case EnumNoticeAction.Synthesis:
                    if (Instance.IsTutorialType(EnumCompletion.COMPLETION_TUTORIAL))
                    {
                        return true; 
                    }
                    break;

                case EnumNoticeAction.AttributeExtraction:
                    if (Instance.IsTutorialType(EnumCompletion.COMPLETION_TUTORIAL))
                    {
                        return true;
                    }
                    break;

                case EnumNoticeAction.DateStart:
                    return true;

                default:
                    break;
            }
        }

        return false;
    }

    /// <summary>
    /// 공지 팝업 오픈 재확인 시간정보 체크
    /// </summary>
    /// <param name="noticeContent">공지</param>
    /// <returns>마지막 오픈 시간과 비교한 결과</returns>
    public bool IsOpenCheckNoticeReopenTime(NoticeContent noticeContent)
    {
        // The stored value is a list of entries joined by "&", and each entry is parsed by
        // NoticeReopenData. Without the key nothing was ever saved, so the notice may open.
        string[] reopenkeyData = null;
        if( PlayerPrefs.HasKey("NoticeReopen") )
        {
            reopenkeyData = PlayerPrefs.GetString("NoticeReopen").Split("&".ToCharArray());
        }
        else
        {
            return true;
        }
        
        if (reopenkeyData == null)
        {
            return true;
        }
    
        for(int i=0;i<reopenkeyData.Length;i++)
        {
            NoticeReopenData reopenData = new NoticeReopenData(reopenkeyData[i]);
            // Only the first entry with the same id is checked. A different stored version always
            // lets the new version open.
            if (reopenData.id.Equals(noticeContent.Id.ToString()))
            {
                if (!reopenData.version.Equals(noticeContent.Version.ToString()))
                {
                    return true;
                }

                if (reopenData.type.Equals("Day"))
                {
                    // For a Day entry the gap is current server time minus the saved time. With a
                    // saved time of 1000 and a current time of 87400, the gap 86400 reaches
                    // 24*60*60 and the notice opens again.
                    double beforeTime = double.Parse(reopenData.time);
                    double currentTime = Session.Instance.GetServerTime();
                    double compareRet = currentTime - beforeTime;

                    if (compareRet >= 24 * 60 * 60.0)
                    {
                        return true;
                    }

                    return false;
                }
                else if (reopenData.type.Equals("Week"))
                {
                    double beforeTime = double.Parse(reopenData.time);
                    double currentTime = Session.Instance.GetServerTime();
                    double compareRet = currentTime - beforeTime;

                    // A Week entry needs 7*24*60*60 = 604800 since the saved time, in the same
                    // units as GetServerTime.
                    if (compareRet >= 7 * 24 * 60 * 60.0)
                    {
                        return true;
                    }

                    return false;
                }
                else if (reopenData.type.Equals("Forever"))
                {
                    // A Forever entry for the same id and version blocks the notice for good.
                    return false;
                }

                // A matching entry of any other type ends the search, and the method then returns
                // true.
                break;
            }
        }

        return true;
    }

    /// <summary>
    /// 클라이언트 공지를 오픈후 오픈 재확인기능을 기록한다.
    /// </summary>
    /// <param name="noticeContent">공지</param>
    public void SaveNoticeReopen(NoticeContent noticeContent)
    {
        // Rebuilds the whole stored list: it parses every entry and updates those whose id
        // matches, adds a new entry when none matches, and writes the list back joined by "&".
        bool search = false;
        string[] reopenkeyData = null;
        // 마지막 이력
        if (PlayerPrefs.HasKey("NoticeReopen"))
        {
            reopenkeyData = PlayerPrefs.GetString("NoticeReopen").Split("&".ToCharArray());
        }
        List<NoticeReopenData> reopenList = new List<NoticeReopenData>();
        
        if (reopenkeyData != null)
        {        
            for (int i = 0; i < reopenkeyData.Length; i++)
            {
                NoticeReopenData reopenlastTimeData = new NoticeReopenData(reopenkeyData[i]);
                // The loop does not stop at a match, so every entry with this id is updated.
                // Entries keep their original order.
                if (reopenlastTimeData.id.Equals(noticeContent.Id.ToString()))
                {
                    search = true;
                    
                    reopenlastTimeData.version = noticeContent.Version.ToString();

                    // Day and Week store the current server time. Forever keeps the old time. Any
                    // other reopen type updates only the version.
                    switch ((EnumNoticeReopen)noticeContent.ReopenType)
                    {
                        case EnumNoticeReopen.Day:
                            reopenlastTimeData.type = "Day";
                            reopenlastTimeData.time = Session.Instance.GetServerTime().ToString();
                            break;
                        case EnumNoticeReopen.Week:
                            reopenlastTimeData.type = "Week";
                            reopenlastTimeData.time = Session.Instance.GetServerTime().ToString();
                            break;
                        case EnumNoticeReopen.Forever:
                            reopenlastTimeData.type = "Forever";
                            break;
                    }
                }

                reopenList.Add(reopenlastTimeData);
            }
        }

        if (!search)
        {
            // A new entry is built from the notice and the current server time and placed at the
            // end.
            NoticeReopenData reopenlastTimeData = new NoticeReopenData(noticeContent, Session.Instance.GetServerTime());
            reopenList.Add(reopenlastTimeData);
        }

        string reopenString = string.Empty;
        foreach (NoticeReopenData reopenlastTimeData in reopenList)
        {
            // An "&" goes before every entry except the first, which matches the Split in the
            // readers.
            if( !reopenString.Equals(string.Empty) )
            {
                reopenString += "&";
            }
            reopenString += reopenlastTimeData.CreateString();
        }
        PlayerPrefs.SetString("NoticeReopen", reopenString);
    }

    // adX 초기화
    public void AdXTrackingInit()
    {
        try
        {
            // Reports the app open to AdX. A UnityException is logged to LogNCrash instead of
            // escaping.
            AdXTracking.reportAppOpen("APP_SIGNATURE_KEY", "ADX_CLIENT_ID", "APP_STORE_ID");
        }
        catch (UnityEngine.UnityException e)
        {
            LogNCrash.SendError(e.ToString());
        }
    }

    // adX 시작 지표
    public void AdXTrackingAppStart()
    {
        try
        {
            // The "Launch" event is sent from StartSdk, so it goes out at most once per instance.
            AdXTracking.SendAdXEvent("APP_SIGNATURE_KEY", "ADX_CLIENT_ID", "Launch", string.Empty, string.Empty);
        }
        catch (UnityEngine.UnityException e)
        {
            LogNCrash.SendError(e.ToString());
        }
    }

    // adX 로그인 지표
    public void AdXTrackingLogin()
    {
        try
        {
            // The "Signup" event is sent from both LoginStart and ReloginStart.
            AdXTracking.SendAdXEvent("APP_SIGNATURE_KEY", "ADX_CLIENT_ID", "Signup", string.Empty, string.Empty);
        }
        catch (UnityEngine.UnityException e)
        {
            LogNCrash.SendError(e.ToString());
        }
    }

    // adX 판매 지표
    public void AdXTrackingPurchase(string cost, string currency)
    {
        try
        {
            // The "Sale" event carries the cost text and currency passed in from PurchaseSuccess.
            AdXTracking.SendAdXEvent("APP_SIGNATURE_KEY", "ADX_CLIENT_ID", "Sale", cost, currency);
        }
        catch (UnityEngine.UnityException e)
        {
            LogNCrash.SendError(e.ToString());
        }
    }

    /// <summary>
    /// 네트워크 재연결 확인  팝업 생성
    /// </summary>   
    public Popup NetworkDisconnectError(System.Action callbackA, System.Action callbackB, bool IsSystemPopup = false)
    {
        // Chooses a system-style basis popup or a two-button popup. Both send true to callbackA
        // (reconnect) and false to callbackB (quit), skip null callbacks, and return the created
        // popup.
        if (IsSystemPopup)
        {
            return PopupManager.GetInstance().AddBasisPopup(string.Empty, CommonPopup.ICONTYPE.NONE, Instance.GetGameText("notice_popup_network_error"), Instance.GetGameText("notice_popup_network_reconnect"), Instance.GetGameText("notice_popup_network_quit"), delegate(bool reconnect)
            {
                if (reconnect)
                {
                    // 확인
                    if (callbackA != null)
                    {
                        callbackA();
                    }
                }
                else
                {
                    // 취소
                    if (callbackB != null)
                    {
                        callbackB();
                    }
                }
            });
        }
        else
        {
            // Same reconnect and quit routing as the system popup, but shown as a two-button popup
            // with an icon title.
            return PopupManager.GetInstance().AddTwoButtonCommonSPopup(TwoButtonCommonPopup.TITLE_TYPE.ICON, Instance.GetGameText(string.Empty), Instance.GetGameText("notice_popup_network_error"), Instance.GetGameText("notice_popup_network_reconnect"), Instance.GetGameText("notice_popup_network_quit"), delegate(bool reconnect)
            {
                if (reconnect)
                {
                    // 확인
                    if (callbackA != null)
                    {
                        callbackA();
                    }
                }
                else
                {
                    // 취소
                    if (callbackB != null)
                    {
                        callbackB();
                    }
                }
            });
        }
    }

    // 네트워크 체크
    public NETWORK_STATE CheckNetworkConnection()
    {
        // Carrier data maps to MOBILE and local network to WIFI. NotReachable, and any value not
        // listed, map to NONE.
        switch (iPhoneSettings.internetReachability)
        {
            case iPhoneNetworkReachability.ReachableViaCarrierDataNetwork:
                return NETWORK_STATE.MOBILE;
            case iPhoneNetworkReachability.ReachableViaLocalAreaNetwork:
                return NETWORK_STATE.WIFI;
            case iPhoneNetworkReachability.NotReachable:
                return NETWORK_STATE.NONE;
        }

        return NETWORK_STATE.NONE;
    }

    /// <summary>
    /// 해당되는 상점의 아이템 개수
    /// </summary>
    public int GetStoreMapCount(StoreType storeType)
    {
        // With no list for the type, or a type not handled here, the list stays empty and the
        // count is 0.
        int storeMapCount = 0;
        List<S_StoreItem> itemList = new List<S_StoreItem>();

        if (storeType == StoreType.Part && Instance.storeMap.ContainsKey((int)StoreType.Part))
        {
            itemList = Instance.storeMap[(int)StoreType.Part];
        }
        else if (storeType == StoreType.Coin && Instance.storeMap.ContainsKey((int)StoreType.Coin))
        {
            itemList = Instance.storeMap[(int)StoreType.Coin];
        }
        else if (storeType == StoreType.RealCash && Instance.storeMap.ContainsKey((int)StoreType.RealCash))
        {
            itemList = Instance.storeMap[(int)StoreType.RealCash];
        }
        else if (storeType == StoreType.GameCash && Instance.storeMap.ContainsKey((int)StoreType.GameCash))
        {
            itemList = Instance.storeMap[(int)StoreType.GameCash];
        }
        else if (storeType == StoreType.Goods || storeType == StoreType.Goods2)
        {
            // Goods and Goods2 both count the list stored under Goods.
            if (Instance.storeMap.ContainsKey((int)StoreType.Goods))
            {
                itemList = Instance.storeMap[(int)StoreType.Goods];
            }
        }

        for (int i = 0; i < itemList.Count; i++)
        {
            S_StoreItem storeItem = itemList[i];
            // Items listed in disabledStoreItem are skipped, so a list of 5 with 2 disabled ids
            // counts 3.
            if (Instance.disabledStoreItem.ContainsKey(storeItem.Id) == true)
            {
                continue;
            }

            storeMapCount++;
        }

        return storeMapCount;
    }
}
