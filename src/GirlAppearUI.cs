/*
 * Runs the presentation shown before a race starts. Enter starts two coroutines side by side.
 * IMultiPlayStartCheck does a start handshake for multiplayer games. RunGirlScript plays a boss
 * script or one or more girl scripts through ScriptManager. The two share isMultiPlayGame and
 * multiPlayStartFlag: once the handshake sets the flag, each running script is reset early, and
 * RunGirlScript waits on the flag before starting the game count. Scripts call back into
 * ScriptManagerCallback to show or hide the notice box and to stop the new-girl effects. When all
 * of this is done, RunGirlScript swaps this sub scene for the empty one.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;



//! GirlAppearUI class.

//! It controls how to present the info of new Girl
public class GirlAppearUI : SubScene
{

    //! Inspector Field
    //!----------- Inspector Field
    [SerializeField] private GameObject titleRibbonObject = null;
    [SerializeField] private GameObject noticeObject = null;
    [SerializeField] private GameObject noticeBox = null;
    /// <summary>
    /// Local positions applied to noticeBox and textLabel by ScriptManagerCallback, picked by which
    /// notice is shown.
    /// </summary>
    [SerializeField] private Vector3 passangerGirlNoticeObjectPos;      // 搭乗美少女用NoticeBoxの位置
    [SerializeField] private Vector3 passangerGirlTextPos;              // 搭乗美少女用テキストの位置
    [SerializeField] private Vector3 appearGirlNoticeObjectPos;         // チラ見せ美少女用NoticeBoxの位置
    [SerializeField] private Vector3 appearGirlTextPos;                 // チラ見せ美少女用テキストの位置
    [SerializeField] private UILabel noticeLabel = null;
    [SerializeField] private UILabel textLabel = null;
    [SerializeField] private UISprite effectSprite = null;
    [SerializeField] private NewGirlParticleEmitter particleEmitter = null;
    [SerializeField] private int newGirlSBubbleWidth;  // 登場時吹き出しの横幅

    // マルチプレイゲーム
    private bool isMultiPlayGame;
    /// <summary>
    /// Set to true only after the multiplayer handshake and its server-time delay are done; the
    /// script loops poll it to end early.
    /// </summary>
    private bool multiPlayStartFlag;
    
    //! Enter sub scene of dispatching girl battle.
    //! @param[in]  param Scene parameter.
    //! @return none.
    public override IEnumerator Enter(SubSceneParameter param = null)
    {
        // Exit sets the same filter, so it stays the same for the whole time this sub scene is
        // shown.
        GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.EP_BATTLE);
        UIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(false);
        
        // The CALLBACK commands queued below name ScriptManagerCallback, and this target is set so
        // they reach this object; Exit clears it again.
        ScriptManager.Instance.callbackTarget = this.gameObject;

        // マルチプレイ開始を行う為のチェック
        StartCoroutine( IMultiPlayStartCheck() );
        // Both coroutines run at the same time, and Enter does not wait for them. It yields a
        // single frame and returns.
        StartCoroutine( RunGirlScript() );

        // The actual work continues in the two coroutines after Enter has already finished.
        yield return null;
    }


    // マルチプレイかどうかをチェック
    // マルチプレイならニュートラル同士でハンドシェイクを行い、開始するアングラーをクライアント同士で合わせる
    private IEnumerator IMultiPlayStartCheck()
    {
        // Reset on every entry. multiPlayStartFlag is only reset in the multiplayer branch,
        // because every reader checks isMultiPlayGame first.
        isMultiPlayGame = false;
        if ( GameData.Instance.battleStart != null &&
            GameData.Instance.battleStart.IsMultiPlay == true )
        {
            isMultiPlayGame = true;
            multiPlayStartFlag = false;
            // Cleared before the ready message is sent, so the wait below ends only when a new
            // battleGo is stored after this send.
            GameData.Instance.battleGo = null;
            var builder = MsgBattleReady.CreateBuilder();
            Session.Instance.Connection.Send( builder.Build( ) );

            // Shows a network loading dialog whose callback reports a network timeout through
            // NetworkTimeout(false).
            LoadingDialog.Instance.StartLoad( LoadingDialog.LOADINGTYPE.NETWORK, 10, delegate {
                GameData.Instance.NetworkTimeout(false);
            }, null);
            // This loop itself has no time limit; it polls once per frame until battleGo is set.
            while ( GameData.Instance.battleGo == null )
            {
                yield return null;
            }
            // Waits until the shared server start time. For example, StartTime 105.5 and server
            // time 103.0 give a 2.5 second wait. A value of zero or less starts at once.
            double delayTime = GameData.Instance.battleGo.StartTime - Session.Instance.GetServerTime();
            if ( delayTime > 0 ) {
                yield return new WaitForSeconds( (float)delayTime );
            }

            // Releases RunGirlScript's wait loop. It also makes any Show coroutine still in its
            // loop reset the script and stop.
            multiPlayStartFlag = true;
        }
    }


    //! Leave caller sub scene of dispatching girl battle.
    //! @return none.
    //! @remarks none.
    public override void Exit()
    {
        GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.EP_BATTLE);
        ScriptManager.Instance.callbackTarget = null;
        // Drops any script still loaded or running, so nothing carries over into the next sub
        // scene.
        ScriptManager.Instance.Reset();
    }


    // スクリプトを実行する
    private IEnumerator RunGirlScript()
    {
        // With no battleStart, no script runs, and the code goes straight to the empty sub scene.
        if ( GameData.Instance.battleStart != null )
        {
            bool bOpen = false;

            // The boss intro takes priority. Otherwise the new, passenger and appear girls are
            // each checked on their own and can play one after another in that order.
            if ( GameData.Instance.battleStart.HasBoss && GameData.Instance.battleStart.Boss > 0 )
            {
                bOpen = true;
                BattleManager.Instance.enableSkippedCamera = true;
                yield return StartCoroutine(ShowBoss(GameData.Instance.battleStart.Boss));
            }
            else
            {
                // 失踪した美少女
                if ( GameData.Instance.battleStart.HasNewGirl && GameData.Instance.battleStart.NewGirl > 0 &&
                    GameData.Instance.battleStart.CallScriptCount <= 0 )
                {
                    bOpen = true;
                    BattleManager.Instance.enableSkippedCamera = true;
                    yield return StartCoroutine(ShowNewGirl(GameData.Instance.battleStart.NewGirl));
                }

                // 乗車美少女
                if ( GameData.Instance.battleStart.HasPassenger && GameData.Instance.battleStart.Passenger > 0 )
                {
                    bOpen = true;
                    BattleManager.Instance.enableSkippedCamera = true;
                    yield return StartCoroutine(ShowPassangerGirl(GameData.Instance.battleStart.Passenger));
                }

                // 顔見せ美少女
                if ( GameData.Instance.battleStart.HasGirlAppear && GameData.Instance.battleStart.GirlAppear > 0 )
                {
                    bOpen = true;
                    BattleManager.Instance.enableSkippedCamera = true;
                    yield return StartCoroutine(ShowAppearGirl(GameData.Instance.battleStart.GirlAppear));
                }
            }

            // マルチプレイなら、開始出来る状態になっているかチェック
            while ( isMultiPlayGame == true && multiPlayStartFlag == false )
            {
                yield return null;
            }

            // ゲームカウントを開始する
            if ( bOpen == true && BattleManager.Instance.alreadyStartCount == false && 
                BattleManager.Instance.followCamera.mode == CAMERA_MODE.NORMAL )
            {
                BattleManager.Instance.OnStartCount();
            }
        }
        
        // Runs on every path, including when battleStart is null, so this sub scene always closes
        // itself.
        UIManager.GetInstance().ReplaceSubScene(BATTLE_SUB_SCENES.BS_EMPTY);
        BattleManager.Instance.enableSkippedCamera = true;
    }


    // VSボスのバトルスタート前演出
    private IEnumerator ShowBoss(int girlID)
    {
        ScriptManager.Instance.Reset();
        ScriptManager.Instance.SetSwallowTouch( true );
        // ZoneId is formatted with two digits, so zone 3 gives "EP03BossRaceStart" and zone 12
        // gives "EP12BossRaceStart".
        ScriptManager.Instance.LoadScript( 0, "EP" + GameData.Instance.battleStart.ZoneId.ToString("0#") + "BossRaceStart", -1, true );

        ScriptManager.Instance.RunScript(true, null);
        // Polls each frame until the script ends. In multiplayer the script is reset as soon as
        // the start flag is set, so no client is held back by its intro.
        while (ScriptManager.Instance.IsProcessing)
        {
            if (isMultiPlayGame == true && multiPlayStartFlag == true)
            {
                ScriptManager.Instance.Reset();
                break;
            }
            
            yield return null;
        }
    }


    // 失踪美少女の登場演出
    private IEnumerator ShowNewGirl(int girlID)
    {
        // タイトルリボンの上にレベル表示
        TweenAlpha[] twAlphaArray = titleRibbonObject.GetComponentsInChildren<TweenAlpha>();
        // Plays the ribbon's child alpha tweens forward. ScriptManagerCallback plays them backward
        // on "NewGirlDisappear".
        foreach ( var twAlpha in twAlphaArray )
        {
            twAlpha.PlayCustom(true);
        }
        titleRibbonObject.GetComponent<TweenScale>().PlayCustom(true);
        effectSprite.GetComponent<TweenAlpha>().PlayCustom(true);

        // 背景の回転エフェクトを表示
        StartCoroutine( "RotateEffectSprite" );

        // パーティクルを表示
        particleEmitter.SetEmitter( 300, 50f, 50f, -1, "particle1" );
        // The particles keep going until the "NewGirlDisappear" callback pauses them.
        particleEmitter.Play();

        // Reset clears any earlier script before the commands below are loaded in order and then
        // run together by RunScript.
        ScriptManager.Instance.Reset();
        ScriptManager.Instance.SetSwallowTouch( true );
        ScriptManager.Instance.LoadScript( "IN_M", null, girlID.ToString(), "1", "SYSTEM" );
        ScriptManager.Instance.LoadScript( "FOCUS_L", null, girlID.ToString(), "SYSTEM", "SYSTEM");
        
        ScriptManager.Instance.LoadGirlScript( girlID, "Battle_Find" );
        // Queued after the girl's "Battle_Find" script and before OUT_M, so the effects stop when
        // the dialogue ends.
        ScriptManager.Instance.LoadScript( "CALLBACK", null, "ScriptManagerCallback", "NewGirlDisappear" );
        ScriptManager.Instance.LoadScript( "OUT_M" );
        ScriptManager.Instance.RunScript(false, null);
        // The same early-exit loop as ShowBoss: it waits for the script, or resets it once the
        // multiplayer start flag is set.
        while (ScriptManager.Instance.IsProcessing)
        {
            if (isMultiPlayGame == true && multiPlayStartFlag == true)
            {
                ScriptManager.Instance.Reset();
                break;
            }

            yield return null;
        }
    }
        
    
    // チラ見せ美少女の登場演出
    private IEnumerator ShowAppearGirl(int girlID)
    {
        // female girl of love bar はスクリプト生成でなくなったのでここで検査
        MyGirlInfo gInfo = GameData.Instance.GetMyGirlInfo( girlID );
        int familiarityLevel;
        float familiarityBarRate;
        GameData.Instance.CalculateFamiliarity( girlID, out familiarityLevel, out familiarityBarRate );
        
        ScriptManager.Instance.Reset();
        ScriptManager.Instance.SetSwallowTouch( true );
        ScriptManager.Instance.LoadScript( "IN_R", null, girlID.ToString(), "1", "SYSTEM" );
        
        // Shows the appear-girl notice right after IN_R. HideNoticeObject hides it again near the
        // end.
        ScriptManager.Instance.LoadScript( "CALLBACK", null, "ScriptManagerCallback", "ShowNoticeObjectAppearGirl" );
        
        // An Emotion of 1 always picks the "Cheer_Up_Peevish" script, whatever the difficulty.
        if( gInfo.Emotion == 1 )
        {
            // female girl of love bar
            ScriptManager.Instance.LoadGirlScript( girlID, "Cheer_Up_Peevish" );
        }
        else
        {
            // Without a relative difficulty, the Basic script is used.
            EnumBattleDifficulty difficulty = EnumBattleDifficulty.BD_3_NORMAL;
            if( GameData.Instance.battleStart != null && GameData.Instance.battleStart.HasRelativeDifficulty == true ) {
                difficulty = (EnumBattleDifficulty)GameData.Instance.battleStart.RelativeDifficulty;
            }
            
            // Maps difficulty to a script: values 4 and 5 use Hard, 3 uses Basic, 1 and 2 use
            // Easy, and any other value falls back to Basic.
            switch( difficulty )
            {
            case EnumBattleDifficulty.BD_4_HARD:
            case EnumBattleDifficulty.BD_5_VERY_HARD:
                ScriptManager.Instance.LoadGirlScript( girlID, "Cheer_Up_Hard" );
                break;
            case EnumBattleDifficulty.BD_3_NORMAL:
                ScriptManager.Instance.LoadGirlScript( girlID, "Cheer_Up_Basic" );
                break;
            case EnumBattleDifficulty.BD_1_EASY:
            case EnumBattleDifficulty.BD_2_SOSO:
                ScriptManager.Instance.LoadGirlScript( girlID, "Cheer_Up_Easy" );
                break;
            default:
                ScriptManager.Instance.LoadGirlScript( girlID, "Cheer_Up_Basic" );
                break;
            }
        }
             
        // The 0.3 second wait comes before HideNoticeObject, so the notice stays up a moment after
        // the cheer script ends.
        ScriptManager.Instance.LoadScript( "WAIT_FOR_SEC", null, "0.3", null, null, null);
        ScriptManager.Instance.LoadScript( "CALLBACK", null, "ScriptManagerCallback", "HideNoticeObject" );
        ScriptManager.Instance.LoadScript( "OUT_R" );
        ScriptManager.Instance.RunScript(true, null);
        // Same early-exit loop as the other Show coroutines.
        while (ScriptManager.Instance.IsProcessing)
        {
            if (isMultiPlayGame == true && multiPlayStartFlag == true)
            {
                ScriptManager.Instance.Reset();
                break;
            }

            yield return null;
        }

    }
    
    
    // 乗車美少女の登場演出
    private IEnumerator ShowPassangerGirl(int girlID)
    {
        // female girl of love bar はスクリプト生成でなくなったのでここで検査
        MyGirlInfo gInfo = GameData.Instance.GetMyGirlInfo( girlID );
        int familiarityLevel;
        float familiarityBarRate;
        GameData.Instance.CalculateFamiliarity( girlID, out familiarityLevel, out familiarityBarRate );
        
        ScriptManager.Instance.Reset();
        ScriptManager.Instance.SetSwallowTouch( true );
        // Follows ShowAppearGirl but uses the _L commands, adds a FOCUS_L step, and shows the
        // passenger notice.
        ScriptManager.Instance.LoadScript( "IN_L", null, girlID.ToString(), "SYSTEM", "SYSTEM" );

        ScriptManager.Instance.LoadScript( "FOCUS_L", null, girlID.ToString(), "SYSTEM", "SYSTEM");

       
        ScriptManager.Instance.LoadScript( "CALLBACK", null, "ScriptManagerCallback", "ShowNoticeObjectPassangerGirl" );
        
        // Picks the cheer script the same way as ShowAppearGirl: Peevish for Emotion 1, otherwise
        // chosen by difficulty.
        if( gInfo.Emotion == 1 )
        {
            // female girl of love bar
            ScriptManager.Instance.LoadGirlScript( girlID, "Cheer_Up_Peevish" );
        }
        else
        {
            EnumBattleDifficulty difficulty = EnumBattleDifficulty.BD_3_NORMAL;
            if( GameData.Instance.battleStart != null && GameData.Instance.battleStart.HasRelativeDifficulty == true ) {
                difficulty = (EnumBattleDifficulty)GameData.Instance.battleStart.RelativeDifficulty;
            }
            
            switch( difficulty )
            {
            case EnumBattleDifficulty.BD_4_HARD:
            case EnumBattleDifficulty.BD_5_VERY_HARD:
                ScriptManager.Instance.LoadGirlScript( girlID, "Cheer_Up_Hard" );
                break;
            case EnumBattleDifficulty.BD_3_NORMAL:
                ScriptManager.Instance.LoadGirlScript( girlID, "Cheer_Up_Basic" );
                break;
            case EnumBattleDifficulty.BD_1_EASY:
            case EnumBattleDifficulty.BD_2_SOSO:
                ScriptManager.Instance.LoadGirlScript( girlID, "Cheer_Up_Easy" );
                break;
            default:
                ScriptManager.Instance.LoadGirlScript( girlID, "Cheer_Up_Basic" );
                break;
            }
        }
        
        // Waits 0.3 seconds, hides the notice, then runs OUT_L, the same ending as the appear-girl
        // sequence.
        ScriptManager.Instance.LoadScript( "WAIT_FOR_SEC", null, "0.3", null, null, null);
        ScriptManager.Instance.LoadScript( "CALLBACK", null, "ScriptManagerCallback", "HideNoticeObject" );
        ScriptManager.Instance.LoadScript( "OUT_L" );
        ScriptManager.Instance.RunScript(true, null);
        while (ScriptManager.Instance.IsProcessing)
        {
            if (isMultiPlayGame == true && multiPlayStartFlag == true)
            {
                ScriptManager.Instance.Reset();
                break;
            }

            yield return null;
        }
    }


    // コールバック処理
    private void ScriptManagerCallback( string param )
    {
        // Each branch handles one name that a CALLBACK command in the Show coroutines passes in.
        // Any other string does nothing.
        if ( param.Equals("NewGirlDisappear") == true )
        {
            effectSprite.gameObject.SetActive(false);
            particleEmitter.Pause();
            // Stopping by string works here because RotateEffectSprite was started by its string
            // name in ShowNewGirl.
            StopCoroutine( "RotateEffectSprite" );
            TweenAlpha[] twAlphaArray = titleRibbonObject.GetComponentsInChildren<TweenAlpha>();
            foreach ( var twAlpha in twAlphaArray )
            {
                twAlpha.PlayCustom(false);
            }
        }
        else if ( param.Equals("ShowNoticeObjectPassangerGirl") == true )
        {
            // Fills the label from the "girlappear_ride" text key, then moves the box and text to
            // the passenger positions set in the inspector.
            noticeLabel.text = GameData.Instance.GetGameText("girlappear_ride");
            textLabel.transform.localPosition = passangerGirlTextPos;
            noticeBox.transform.localPosition = passangerGirlNoticeObjectPos;
            noticeObject.SetActive(true);
        }
        else if ( param.Equals("ShowNoticeObjectAppearGirl") == true )
        {
            // Same as the passenger branch, but uses the "girlappear_watch" key and the
            // appear-girl positions.
            noticeLabel.text = GameData.Instance.GetGameText("girlappear_watch");
            textLabel.transform.localPosition = appearGirlTextPos;
            noticeBox.transform.localPosition = appearGirlNoticeObjectPos;
            noticeObject.SetActive(true);
        }
        else if ( param.Equals("HideNoticeObject") == true )
        {
            // Used at the end of both the passenger and appear-girl scripts.
            noticeObject.SetActive(false);
        }
 
    }


    // エフェクト用スプライトを回転
    private IEnumerator RotateEffectSprite()
    {
        // The angle builds up from zero with no upper limit, and the coroutine runs until
        // StopCoroutine is called in ScriptManagerCallback.
        float angle = 0.0f;

        while (true)
        {
            // Turns at 90 degrees per second in the negative direction. After 2 seconds the angle
            // is -180, whatever the frame rate.
            angle += -Time.deltaTime * 90.0f;
            effectSprite.transform.localRotation = Quaternion.Euler( new Vector3( 0f, 0f, angle ) );
            yield return null;
        }
    }


}
