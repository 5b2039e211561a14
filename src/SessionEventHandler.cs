/*
 * Handles server messages, with one OnDispatch overload per message type, and canDispatch accepts
 * every message. Most handlers follow one pattern: close the loading dialog, fold the optional
 * fields of the answer into GameData, then raise GameEvent notifications and pass the answer to
 * whichever main-scene sub-scene or popup is open. GameData.user is an immutable protobuf message,
 * so every edit goes through ToBuilder, changes the builder and assigns the Build result back.
 * Three handlers share download state in instance fields: MsgStartData opens a temp file, MsgData
 * appends chunks and MsgEndData moves the file into place, so they must arrive in that order for
 * one file at a time. Other handlers steer the session itself through login, redirect, reconnect,
 * data patching and disconnect results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Google.ProtocolBuffers;
using UnityEngine;

public class SessionEventHandler : MsgDispatch
{
    /// <summary>
    /// Session passed to the constructor. Only the time-sync handler uses it; every other handler
    /// reaches the session through Session.Instance.
    /// </summary>
    private Session session;
    /// <summary>
    /// Stream for the download in progress. MsgStartData opens it, MsgData writes to it, and
    /// MsgEndData flushes and closes it. Because this is a single field, only one download can be
    /// tracked at a time, and a data chunk must never arrive before its start message.
    /// </summary>
    private FileStream fileStream;
    /// <summary>
    /// Byte size announced by MsgStartData. Its only use is as the divisor of the progress
    /// percentage shown while chunks arrive.
    /// </summary>
    private int totalFileSize;
    /// <summary>
    /// Bytes written so far for the current download. Each MsgStartData resets it to zero and each
    /// chunk adds its own length.
    /// </summary>
    private int currentFileSize;
    /// <summary>
    /// Full path of the randomly named temp file that chunks are written into before it replaces
    /// the final file.
    /// </summary>
    private string tmpName;
    /// <summary>
    /// Full path of the final data file: the message name plus ".pb", resolved through
    /// XMLDataLoader. MsgEndData moves the temp file here only if this path lies inside the temp
    /// file's folder.
    /// </summary>
    private string fileName;

    /// <summary>
    /// Stores the session so the time-sync acknowledgement can be handed back to that same
    /// instance.
    /// </summary>
    public SessionEventHandler(Session s)
    {
        session = s;
    }

    /// <summary>
    /// Returns true for everything, so whether a message is handled depends only on which
    /// OnDispatch overloads exist.
    /// </summary>
    protected override bool canDispatch(IMessageLite msg)
    {
        return true;
    }


    /// <summary>
    /// Marks time sync as received and announces it on the network event before the session
    /// processes the acknowledgement. Code that polls timeSyncReceived therefore sees it set by the
    /// time the session acts.
    /// </summary>
    public override void OnDispatch(MsgSyncTime msg)
    {
        GameData.Instance.timeSyncReceived = true;
        GameEvent.Instance.onNetworkEvent("Time sync");
        // Uses the stored session field rather than Session.Instance.
        session.OnMSG_SYNC_TIME_ACK(msg);
    }

    /// <summary>
    /// Handles the answer to a reconnect attempt. A failure drops the session. A success restores
    /// the session info, runs the logged-in step and, unless the player is already in a
    /// battle-related or begin scene, sends them back to BeginScene behind a gauge loader.
    /// </summary>
    public override void OnDispatch(MsgReconnectAns msg)
    {
        // The dialog closes and the reconnect event fires before the result is checked, so both
        // run for failures as well as successes.
        LoadingDialog.Instance.EndLoad();
        GameEvent.onReconnect();

        // Result 1 is treated as failure here. The session is disconnected and nothing else in the
        // answer is applied.
        if (msg.Result == 1)
        {
            Session.Instance.Disconnect();
            return;
        }

        // Without session info, the answer changes nothing beyond closing the dialog and raising
        // the reconnect event.
        if (msg.HasSessionInfo)
        {
            Session.Instance.sessionInfo = msg.SessionInfo;
            Session.Instance.OnLogined();
            // The scenes named Survival, Battle, BattleStage and BeginScene keep the player where
            // they are. From any other scene, BeginScene is loaded after a gauge loading dialog is
            // started with no callback.
            if (!(Application.loadedLevelName.Equals("Survival") || Application.loadedLevelName.Equals("Battle") ||
                  Application.loadedLevelName.Equals("BattleStage") || Application.loadedLevelName.Equals("BeginScene")))
            {
                LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0, null);
                SceneLoader.Instance.LoadScene("BeginScene");
            }
        }
    }

    /// <summary>
    /// Applies the login answer. On success it installs session info, applies the device settings,
    /// requests item delivery once, and resets the script manager. On failure it shows a popup
    /// whose only button quits the application. Host, port and shard id are persisted in both cases
    /// because those checks sit outside the result branch.
    /// </summary>
    public override void OnDispatch(MsgLoginAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        // Result 0 means success for this answer.
        if (msg.Result == 0)
        {
            if (msg.HasSessionInfo)
                Session.Instance.sessionInfo = msg.SessionInfo;

            // Init Setting
            GameData.Instance.deviceSetting = msg.DeviceSetting;
            // Each setter works from the device setting stored on the line above, so deviceSetting
            // must be assigned before these five calls run.
            GameData.Instance.SetResolution();
            GameData.Instance.SetTargetFrameRate();
            GameData.Instance.SetAntialiasing();
            GameData.Instance.SetRGBM();
            GameData.Instance.SetMotionBlur();

            // firstLogin is cleared before the delivery request is made, so a later login answer
            // in the same run finds it false and does not request delivery again.
            if (GameData.Instance.firstLogin)
            {
                GameData.Instance.firstLogin = false;
                HSPItemDelivery.RequestItemDelivery(new HSPCallback.ItemDeliveryCallback());
            }
            // ScriptManager may not exist yet at login time, hence the null check before Reset.
            if (ScriptManager.Instance != null)
                ScriptManager.Instance.Reset();
        }
        else
        {
            // Uses a single-button popup with no title. Its callback quits the application, so a
            // failed login leaves the user no path but exiting.
            PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.NONE, string.Empty, GameData.Instance.GetGameText("login_failed"), GameData.Instance.GetGameText("popup_common_ok"),
                new System.Action(() =>
                {
                    Application.Quit();
                }),
                Vector3.zero);
        }

        // Host and port are stored on the session and written to PlayerPrefs under "GHost" and
        // "GPort" together, and only when both are present. Because this sits outside the result
        // check, it also runs for a failed login.
        if (msg.HasHost && msg.HasPort)
        {
            Session.Instance.host = msg.Host;
            Session.Instance.port = msg.Port;
            PlayerPrefs.SetString("GHost", msg.Host);
            PlayerPrefs.SetInt("GPort", msg.Port);
        }

        if (msg.HasShardid)
        {
            // Shard id is persisted on its own, independently of whether host and port came with
            // the answer.
            PlayerPrefs.SetInt("ShardId", msg.Shardid);
        }
    }

    /// <summary>
    /// Stores the redirect target on the session and then disconnects.
    /// </summary>
    public override void OnDispatch(MsgLoginRedirectAns msg)
    {
        LoadingDialog.Instance.EndLoad();
        // Only the host has a presence check. Port, shard id and hop count are written
        // unconditionally, so an absent field stores the protobuf default value for its type.
        if (msg.HasHost)
            Session.Instance.host = msg.Host;
        Session.Instance.port = msg.Port;
        Session.Instance.shardid = msg.Shardid;
        Session.Instance.hopCount = msg.HopCount;

        // Disconnect runs last, after the session already holds the new host, port, shard and hop
        // values.
        Session.Instance.Disconnect();
    }

    /// <summary>
    /// Applies the full user data. If the tutorial is not finished, it is forced to complete and
    /// BeginScene is reloaded.
    /// </summary>
    public override void OnDispatch(MsgUserData msg)
    {
        GameData.Instance.userDataReceived = true;
        GameData.Instance.ApplyUserDataChange(msg);
        // Any step other than Complete cuts the tutorial short: the step becomes Complete, the
        // state goes back to 0, and any active text tutorial is released.
        if (GameData.Instance.tutorialStep != EnumCompletion.Complete)		// tutorial start
        {
            GameData.Instance.tutorialStep = EnumCompletion.Complete;
            GameData.Instance.tutorialState = 0;

            TextTutorialManager txtTutorialMgr = TextTutorialManager.GetInstance();
            if (txtTutorialMgr != null) txtTutorialMgr.ReleaseTutorial();

            // BeginScene is loaded through LoadDummyScene only after the tutorial fields are
            // cleared.
            SceneLoader.Instance.LoadDummyScene("BeginScene");
        }

        
    }

    /// <summary>
    /// Folds a server push made of optional sections into GameData, applying each one only when
    /// present. Push-notify listeners receive the message at two points, with SPOTSALE first and
    /// ACHIEVEMENT and PACKAGEREWARD after all sections are applied. Notify then runs and the
    /// current Time.time is recorded as notifiedTime.
    /// </summary>
    public override void OnDispatch(MsgNotifyEvent msg)
    {
		if (msg.HasScript)
		{
			GameData.Instance.eventInMainSubsceneScriptSet = msg.Script;
		}
		if (msg.HasQuestSet)
		{
			// Because user is an immutable protobuf message, the quest set is replaced by building
			// a copy that holds the new set and assigning it back.
			GameData.Instance.user = GameData.Instance.user.ToBuilder().SetQuestSet(msg.QuestSet).Build();
		}
        if (msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
        }
        if (msg.HasEventdata)
        {
            GameData.Instance.ApplyEventData(msg.Eventdata);
        }

        if (msg.HasNotifyInfo)
        {
            GameData.Instance.ApplyNotifyInfo(msg.NotifyInfo);

            // 접속 보상 관련 정보도 이쪽 처리되므로, 알림으로 처리
            GameEvent.onFriendChange();
        }

		// Push Notify Listen
		GameData.Instance.notifyListener.Listen(NOTIFY_TYPE.SPOTSALE, msg);

		// Announcements are pushed in message order, starting at index 0. The count check only
		// guards an otherwise empty loop.
		if (msg.AnnounceCount > 0)
		{
			for (int i = 0; i < msg.AnnounceCount; i++)
			{
				GameData.Instance.PushAnnounce(msg.GetAnnounce(i));
			}
		}

		// The user-data event fires here, before the mail box, world tour, attendance, constant
		// table and property sections below are applied. Listeners reacting to it see the new user
		// info but not those later sections.
		if (msg.HasUserInfo)
        {
			GameEvent.Instance.onUserdataChange();
		}

        if (msg.HasMailBox || msg.HasSocialBox)
        {
            // A box missing from the message is passed as null, so ApplyMailBox receives either or
            // both boxes.
            GameData.Instance.ApplyMailBox(msg.HasMailBox ? msg.MailBox : null,
                msg.HasSocialBox ? msg.SocialBox : null);
            GameEvent.onMailBoxChange();
        }

        if (msg.HasMyWorldTour)
        {
            // Only the tour history version is passed to the event, not the whole tour.
            GameData.Instance.ApplyMyWorldTour(msg.MyWorldTour);

            // 알림 갯수 호출
            GameEvent.onTourNumChange(msg.MyWorldTour.TourHistory.Version);
        }

        if (msg.HasDaygift)
        {
            // isfirstAttend is set to true for every attendance gift received, whether or not the
            // listener below is called.
            GameData.Instance.daygift = msg.Daygift;
            GameData.Instance.isfirstAttend = true;
            // 출석이벤트가 왔을때 메인에서 체크 한다
            // 승리보상, 게임메이트말 완료 등등 팝업들이 있는 모든 씬을 체크해야되어서 취합시킴
            // 메인씬이 아니면 메인씬에 오자마자 ,
            // 메인씬이면 다른 체크 다하고 나서 돌아감
            MainsceneUIManager m = MainsceneUIManager.GetInstance();
            // The attendance listener is called immediately only when three things hold: the main
            // UI exists, the listener has a subscriber, and the MAIN sub-scene is current.
            // Otherwise the gift is only stored in GameData.
            if (m != null && GameEvent.Instance.onAttendRenewListener != null &&
                m.GetCurrentSubSceneType() == SUB_SCENES.MAIN)
            {
                // When the store popup is open, the STOREPOPUP checker type is passed; otherwise
                // NORMAL is used.
                if (PopupManager.GetInstance().storePopup != null)
                {
                    GameEvent.Instance.onAttendRenewListener(EventCheckerType.STOREPOPUP);
                }
                else
                {
                    GameEvent.Instance.onAttendRenewListener(EventCheckerType.NORMAL);
                }
            }
        }

		// 그로스 설정 값 입력
		if (msg.HasVConstTable)
		{
			// Replaces the whole constant table object with the one from the message.
			GameData.Instance.vconstTable = msg.VConstTable;
		}

		// Property (쿠폰)
		if (msg.HasPropertySet)
		{
			GameData.Instance.ApplyProperty(msg.PropertySet);
		}

        // Push Notify Listen
        GameData.Instance.notifyListener.Listen(NOTIFY_TYPE.ACHIEVEMENT, msg);
        // Notify runs only after all three Listen calls have seen the message, and only after
        // every section above has been applied.
        GameData.Instance.notifyListener.Listen(NOTIFY_TYPE.PACKAGEREWARD, msg);

        // Push Notify
        GameData.Instance.notifyListener.Notify();
        // Time.time counts seconds since the game started, and it is stored as the moment of this
        // notification.
        GameData.Instance.notifiedTime = Time.time;
    }

    /// <summary>
    /// New parts are merged into the item list, and the item index is rebuilt before listeners hear
    /// of the change.
    /// </summary>
    public override void OnDispatch(MsgNewPart msg)
    {
        GameData.Instance.ApplyItemInfo(msg.ItemInfoList);
        // The rehash follows the merge so that lookups through the index reflect the merged list
        // when onUserdataChange fires.
        GameData.Instance.RehashItemInfo();

        GameEvent.Instance.onUserdataChange();
    }
    
    /// <summary>
    /// Runs the same merge as for new parts, plus optional user info and car info. The rehash runs
    /// before the car is set, and the user-data event comes last.
    /// </summary>
    public override void OnDispatch(MsgDeleteParts msg)
    {
        GameData.Instance.ApplyItemInfo(msg.ItemInfoList);
        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
        GameData.Instance.RehashItemInfo();
        
        if (msg.HasCarInfo)
            GameData.Instance.SetCarInfo(msg.CarInfo, true);
        
        GameEvent.Instance.onUserdataChange();
    }
    
    /// <summary>
    /// Merges changed parts and applies optional user info. When a car comes back and it is the
    /// player's current car, the fuel-check popup is queued.
    /// </summary>
    public override void OnDispatch(MsgChangeParts msg)
    {
        GameData.Instance.ApplyItemInfo(msg.ItemInfoList);
        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
        if (msg.HasCarInfo)
        {
            GameData.Instance.SetCarInfo(msg.CarInfo, true);
            // Compares against Currentcar in the stored user info, which the optional
            // ApplyUserInfo above may just have updated.
            if (msg.CarInfo.Carid == GameData.Instance.user.UserInfo.Currentcar)
            {
                // 장착한 차 인경우 주유량 체크
                PopupManager.GetInstance().AddCarNeedFuelCheckPopup();
            }
        }
        GameData.Instance.RehashItemInfo();
        
        GameEvent.Instance.onUserdataChange();
    }
    
    /// <summary>
    /// Handles the item-use answer. Result 3001 only shows a notice. Otherwise items, girl items,
    /// user, cars, girl and reward are applied, and the open customize or inventory sub-scene is
    /// informed. When a girl is involved, a gift either goes to the inventory gift answer or opens
    /// the fitting room on the received costume item.
    /// </summary>
    public override void OnDispatch(MsgUseItemAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        // Result 3001 ends the handler right after the notice, so nothing from this answer is
        // applied.
        if (msg.Result == 3001)
        {
            PopupManager.GetInstance().AddOneButtonCommonMPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert", GameData.Instance.GetGameText("popup_heroine_costume_noheroine_notice"), GameData.Instance.GetGameText("popup_common_ok"), null, Vector3.zero);
            return;
        }

        
        GameData.Instance.ApplyItemInfo(msg.ItemInfoList);
        if (msg.GirlItemInfoCount > 0)
            GameData.Instance.ApplyGirlItemInfo(msg.GirlItemInfoList, msg.GirlInfo.Girlid);
        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

        if (msg.ItemInfoCount > 0)
        {
            GameData.Instance.ApplyItemInfo(msg.ItemInfoList);
            GameData.Instance.RehashItemInfo();
        }

        if (msg.CarInfoCount > 0)
        {
            GameData.Instance.ApplyCarInfo(msg.CarInfoList);
        }

        if (msg.HasGirlInfo)
        {
            GameData.Instance.SetMyGirlInfo(msg.GirlInfo);

            GameEvent.Instance.onGirldataChange();
        }
        if (msg.HasRewardInfo)
        {
            // The battle-map refresh is passed as the effect's callback rather than called here.
            // ApplyReward runs immediately after, without waiting for the effect.
            GameData.Instance.EffectReward(msg.RewardInfo, (isSkip) =>
            {
                GameEvent.Instance.onBattleMapChange();
            }, false, false, msg.RewardInfo.ContainerGrade);

            GameData.Instance.ApplyReward(msg.RewardInfo);
        }
        // Common error handling runs after the data above is already applied, whatever the result
        // holds, and before listeners are notified.
        CommonFunction.MsgCommonErrorHandling(msg.Result);

        // Notify data change
        GameEvent.Instance.onUserdataChange();

        MainsceneUIManager mmsm = MainsceneUIManager.GetInstance();
        // Both sub-scene checks are evaluated, but at most one can match because only one
        // sub-scene type is current at a time.
        if (mmsm != null && mmsm.GetCurrentSubSceneType() == SUB_SCENES.CAR_CUSTOMIZE)
        {
            SSCarCustomize ssCarCustomize = mmsm.GetSubScene(SUB_SCENES.CAR_CUSTOMIZE) as SSCarCustomize;
            if (ssCarCustomize != null)
            {
                ssCarCustomize.OnUseItemAns(msg);
            }
        }

        if (mmsm != null && mmsm.GetCurrentSubSceneType() == SUB_SCENES.INVENTORY)
        {
            SSInventory ssInv = mmsm.GetSubScene(SUB_SCENES.INVENTORY) as SSInventory;
            if (ssInv != null)
            {
                ssInv.OnUseItemAns(msg);
            }
        }

        if (msg.HasGirlInfo)
        {
            UXAudio.OnGo();

            GameData.Instance.fittingRoomGirlID = msg.GirlInfo.Girlid;
            // The first entry of each list is taken as the gifted item, and -1 stands in when a
            // list is empty. For example, an answer with no item infos gives item type -1, which
            // is then looked up through GetItemType.
            var giftedGirlItemID = msg.GirlItemInfoCount > 0 ? msg.GirlItemInfoList[0].ItemId : -1;
            var giftedItemType = msg.ItemInfoCount > 0 ? msg.ItemInfoList[0].Itemtype : -1;
            var giftedItem = GameData.Instance.GetItemType(giftedItemType);

            // A rating in the answer, or a MiniMessage item category, counts as a gift handed to
            // the girl, and the inventory sub-scene reports it with the rating. Otherwise, when a
            // costume item came back, the fitting room opens on that item in inventory mode.
            if (msg.HasRating || giftedItem.Category == (int)ItemCategory.MiniMessage)
            {
                // 마음 전달
                if (mmsm != null && mmsm.GetCurrentSubSceneType() == SUB_SCENES.INVENTORY)
                {
                    SSInventory ssInv = mmsm.GetSubScene(SUB_SCENES.INVENTORY) as SSInventory;
                    if (ssInv != null)
                    {
                        ssInv.OnGiftToGirlAns(msg.GirlInfo.Girlid, giftedItemType, msg.Rating);
                    }
                }
            }
            else
            {
                // 낱개 치장품
                if (msg.GirlItemInfoCount > 0)
                    mmsm.GoToNextScene(SUB_SCENES.FITTING_ROOM, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK, SSFittingRoomParam.MakeParam(SSFittingRoom.INFO_TYPE.INVENTORY, giftedGirlItemID));
            }
        }

        // Girl memory is applied last, after any fitting-room transition has been requested.
        if (msg.HasGirlMemorySet)
            GameData.Instance.ApplyGirlMemory(msg.GirlMemorySet);
    }
    
    /// <summary>
    /// Applies customize results and passes the answer to the customize sub-scene, but only while
    /// that sub-scene is the current one.
    /// </summary>
    public override void OnDispatch(MsgCustomizeCarAns msg)
    {
        LoadingDialog.Instance.EndLoad();
        
        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

        if (msg.CarInfoCount > 0)
        {
            GameData.Instance.ApplyCarInfo(msg.CarInfoList);
        }
        // Common error handling runs between applying the data and notifying listeners.
        CommonFunction.MsgCommonErrorHandling(msg.Result);
        // Notify data change
        GameEvent.Instance.onUserdataChange();

        MainsceneUIManager mmsm = MainsceneUIManager.GetInstance();
        if (mmsm != null && mmsm.GetCurrentSubSceneType() == SUB_SCENES.CAR_CUSTOMIZE)
        {
            SSCarCustomize ssCarCustomize = mmsm.GetSubScene(SUB_SCENES.CAR_CUSTOMIZE) as SSCarCustomize;
            if (ssCarCustomize != null)
            {
                ssCarCustomize.OnCustomizeCarAns(msg);
            }
        }
    }

    /// <summary>
    /// Refreshes the mail and social boxes, and opens the mail popup when the answer asks for it.
    /// </summary>
    public override void OnDispatch(MsgCheckMailBoxAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.HasMailBox || msg.HasSocialBox)
        {
            GameData.Instance.ApplyMailBox(msg.HasMailBox ? msg.MailBox : null,
                msg.HasSocialBox ? msg.SocialBox : null);
            GameEvent.onMailBoxChange();
        }

        if (msg.HasOpenPopup)
        {
            PopupManager.GetInstance().AddMailPopup();
        }
    }

    /// <summary>
    /// Applies the items, user info, mail boxes and cars from claimed mail, then shows the
    /// mail-item notice.
    /// </summary>
    public override void OnDispatch(MsgGetMailItemAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.ItemInfoCount > 0)
        {
            GameData.Instance.ApplyItemInfo(msg.ItemInfoList);
            GameData.Instance.RehashItemInfo();
        }
        if (msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
            GameEvent.Instance.onUserdataChange();
        }

        if (msg.HasMailBox || msg.HasSocialBox)
        {
            GameData.Instance.ApplyMailBox(msg.HasMailBox ? msg.MailBox : null,
                msg.HasSocialBox ? msg.SocialBox : null);
            GameEvent.onMailBoxChange();
        }

        if (msg.CarInfoCount > 0)
        {
            GameData.Instance.ApplyCarInfo(msg.CarInfoList);
        }
        // The notice appears for every answer, including one that carried no items.
        PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("get_mail_item_popup"), 1);
    }

    /// <summary>
    /// For a nitro use: merges items, applies optional user info, rehashes, then notifies
    /// listeners.
    /// </summary>
    public override void OnDispatch(MsgUseNitroAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        GameData.Instance.ApplyItemInfo(msg.ItemInfoList);
        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
        GameData.Instance.RehashItemInfo();
        
        // Notify data change
        GameEvent.Instance.onUserdataChange();
    }
    
    /// <summary>
    /// There is nothing to apply, so the handler only closes the loading dialog.
    /// </summary>
    public override void OnDispatch(MsgBattleCancelAns msg)
    {
        LoadingDialog.Instance.EndLoad();
    }

    /// <summary>
    /// Handles the battle start answer. No fuel offers a paid refill, and a missing girl selection
    /// stops silently. A valid answer stores the battle data and either hands it to an active
    /// battle map or loads the Battle scene.
    /// </summary>
    public override void OnDispatch(MsgBattleStartAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        // The popup shows the gold refill cost. Confirming sends a fuel purchase and starts a
        // network loading dialog whose timeout callback calls NetworkTimeout. The battle start is
        // not re-sent from here.
        if (msg.Result == (uint)Result.E_NO_OIL)
        {
            int refillGold = GameData.Instance.GetRefillCost();
            Popup popup = PopupManager.GetInstance().AddMoneyUseConfirmPopup(GameData.Instance.GetGameText("popup_0005_gold_charge_fuel_runout"), EnumCost.Gold, refillGold, (bRet) =>
            {
                if (bRet)
                {
                    Session.Instance._.Send(MsgBuyFuelReq.CreateBuilder().Build());
                    LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, () =>
                    {
                        GameData.Instance.NetworkTimeout(false);
                    });
                }
            });
            return;
        }

        // Returns silently, leaving user info and race zones untouched.
        if (msg.Result == (uint)Result.E_NO_SELECTGIRL)
            return;

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

        GameData.Instance.ApplyRaceZone(msg.RaceZoneList);

        if (msg.HasNewCollections)
            GameData.Instance.ApplyCollectionInfo(msg.NewCollections);

        // Notify data change
        GameEvent.Instance.onUserdataChange();

        // The answer is stored for the battle flow, and each battle start replaces the race action
        // builder with a fresh empty one.
        GameData.Instance.battleStart = msg; // send to battle
        GameData.Instance.raceAction = RaceActionList.CreateBuilder();

        GameData.Instance.mainGreetingOn = true;

        // In BeginScene with no main UI, the Battle scene is loaded. With the main UI, an active
        // battle map takes the answer first, then an active event race battle map; if neither is
        // active, the Battle scene is loaded. When a map takes the answer, no scene load happens.
        if (Application.loadedLevelName.Equals("BeginScene"))
        {
            // BeginScene에서 온 배틀은 수동으로 씬관리 를 해준다.
            if (MainsceneUIManager.GetInstance() == null)
            {
                LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0, () =>
                {

                });
                SceneLoader.Instance.LoadDummyScene("Battle");
            }
            else
            {
                SSBattleMap ssBattleMap = MainsceneUIManager.GetInstance().GetSubScene(SUB_SCENES.BATTLE_MAP) as SSBattleMap;
                SSEventRaceBattleMap ssRaceBattleMap = MainsceneUIManager.GetInstance().GetSubScene(SUB_SCENES.EVENT_RACE_BATTLE_MAP) as SSEventRaceBattleMap;
                if(ssBattleMap != null && ssBattleMap.gameObject.activeSelf)
                {
                    
                    ssBattleMap.OnBattleStartAns(msg);
                }
                else if(ssRaceBattleMap != null && ssRaceBattleMap.gameObject.activeSelf)
                {
                    ssRaceBattleMap.OnBattleStartAns(msg);
                }
                else
                {
                    LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0, () =>
                    {

                    });
                    SceneLoader.Instance.LoadDummyScene("Battle");
                }
                
            }
        }
        else if (Application.loadedLevelName.Equals("Battle"))
        {
            // In the Battle scene or any other scene, the Battle scene is loaded through the dummy
            // loader behind a gauge loading dialog with an empty callback.
            LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0, () =>
            {

            });
            SceneLoader.Instance.LoadDummyScene("Battle");
        }
        else
        {
            LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0, () =>
            {

            });
            SceneLoader.Instance.LoadDummyScene("Battle");
        }
    }

    /// <summary>
    /// Only stores the go signal; nothing else reacts to it here.
    /// </summary>
    public override void OnDispatch(MsgBattleGo msg)
    {
        GameData.Instance.battleGo = msg;
    }

    /// <summary>
    /// Enemy race actions are dropped when no BattleManager exists.
    /// </summary>
    public override void OnDispatch(MsgRaceAction msg)
    {
        RaceAction act = msg.RaceAction;

        if (BattleManager.Instance != null)
            BattleManager.Instance.OnEnemyRaceAction(act);
    }
    
    /// <summary>
    /// Applies a finished battle across race zones, collections, items, race state, weekly race,
    /// world tour, tutorial, girl graph, cars, girls and rewards. It then passes the answer to
    /// BattleManager, or for a sub driver to the current battle map. Spot sale and update data come
    /// last, unless the sub-driver path has already returned.
    /// </summary>
    public override void OnDispatch(MsgBattleResultAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        // ScriptManager.Instance is used without a null check here, so it must exist whenever a
        // battle result arrives.
        ScriptManager.Instance.Reset();

        if (msg.HasUserInfo)
            GameData.Instance.CheckLevelupInfo(msg.UserInfo);

        GameData.Instance._battleResult = msg;

        // Save Recieved RaceZone Data For Refill
        GameData.Instance.AddDeltaRaceZoneInfoList(msg.RaceZoneList);

        // The delta list is recorded from the same zone list before the zones are applied.
        GameData.Instance.ApplyRaceZone(msg.RaceZoneList);
        if (msg.HasNewCollections)
            GameData.Instance.ApplyCollectionInfo(msg.NewCollections);
        
        if (msg.ItemInfoCount > 0)
        {
            GameData.Instance.ApplyItemInfo(msg.ItemInfoList);
            GameData.Instance.RehashItemInfo();
        }

        if (msg.HasRace)
        {
            GameData.Instance.ApplyRaceState(msg.Race);
        }
        
        if (msg.HasWraceSet)
            GameData.Instance.ApplyWRaceSet(msg.WraceSet);

        if (msg.HasMyWRaceRec)
        {
            var builder = GameData.Instance.user.ToBuilder();
            builder.SetMyWRaceRec(msg.MyWRaceRec);
            GameData.Instance.user = builder.Build();
        }

        
        if (msg.HasMyWorldTour)
            GameData.Instance.ApplyMyWorldTour(msg.MyWorldTour);

        // UserInfo is read without a presence check. An absent message field returns the protobuf
        // default instance, whose HasCompletion is false, so this step is skipped.
        if (msg.UserInfo.HasCompletion)
        {
            GameData.Instance.ApplyTutorialStep(msg.UserInfo.Completion);
        }

        // For each graph node: update the node state, replace that girl's info, then raise the
        // girl event, so listeners fire once per node. An absent patch is the default instance
        // with zero nodes, and the loop simply does not run.
        for (int i = 0; i < msg.GgraphPatch.GnodeCount; i++)
        {
            var node = msg.GgraphPatch.GetGnode(i);
            GameData.Instance.UpdateGraphNode(node.GirlInfo.Girlid, node.State);
            GameData.Instance.SetMyGirlInfo(node.GirlInfo);
            GameEvent.Instance.onGirldataChange();
        }
        if(msg.HasDateZone)
            GameData.Instance.ApplyDateZone(msg.DateZone);

        // A car info that lacks a car id is ignored.
        if (msg.HasMyCarInfo && msg.MyCarInfo.HasCarid)
            GameData.Instance.ApplyCarInfo(msg.MyCarInfo);
        
        // All updated girls are stored first, then a single girl event is raised for the batch.
        for (int i = 0; i < msg.UpdateGirlInfoCount; i += 1)
        {
            GameData.Instance.SetMyGirlInfo(msg.GetUpdateGirlInfo(i));
        }
        if (msg.UpdateGirlInfoCount > 0)
        {
            GameEvent.Instance.onGirldataChange();
        }
        
        if (msg.GirlItemInfoCount > 0)
        {
            // Passes -1 as the girl id here, whereas the item-use path passes the receiving girl's
            // id.
            GameData.Instance.ApplyGirlItemInfo(msg.GirlItemInfoList, -1);
        }

        if (msg.HasUnlockGirlInfo)
        {
            GameData.Instance.SetMyGirlInfo(msg.UnlockGirlInfo);
        }

        if (msg.HasRewardInfo)
            GameData.Instance.ApplyReward(msg.RewardInfo);

        // The battle result is applied only when the answer carries no withdraw field.
        if (!msg.HasWithdraw)
            GameData.Instance.ApplyBattleResult();
        
        if (msg.HasPropertySet)
            GameData.Instance.ApplyProperty(msg.PropertySet);
        
        // For the main driver, BattleManager gets the answer and then listeners are notified, so
        // BattleManager.Instance must exist. For a sub driver, whichever battle map is current is
        // notified and given the answer, and the handler returns there, skipping the spot sale and
        // update data steps below.
        if (!msg.IsSubDriver)
        {
            BattleManager.Instance.OnBattleResultAns(msg);

            // Notify data change
            GameEvent.Instance.onUserdataChange();
        }
        else
        {
            SSBattleMap ssBattleMap = MainsceneUIManager.GetInstance().CurrentScene as SSBattleMap;
            if (ssBattleMap != null)
            {
                GameEvent.Instance.onUserdataChange();
                ssBattleMap.OnBattleResultAns(msg);
                return;
            }
            SSEventRaceBattleMap ssBattleRaceMap = MainsceneUIManager.GetInstance().CurrentScene as SSEventRaceBattleMap;
            if (ssBattleRaceMap != null)
            {
                GameEvent.Instance.onUserdataChange();
                ssBattleRaceMap.OnBattleResultAns(msg);
                return;
            }
        }
        
        // bUseBackupSpot is set before the spot sale list is stored.
        if (msg.SpotSaleCount > 0)
        {
            GameData.Instance.bUseBackupSpot = true;
            GameData.Instance.SetSpotSaleInfo(msg.SpotSaleList);
        }
        
        if (msg.HasUpdateData)
        {
            GameData.Instance.ApplyUpdateData(msg.UpdateData);
        }
    }

    /// <summary>
    /// Applies a race reward: tutorial step, user, unlocked girl, graph patch, race zones, then the
    /// reward. Instant races play the effect now; other races stack the reward for a later effect.
    /// </summary>
    public override void OnDispatch(MsgRaceRewardAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        // The tutorial step is applied before the script reset and before the user info.
        if (msg.UserInfo.HasCompletion)
        {
            GameData.Instance.ApplyTutorialStep(msg.UserInfo.Completion);
        }

        ScriptManager.Instance.Reset();

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
        if (msg.HasUnlockGirlInfo)
        {
            GameData.Instance.ApplyUnlockGirlInfo(msg.UnlockGirlInfo);
        }

        for (int i = 0; i < msg.GgraphPatch.GnodeCount; i++)
        {
            var node = msg.GgraphPatch.GetGnode(i);
            GameData.Instance.UpdateGraphNode(node.GirlInfo.Girlid, node.State);
            GameData.Instance.SetMyGirlInfo(node.GirlInfo);
            GameEvent.Instance.onGirldataChange();
        }
        // Save Recieved RaceZone Data For Refill
        GameData.Instance.AddDeltaRaceZoneInfoList(msg.RaceZoneList);

        GameData.Instance.ApplyRaceZone(msg.RaceZoneList);

		// 엑스트라는 보상 연출...
		if (msg.Race.HasInstantRace) {
				
				// For an instant race, the battle-map refresh runs as the effect's callback, or
				// immediately when no reward came.
				if (msg.HasRewardInfo) {
						GameData.Instance.EffectReward (msg.RewardInfo, (isSkip) => {
								GameEvent.Instance.onBattleMapChange ();
						}, false, false, msg.RewardInfo.ContainerGrade);
						
						GameData.Instance.ApplyReward (msg.RewardInfo);
				}
                else
                {
                    GameEvent.Instance.onBattleMapChange();
                }
				
		} else {
				// For a race that is not instant, the reward is stacked for a later effect and
				// applied, and the battle map refreshes right away.
				if (msg.HasRewardInfo) {
						GameData.Instance.StackRewardForEffect (msg.RewardInfo);
						GameData.Instance.ApplyReward (msg.RewardInfo);
				}

				GameEvent.Instance.onBattleMapChange();
		}

        if (msg.HasUserInfo || msg.HasRewardInfo)
        {
            // Notify data change
            GameEvent.Instance.onUserdataChange();
        }
    }

    /// <summary>
    /// Handles a weekly race reward. It clears the stored results, applies the data, and passes the
    /// answer to the weekly race scene when that scene is current.
    /// </summary>
    public override void OnDispatch(MsgWRaceRewardAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        // 정상적인 패킷이면 결과는 받았던걸로 취급
        var builder = GameData.Instance.user.ToBuilder();
        // Both result fields are cleared before anything else, even if the rest of the answer is
        // empty.
        builder.ClearWraceResult();
        builder.ClearMyWRaceResult();

        GameData.Instance.user = builder.Build();

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
        if (msg.HasUnlockGirlInfo)
        {
            GameData.Instance.ApplyUnlockGirlInfo(msg.UnlockGirlInfo);
        }

        for (int i = 0; i < msg.GgraphPatch.GnodeCount; i++)
        {
            var node = msg.GgraphPatch.GetGnode(i);
            GameData.Instance.UpdateGraphNode(node.GirlInfo.Girlid, node.State);
            GameData.Instance.SetMyGirlInfo(node.GirlInfo);
            GameEvent.Instance.onGirldataChange();
        }

        // Both branches raise the user-data event; only the reward branch stacks and applies a
        // reward first.
        if (msg.HasRewardInfo)
        {
            GameData.Instance.StackRewardForEffect(msg.RewardInfo);
            GameData.Instance.ApplyReward(msg.RewardInfo);
            GameEvent.Instance.onUserdataChange();
        }
        else
        {
            // Notify data change
            GameEvent.Instance.onUserdataChange();
        }
        
        // MainsceneUIManager must exist at this point, and the answer is forwarded only when the
        // current scene is an SSWeeklyRace.
        var scene = MainsceneUIManager.GetInstance().CurrentScene;
        if (scene != null)
        {
            if (scene is SSWeeklyRace)
            {
                (scene as SSWeeklyRace).OnWRaceRewardAns(msg);
            }
        }
    }

    /// <summary>
    /// The match answer is stored on GameData before branching, so the callback and later code can
    /// read matchAns whatever the result.
    /// </summary>
    public override void OnDispatch(MsgBattleMatchAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

        GameData.Instance.matchAns = msg;
        // Result 1 is the success value here and triggers the match callback; any other value goes
        // to common error handling.
        if (msg.Result == 1)
        {
            GameEvent.battleMatchAnsCallback(msg);
        }
        else
        {
            CommonFunction.MsgCommonErrorHandling(msg.Result);
        }

        if (msg.HasUserInfo)
        {
            // Notify data change
            GameEvent.Instance.onUserdataChange();
        }
    }

    /// <summary>
    /// The result is stored before the callback runs, so subscribers can read matchResult.
    /// </summary>
    public override void OnDispatch(MsgBattleMatchResult msg)
    {
        GameData.Instance.matchResult = msg;

        GameEvent.battleMatchResultCallback(msg);
    }

    /// <summary>
    /// Cmd 1 is the only command handled; any other value is ignored.
    /// </summary>
    public override void OnDispatch(MsgOpenWorldTourReq msg)
    {
        if (msg.Cmd == 1)
        {
            // 닫고 들어가면 월드투어ui클릭으로 닫음 (비동기식) 콜백때는 이미 메인씬일수 있다.
            MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.WORLD_RACE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
        }
    }
    
    /// <summary>
    /// Handles a world tour reward. It clears the stored results, applies user, unlock, graph and
    /// reward, then closes the reward popup.
    /// </summary>
    public override void OnDispatch(MsgWorldTourRewardAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        // 정상적인 패킷이면 결과는 받았던걸로 취급
        var builder = GameData.Instance.user.ToBuilder();
        builder.ClearWorldTourResult();
        builder.ClearMyWorldTourResult();

        GameData.Instance.user = builder.Build();

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
        if (msg.HasUnlockGirlInfo)
        {
            GameData.Instance.ApplyUnlockGirlInfo(msg.UnlockGirlInfo);
        }

        for (int i = 0; i < msg.GgraphPatch.GnodeCount; i++)
        {
            var node = msg.GgraphPatch.GetGnode(i);
            GameData.Instance.UpdateGraphNode(node.GirlInfo.Girlid, node.State);
            GameData.Instance.SetMyGirlInfo(node.GirlInfo);
            GameEvent.Instance.onGirldataChange();
        }

        if (msg.HasRewardInfo)
        {
            // The effect callback is empty, and the fourth argument is true, whereas the
            // battle-side calls pass false.
            GameData.Instance.EffectReward(msg.RewardInfo, (isSkip) =>
            {
            }, false, true, msg.RewardInfo.ContainerGrade);

            GameData.Instance.ApplyReward(msg.RewardInfo);

            // Notify data change
            GameEvent.Instance.onUserdataChange();
        }
        else
        {
            // Notify data change
            GameEvent.Instance.onUserdataChange();
        }

        PopupManager.GetInstance().CloseWorldTourRewardPopup();
    }

    /// <summary>
    /// Applies tour and user info, closes the loading dialog, then leaves the current sub-scene
    /// with a black fade.
    /// </summary>
    public override void OnDispatch(MsgStopMatchAns msg)
    {
        if (msg.HasMyWorldTour)
            GameData.Instance.ApplyMyWorldTour(msg.MyWorldTour);
        if (msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
            GameEvent.Instance.onUserdataChange();
        }
        
        
        LoadingDialog.Instance.EndLoad();

        MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
    }

    /// <summary>
    /// Stores the world tour state and any result that came with it, then opens the world race
    /// sub-scene.
    /// </summary>
    public override void OnDispatch(MsgOpenWorldTourAns msg)
    {
        if (msg.HasWorldTour)
            GameData.Instance.user = GameData.Instance.user.ToBuilder().SetWorldTour(msg.WorldTour).Build();
        if (msg.HasMyWorldTour)
            GameData.Instance.ApplyMyWorldTour(msg.MyWorldTour);
        
        // 결과를 받아왔으면 메모에 결과를 저장
        if (msg.HasMyWorldTourResult)
        {
            // Both result fields are written when the my-result flag is set. WorldTourResult is
            // taken from the message without its own presence check.
            GameData.Instance.user = GameData.Instance.user.ToBuilder().SetWorldTourResult(msg.WorldTourResult).Build();
            GameData.Instance.user = GameData.Instance.user.ToBuilder().SetMyWorldTourResult(msg.MyWorldTourResult).Build();
        }

        LoadingDialog.Instance.EndLoad();
        UXAudio.OnGo();

        MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.WORLD_RACE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
    }

    /// <summary>
    /// Handles a battle clear: race zones, user, unlocked girl, car, girls, graph, property and
    /// reward are applied. The battle map is then refreshed, and an active battle map is given the
    /// answer.
    /// </summary>
    public override void OnDispatch(MsgBattleClearAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        GameData.Instance.AddDeltaRaceZoneInfoList(msg.RaceZoneList);
        GameData.Instance.ApplyRaceZone(msg.RaceZoneList);
        // The script reset comes after the race zones are applied and before any girl data.
        ScriptManager.Instance.Reset();

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
        if (msg.HasUnlockGirlInfo)
        {
            GameData.Instance.ApplyUnlockGirlInfo(msg.UnlockGirlInfo);
        }
		
        if (msg.HasMyCarInfo)
            GameData.Instance.ApplyCarInfo(msg.MyCarInfo);

        // Raises one girl event per updated girl, unlike the battle result path, which raises one
        // for the whole batch.
        for (int i = 0; i < msg.UpdateGirlInfoCount; i += 1)
        {
            GameData.Instance.SetMyGirlInfo(msg.GetUpdateGirlInfo(i));
            GameEvent.Instance.onGirldataChange();
        }

        for (int i = 0; i < msg.GgraphPatch.GnodeCount; i++)
        {
            var node = msg.GgraphPatch.GetGnode(i);
            GameData.Instance.UpdateGraphNode(node.GirlInfo.Girlid, node.State);
            GameData.Instance.SetMyGirlInfo(node.GirlInfo);
            GameEvent.Instance.onGirldataChange();
        }

        if (msg.HasPropertySet)
            GameData.Instance.ApplyProperty(msg.PropertySet);

        if (msg.HasRewardInfo)
            GameData.Instance.ApplyReward(msg.RewardInfo);
     
        if (msg.HasUserInfo || msg.HasRewardInfo)
        {
            // Notify data change
            GameEvent.Instance.onUserdataChange();
        }

        GameEvent.Instance.onBattleMapChange();

		var bateleMap = MainsceneUIManager.GetInstance().GetSubScene(SUB_SCENES.BATTLE_MAP) as SSBattleMap;
		// Only an active battle map object receives the answer.
		if (bateleMap != null && bateleMap.gameObject.activeSelf)
		{
				bateleMap.OnBattleClearAns(msg);
		}
    }

    /// <summary>
    /// Records and applies the race zones of a newly created battle, then refreshes user data and
    /// the battle map.
    /// </summary>
    public override void OnDispatch(MsgCreateBattleAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        GameData.Instance.AddDeltaRaceZoneInfoList(msg.RaceZoneList);
        GameData.Instance.ApplyRaceZone(msg.RaceZoneList);

        // Notify data change
        GameEvent.Instance.onUserdataChange();
        GameEvent.Instance.onBattleMapChange();
    }

	/// <summary>
	/// Stores weekly race info. The weekly race sub-scene reloads its data after the set and the
	/// record are both in GameData.
	/// </summary>
	public override void OnDispatch(MsgGetWRaceInfoAns msg)
	{
		LoadingDialog.Instance.EndLoad();
		
		if (msg.HasWraceSet)
			GameData.Instance.ApplyWRaceSet(msg.WraceSet);

		if (msg.HasMyWRaceRec)
		{
			var builder = GameData.Instance.user.ToBuilder();
			builder.SetMyWRaceRec(msg.MyWRaceRec);
			GameData.Instance.user = builder.Build();
		}
        
		SSWeeklyRace ssWeeklyRace = MainsceneUIManager.GetInstance().GetSubScene(SUB_SCENES.WEEKLY_RACE) as SSWeeklyRace;
		if (ssWeeklyRace != null) {
            ssWeeklyRace.SetData();
			
		}
	}
    /// <summary>
    /// Follows the same record-then-apply path for race zones as battle creation, followed by both
    /// refresh events.
    /// </summary>
    public override void OnDispatch(MsgUpdateRaceZoneAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        GameData.Instance.AddDeltaRaceZoneInfoList(msg.RaceZoneList);
        GameData.Instance.ApplyRaceZone(msg.RaceZoneList);

        // Notify data change
        GameEvent.Instance.onUserdataChange();
        GameEvent.Instance.onBattleMapChange();
    }

    /// <summary>
    /// The date map sub-scene is looked up first but given the answer only after all data and
    /// events are applied.
    /// </summary>
    public override void OnDispatch(MsgDateProposeAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        SSDateMap dateSS = MainsceneUIManager.GetInstance().GetSubScene(SUB_SCENES.DATE_MAP) as SSDateMap;

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

        if (msg.ItemInfoCount > 0)
        {
            GameData.Instance.ApplyItemInfo(msg.ItemInfoList);
            GameData.Instance.RehashItemInfo();
        }
        
        if (msg.HasGirlInfo)
        {
            GameData.Instance.SetMyGirlInfo(msg.GirlInfo);
            GameEvent.Instance.onGirldataChange();
        }
        
		// Notify data change
		GameEvent.Instance.onUserdataChange();

        if (dateSS != null)
        {
            dateSS.OnDateProposeAns(msg);
        }
    }

    /// <summary>
    /// Starts a date. A running script is reset first, user info is applied without a presence
    /// check, items are merged, and the date map sub-scene takes over with the answer.
    /// </summary>
    public override void OnDispatch(MsgDateStartAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        // The reset is done only while a script is running.
        if (ScriptManager.Instance.IsProcessing)
        {
            ScriptManager.Instance.Reset();
        }

        GameData.Instance.ApplyUserInfo(msg.UserInfo);
        if(msg.ItemInfoCount > 0)
        {
            GameData.Instance.ApplyItemInfo(msg.ItemInfoList);
            GameData.Instance.RehashItemInfo();
        }

        // Notify data change
        GameEvent.Instance.onUserdataChange();

        GameData.Instance.mainGreetingOn = true;

        // 데이트 신청 응답에 의한 데이트 시작. 신청 realtion 확인 후 타이밍 조정, datemap ui 에서 실행.
        SSDateMap dateSS = MainsceneUIManager.GetInstance().GetSubScene(SUB_SCENES.DATE_MAP) as SSDateMap;
        if (dateSS != null)
        {
            dateSS.OnDateStartAns(msg);
        }
    }

    /// <summary>
    /// Loads a script. The top currency bar is hidden when the state asks for it or when a battle
    /// map is current, and then the script and its state go to ScriptManager.
    /// </summary>
    public override void OnDispatch(MsgLoadScript msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (MainsceneUIManager.GetInstance() != null)
        {
            // All three checks must pass to hide the bar: state present, flag present, and flag
            // true.
            if (msg.HasState && msg.State.HasHideTopBar && msg.State.HideTopBar)
            {
                MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(false);
            }

            switch (MainsceneUIManager.GetInstance().GetCurrentSubSceneType())
            {
                // On either battle map the bar is hidden whatever the state says, and touch
                // swallowing is switched on.
                case SUB_SCENES.BATTLE_MAP:
                case SUB_SCENES.EVENT_RACE_BATTLE_MAP:
                    MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(false);

                    if (ScriptManager.Instance != null)
                    {
                        ScriptManager.Instance.SetSwallowTouch(true);
                    }
                    break;
            }
        }

        // ScriptManager.Instance is used without a check, so it must exist even when the main UI
        // is absent.
        ScriptManager.Instance.OnMsgLoadScript(msg.Script, msg.State);
    }

    /// <summary>
    /// Handles script progress: a level-up check on the user info, then race presets, then
    /// ScriptManager receives the whole answer.
    /// </summary>
    public override void OnDispatch(MsgScriptProgressAns msg)
    {
        LoadingDialog.Instance.EndLoad();
        if (msg.HasUserInfo)
            GameData.Instance.CheckLevelupInfo(msg.UserInfo);
        if (msg.HasRacePresetSet)
        {
            GameData.Instance.ApplyRacePresetSet(msg.RacePresetSet);
        }

        ScriptManager.Instance.OnMsgScriptProgressAns(msg);
    }

    /// <summary>
    /// Finishes a date. The progress backup is cleared, then girls, user, memories, date zone, girl
    /// info, graph, collections, property and update data are applied, one user-data event fires,
    /// and the date map shows the result.
    /// </summary>
    public override void OnDispatch(MsgDateResultAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        //성공적으로 응답을 받았으니 백업에 들어갔던 내용을 지워준다
        ScriptManager.Instance.ResetProgressAnsBackup();

        // The level-up check runs before ApplyUserInfo, the same order as in the script progress
        // path.
        if (msg.HasUserInfo)
            GameData.Instance.CheckLevelupInfo(msg.UserInfo);

        int deltaFamiliarity = 0;

        for (int i = 0; i < msg.UpdateGirlInfoCount; i += 1)
        {
            GameData.Instance.SetMyGirlInfo(msg.GetUpdateGirlInfo(i));
            GameEvent.Instance.onGirldataChange();
        }

        if(msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

		if(msg.HasGirlMemorySet) {
			GameData.Instance.ApplyGirlMemory(msg.GirlMemorySet);
			GameEvent.onGirlMemoryChange();
		}
		
        if (msg.HasDateZone)
        {
            GameData.Instance.ApplyDateZone(msg.DateZone);
        }

        // Girl writes happen in a fixed order: the updated list, then GirlInfo, then the graph
        // nodes. For a girl id that appears in several of them, the graph node's copy is written
        // last.
        if (msg.HasGirlInfo)
        {
            MyGirlInfo info = GameData.Instance.GetMyGirlInfo(msg.GirlInfo.Girlid);
            deltaFamiliarity = msg.GirlInfo.Familiarity - (info == null ? 0 : info.Familiarity);
            GameData.Instance.SetMyGirlInfo(msg.GirlInfo);
            GameEvent.Instance.onGirldataChange();
        }

        for (int i = 0; i < msg.GgraphPatch.GnodeCount; i++)
        {
            var node = msg.GgraphPatch.GetGnode(i);
            GameData.Instance.UpdateGraphNode(node.GirlInfo.Girlid, node.State);
            GameData.Instance.SetMyGirlInfo(node.GirlInfo);
            GameEvent.Instance.onGirldataChange();
        }

        if (msg.HasNewCollections)
            GameData.Instance.ApplyCollectionInfo(msg.NewCollections);
        
        if (msg.HasPropertySet)
            GameData.Instance.ApplyProperty(msg.PropertySet);
        
		if (msg.HasUpdateData)
		{
			GameData.Instance.ApplyUpdateData(msg.UpdateData);
		}
		
		// Notify data change
		GameEvent.Instance.onUserdataChange();

        SSDateMap dateSS = MainsceneUIManager.GetInstance().GetSubScene(SUB_SCENES.DATE_MAP) as SSDateMap;
        
        if (dateSS != null)
        {
            // The date map receives the result only after the user-data event has fired.
            dateSS.DateResult(msg);
        }
    }

	/// <summary>
	/// Handles a cheat command answer. It applies memories and mail boxes, logs in again after
	/// INITDB or FORGETGIRL, and reports the answer together with its command string. It then
	/// merges one car, items, memories, zones, update data and girl items when present.
	/// </summary>
	public override void OnDispatch(MsgCheatAns msg)
	{
		LoadingDialog.Instance.EndLoad();

        if (msg.HasGirlMemorySet) {
			GameData.Instance.ApplyGirlMemory(msg.GirlMemorySet);
			GameEvent.onGirlMemoryChange();
		}
        
        if (msg.HasMailBox || msg.HasSocialBox)
        {
            GameData.Instance.ApplyMailBox(msg.HasMailBox ? msg.MailBox : null,
                msg.HasSocialBox ? msg.SocialBox : null);
            GameEvent.onMailBoxChange();
        }

		// After INITDB or FORGETGIRL, a new login is sent and a network loading dialog is started
		// whose timeout disconnects. User info from this answer is not applied in that case.
		if (msg.Cmd.Equals("INITDB") || msg.Cmd.Equals("FORGETGIRL"))
		{
			// db 초기화후 재 로그인.
			Session.Instance.SendLogin();
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, () =>
			{
				Session.Instance.Disconnect();
			});
		} else if (msg.HasUserInfo)
		{
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
            GameEvent.Instance.onUserdataChange();
		}
        
        // Reported as success together with the command string, whatever Result holds.
        GameEvent.Instance.onNetworkReqAnswer(Session.Instance._.GetMsgId(msg), (int) Result.E_SUCCESS, msg.Cmd);

		// INITDB의 경우. 재접속후 원하는 씬으로 이동하도록 해야함.
		if (msg.Cmd.Equals("INITDB")) {
			// INITDB also clears the client data and switches to the empty sub-scene without a
			// transition.
			GameData.Instance.ResetClientData();
			MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.EMPTY, SubSceneUIManager.SCENE_TRANSITION_TYPE.NONE);
		}


        // FASTFUEL 에 대한 처리
        // "아이템" 두개의 정보가 유저데이터에 적용되므로 id 를 찾아서 교체
        if (msg.CarInfoCount > 0)
        {
            // Only the first car in the answer is merged, into the stored car with the same id. If
            // no stored car matches, the car list is rebuilt unchanged and the user-data event
            // still fires.
            var carArray = GameData.Instance.user.Cars.ToBuilder();

            var new_car = msg.GetCarInfo(0);
            var new_car_builder = new_car.ToBuilder();
            for (int i = 0; i < carArray.CarInfoCount; i++)
            {
                CarInfo old_car = carArray.GetCarInfo(i);
                if (old_car.Carid == new_car.Carid)
                {
                    // MergeFrom copies only fields that are set on the source. With the car effect
                    // cleared, the stored car's effect is left as it was.
                    new_car = new_car.ToBuilder().ClearCarEffect().Build(); // 차에 대한 효과는 packedstar 에 적용하지 않기 때문에 null 로 보내줌,,,
                    carArray.SetCarInfo(i, old_car.ToBuilder().MergeFrom(new_car));
                    break;
                }
            }
            GameData.Instance.user = GameData.Instance.user.ToBuilder().SetCars(carArray.Build()).Build();
            GameEvent.Instance.onUserdataChange();
        }
        // Items, memories, race zones, update data and girl items follow, each applied only when
        // present.
        if (msg.ItemInfoCount > 0)
        {
            GameData.Instance.ApplyItemInfo(msg.ItemInfoList);
            GameData.Instance.RehashItemInfo();
            GameEvent.Instance.onUserdataChange();
        }
        
		if(msg.HasGirlMemorySet) {
			GameData.Instance.ApplyGirlMemory(msg.GirlMemorySet);
			GameEvent.onGirlMemoryChange();
		}
		if(msg.RaceZoneCount > 0)
		{
			GameData.Instance.ApplyRaceZone(msg.RaceZoneList);
		}
		if (msg.HasUpdateData) {
			GameData.Instance.ApplyUpdateData (msg.UpdateData);
		}

        //LTS
        if (msg.GirlItemInfoCount > 0)
        {
            GameData.Instance.ApplyGirlItemInfo(msg.GirlItemInfoList, -1);
            GameEvent.Instance.onGirldataChange();
        }
    }

	/// <summary>
	/// Updates girls and the girl graph with one girl event per entry, applies girl items, then
	/// raises the user-data event once.
	/// </summary>
	public override void OnDispatch(MsgUpdateMyGirlInfoAns msg)
	{
		LoadingDialog.Instance.EndLoad();

		for (int i = 0; i < msg.UpdateGirlInfoCount; i += 1)
		{
			GameData.Instance.SetMyGirlInfo(msg.GetUpdateGirlInfo(i));
			GameEvent.Instance.onGirldataChange();
		}

		for (int i = 0; i < msg.GgraphPatch.GnodeCount; i++)
		{
			var node = msg.GgraphPatch.GetGnode(i);
			GameData.Instance.UpdateGraphNode(node.GirlInfo.Girlid, node.State);
            GameData.Instance.SetMyGirlInfo(node.GirlInfo);
			GameEvent.Instance.onGirldataChange();
		}
        //LTS
        if (msg.GirlItemInfoCount > 0)
        {
            GameData.Instance.ApplyGirlItemInfo(msg.GirlItemInfoList, -1);
        }
        GameEvent.Instance.onUserdataChange();
	}

	/// <summary>
	/// Updates memories: optional user info, the memory set, and the updated girls with a single
	/// girl event, then the memory and user-data events.
	/// </summary>
	public override void OnDispatch(MsgUpdateGirlMemoryAns msg)
	{
		LoadingDialog.Instance.EndLoad();

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

		GameData.Instance.ApplyGirlMemory(msg.GirlMemorySet);

		for (int i = 0; i < msg.UpdateGirlInfoCount; i += 1)
		{
			GameData.Instance.SetMyGirlInfo(msg.GetUpdateGirlInfo(i));
		}

		if (msg.UpdateGirlInfoCount > 0)
		{
			GameEvent.Instance.onGirldataChange();
		}

		GameEvent.onGirlMemoryChange();
		
        GameEvent.Instance.onUserdataChange();
    }

	/// <summary>
	/// Claims a memory reward. It applies the memory set and user info, plays the effect for the
	/// returned items, merges them, rehashes, then raises the memory and user-data events.
	/// </summary>
	public override void OnDispatch(MsgGetGirlMemoryRewardAns msg)
	{
		LoadingDialog.Instance.EndLoad();

        GameData.Instance.ApplyGirlMemory(msg.GirlMemorySet);

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

        if (msg.ItemInfoList != null)
        {
            // Passes a fixed 1 as the container grade argument, because this answer has no reward
            // info to take a grade from.
            GameData.Instance.EffectReward(msg.ItemInfoList, (isSkip) =>
            {

            }, false, true, 1);
        }
        GameData.Instance.ApplyItemInfo(msg.ItemInfoList);

        GameData.Instance.RehashItemInfo();

        GameEvent.onGirlMemoryChange();
        GameEvent.Instance.onUserdataChange();
	}

    // 선물주기
    public override void OnDispatch(MsgGiftPartsAns msg)
    {
        // Handles a gift: merges the returned items, notifies listeners, then reports success with
        // the first item's type id as text.
        LoadingDialog.Instance.EndLoad();
        

        GameData.Instance.ApplyItemInfo(msg.ItemInfoList);
        GameData.Instance.RehashItemInfo();

        GameEvent.Instance.onUserdataChange();
        

        // An empty string is sent when the answer has no items. The value is the item type, not
        // the item id.
        string itemId = msg.ItemInfoCount > 0 ? msg.GetItemInfo(0).Itemtype.ToString() : string.Empty;
        GameEvent.Instance.onNetworkReqAnswer(Session.Instance._.GetMsgId(msg), (int)Result.E_SUCCESS, itemId);
    }
    // (여복) 자동차를조사
    public override void OnDispatch(MsgInvestigateGirlAns msg)
    {
        // First resets every owned girl's location to 0, raising a girl event for each, then
        // stores the investigated girl from the answer. After this, only that girl can hold a
        // location taken from this answer.
        LoadingDialog.Instance.EndLoad();

        int len = GameData.Instance.user.MyGirls.MyGirlInfoCount;
        for (int i = 0; i < len; i++)
        {
            MyGirlInfo prevGirl = GameData.Instance.user.MyGirls.GetMyGirlInfo(i);
            // Builds a copy of the stored girl with only the location changed.
            GameData.Instance.SetMyGirlInfo(MyGirlInfo.CreateBuilder().MergeFrom(prevGirl).SetLocation(0).Build());
            GameEvent.Instance.onGirldataChange();
        }
        GameData.Instance.SetMyGirlInfo(msg.GirlInfo);

        GameEvent.Instance.onGirldataChange();

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

        GameEvent.Instance.onUserdataChange();
    }

    /// <summary>
    /// Sells one car, or several, on success. The cars are removed together with the items equipped
    /// on them, then user info and race presets are applied and items rehashed. A failed result
    /// only closes the loading dialog.
    /// </summary>
    public override void OnDispatch(MsgSellCarAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.Result != (int)Result.E_SUCCESS)
            return;

        Cars.Builder c_builder = GameData.Instance.user.Cars.ToBuilder();

        if (msg.HasCarInfo)
        {
            // Removes the first stored car whose id matches, then stops looking.
            for (int i = 0; i < c_builder.CarInfoCount; i++)
            {
                if (c_builder.GetCarInfo(i).Carid.CompareTo(msg.CarInfo.Carid) == 0)
                {
                    c_builder.CarInfoList.Remove(c_builder.GetCarInfo(i));
                    break;
                }
            }

            Items.Builder i_builder = GameData.Instance.user.Items.ToBuilder();

            // The index moves forward only when nothing is removed, because a removal shifts the
            // next item into slot i. For car 5 and items [A on 5, B on 5, C on 2]: i=0 removes A,
            // i=0 removes B, i=0 keeps C and moves to 1, and the loop ends.
            for(int i = 0;i < i_builder.ItemInfoCount; /* nop */)
            {
                if (i_builder.GetItemInfo(i).Equipcarid.CompareTo(msg.CarInfo.Carid) == 0)
                {
                    i_builder.ItemInfoList.Remove(i_builder.GetItemInfo(i));
                }
                else
                {
                    ++i;
                }
            }

            // Cars and items are written back in a single rebuild of user.
            GameData.Instance.user = GameData.Instance.user.ToBuilder().SetCars(c_builder.Build()).SetItems(i_builder.Build()).Build();
        }
        else if (msg.MultiCarInfoCount > 0)
        {
            // For each sold car, the first stored car with the same id is removed.
            for (int i = 0; i < msg.MultiCarInfoCount; i++)
            {
                for (int j = 0; j < c_builder.CarInfoCount; j++)
                {
                    if (c_builder.GetCarInfo(j).Carid.CompareTo(msg.MultiCarInfoList[i].Carid) == 0)
                    {
                        c_builder.CarInfoList.Remove(c_builder.GetCarInfo(j));
                        break;
                    }
                }
            }

            Items.Builder i_builder = GameData.Instance.user.Items.ToBuilder();

            for (int i = 0; i < msg.MultiCarInfoCount; i++)
            {
                for (int j = 0; j < i_builder.ItemInfoCount; /* nop */)
                {
                    // In the multi-car path only parts items are removed. Any other item keeps its
                    // place even when its equip car id matches.
                    if (GameData.Instance.GetIsPartsItem(i_builder.GetItemInfo(j)) == false)
                    {
                        ++j;
                        continue;
                    }
                    if (i_builder.GetItemInfo(j).Equipcarid.CompareTo(msg.MultiCarInfoList[i].Carid) == 0)
                    {
                        i_builder.ItemInfoList.Remove(i_builder.GetItemInfo(j));
                    }
                    else
                    {
                        ++j;
                    }
                }
            }

            GameData.Instance.user = GameData.Instance.user.ToBuilder().SetCars(c_builder.Build()).SetItems(i_builder.Build()).Build();

        }

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

        if (msg.HasRacePresetSet)
            GameData.Instance.ApplyRacePresetSet(msg.RacePresetSet);

        // The rehash covers both branches and runs after user info and presets are applied.
        GameData.Instance.RehashItemInfo();

        // Notify data change
		GameEvent.Instance.onUserdataChange();

    }

    /// <summary>
    /// Scraps a car on success. It removes the car and every item equipped on it, copies only the
    /// cash value from the user info, then merges the returned items and rehashes.
    /// </summary>
    public override void OnDispatch(MsgScrapCarAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.Result != (int)Result.E_SUCCESS)
            return;

        Cars.Builder c_builder = GameData.Instance.user.Cars.ToBuilder();
        for (int i = 0; i < c_builder.CarInfoCount; i++)
        {
            if (c_builder.GetCarInfo(i).Carid.CompareTo(msg.CarInfo.Carid) == 0)
            {
                c_builder.CarInfoList.Remove(c_builder.GetCarInfo(i));
                break;
            }
        }

        Items.Builder i_builder = GameData.Instance.user.Items.ToBuilder();
        // Uses the same in-place removal as the sale path: the index advances only when an item is
        // kept.
        for (int i = 0; i < i_builder.ItemInfoCount; /* nop */)
        {
            if (i_builder.GetItemInfo(i).Equipcarid.CompareTo(msg.CarInfo.Carid) == 0)
            {
                i_builder.ItemInfoList.Remove(i_builder.GetItemInfo(i));
            }
            else
            {
                ++i;
            }
        }

        var u_builder = GameData.Instance.user.ToBuilder();
        // Only cash is copied into the stored user info; every other field of the answer's user
        // info is left out.
        if (msg.HasUserInfo && msg.UserInfo.HasCash)
        {
            var u_info_builder = u_builder.UserInfo.ToBuilder();
            u_info_builder.SetCash(msg.UserInfo.Cash);
            u_builder.SetUserInfo(u_info_builder.Build());
        }

        u_builder.SetCars(c_builder.Build());
        u_builder.SetItems(i_builder.Build());
        GameData.Instance.user = u_builder.Build();

        // The returned items are merged after user has been rebuilt, so they land on the already
        // reduced item list.
        GameData.Instance.ApplyItemInfo(msg.ItemInfoList);
        GameData.Instance.RehashItemInfo();

        // Notify data change
		GameEvent.Instance.onUserdataChange();
    }

    /// <summary>
    /// Changes the current car. The old passenger girl is captured before anything is applied, so
    /// the event can pass both the answer and the previous value to listeners.
    /// </summary>
    public override void OnDispatch(MsgSetCurrentCarAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        // Uses -1 when no user is loaded. The value is read even for a failed answer, which then
        // returns without raising any event.
        int oldPassengerGirl = (GameData.Instance.user != null) ? GameData.Instance.user.UserInfo.PassengerGirl : -1;

        if (msg.Result != (int)Result.E_SUCCESS)
            return;

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
        
        for (int i = 0; i < msg.CarInfoCount; i++)
        {
            // Every car in the answer is stored, not just the first.
            GameData.Instance.SetCarInfo(msg.GetCarInfo(i), true);
        }

        // Notify data change
        GameEvent.Instance.onUserdataChange();

        GameEvent.Instance.onSetCurrentCarAns(msg, oldPassengerGirl);
    }

	/// <summary>
	/// Draws a car: on success, the car is stored and items are rehashed before listeners are
	/// notified.
	/// </summary>
	public override void OnDispatch(MsgDrawCarAns msg) {
		LoadingDialog.Instance.EndLoad();

        if (msg.Result != (int)Result.E_SUCCESS)
            return;

        if (msg.HasCarInfo)
        {
            GameData.Instance.SetCarInfo(msg.CarInfo, true);
            GameData.Instance.RehashItemInfo();
        }

		// Notify data change
		GameEvent.Instance.onUserdataChange();
    }

    /// <summary>
    /// The car list is replaced only when it has entries, but the car store refreshes from GameData
    /// either way.
    /// </summary>
    public override void OnDispatch(MsgCarListAns msg)
    {
		LoadingDialog.Instance.EndLoad();

		if (msg.CarInfoCount > 0) {
            GameData.Instance.carList = msg;
		}

        SSCarStore carStore = MainsceneUIManager.GetInstance().GetSubScene(SUB_SCENES.CARSTORE) as SSCarStore;
        if (carStore != null) {
            carStore.SetData();
        }
    }

    /// <summary>
    /// Buys a car, following the same steps as a draw: store the car, rehash on success, then
    /// notify.
    /// </summary>
    public override void OnDispatch(MsgBuyCarAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.Result != (int)Result.E_SUCCESS)
            return;

        if (msg.HasCarInfo)
        {
            GameData.Instance.SetCarInfo(msg.CarInfo, true);
            GameData.Instance.RehashItemInfo();
        }

        // Notify data change
        GameEvent.Instance.onUserdataChange();
    }

    /// <summary>
    /// Asks the player to confirm the cost of a parts slot. On confirm, during the Class tutorial
    /// step the slot opening is simulated locally; otherwise the real slot-open request is sent.
    /// </summary>
    public override void OnDispatch(MsgCarSlotCostAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.Result != (int)Result.E_SUCCESS)
            return;

        string desc;
        // A cash cost selects the gold text; any other cost selects the credit text.
        if (msg.Cost.HasCash)
        {
            desc = GameData.Instance.GetGameText("popup_0005_gold_add_partsslot");
        }
        else
        {
            desc = GameData.Instance.GetGameText("popup_0005_credit_add_partsslot");
        }
        Popup popup = PopupManager.GetInstance().AddMoneyUseConfirmPopup(desc, msg.Cost, (bRet) =>
        {
            if (bRet)
            {
                // During the Class step, no request is sent. The car gets slot number 2 locally
                // through a built answer with Result 1, the expand notice shows, and the tutorial
                // script's callback moves the step to Upgrade and points at the upgrade button.
                if (GameData.Instance.tutorialStep == EnumCompletion.Class)
                {
                    TextTutorialManager.GetInstance().ReleaseTutorial();
                    TextTutorialManager.GetInstance().SetActivMainBar(true);
                    TextTutorialManager.GetInstance().TutorialScriptPlay("Parts_Upgrade_Tutorial_03", 1, () =>
                    {
                        TextTutorialManager.GetInstance().ReleaseTutorial();
                        GameData.Instance.tutorialStep = EnumCompletion.Upgrade;
                        GameData.Instance.tutorialState = 0;

                        // The button is found by hierarchy path, so it must exist under
                        // PartsInfoWindow when the script finishes.
                        GameObject focusObject = GameObject.Find("PartsInfoWindow/UpgradeButton");
                        TextTutorialManager.GetInstance().SetButton(focusObject);
                        TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_ReinforceParts_Title_1"),
                            GameData.Instance.GetContentText("Tutorial_ReinforceParts_Context_1"),
                            GameData.Instance.GetContentText("Tutorial_ReinforceParts_Action_1"),
                            new Vector3(0, 0, 0));

                        TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip, TextTutorialManager.FocusActionType.Scaling,
                            new Vector3(0, 0, 0), focusObject.transform.localPosition);

                        TextTutorialManager.GetInstance().PlayTutorial(1);
                        
                        ScriptManager.Instance.Reset();
                    });

                    var open = MsgCarSlotOpenAns.CreateBuilder().SetCarInfo(msg.CarInfo.ToBuilder().SetSlotNum(2).Build()).SetResult(1).Build();
                    GameData.Instance.SetCarInfo(open.CarInfo, true);

                    if(open.CarInfo.HasSlotNum)
                        PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("parts_slot_expand_complete"), 0.5f);

                    // Notify data change
                    GameEvent.Instance.onUserdataChange();

                }
                else
                {
                    // Outside the tutorial, the request carries the cost and the car, and the
                    // network loading dialog's timeout calls NetworkTimeout.
                    Session.Instance._.Send(MsgCarSlotOpenReq.CreateBuilder().SetCost(msg.Cost).SetCarInfo(msg.CarInfo).Build());
                    LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, () =>
                    {
                        GameData.Instance.NetworkTimeout(false);
                    });
                }
            }
        });

        // The popup is set as its own rollback target. The cast requires AddMoneyUseConfirmPopup
        // to return a MoneyUseConfirmPopup; any other type throws InvalidCastException before
        // TutorialSlotOpenParts is attached.
        popup.targetPopupToRollback = popup;
        MoneyUseConfirmPopup replace = (MoneyUseConfirmPopup)popup;
        replace.openCallback = TutorialSlotOpenParts;
    }   // public override void OnDispatch(MsgCarSlotCostAns msg)

    /// <summary>
    /// Open hook for the slot-cost popup. In the Class step it releases the current tutorial, sets
    /// the tutorial state to 3, and places a scaling finger on the popup's OK button. In any other
    /// step it does nothing.
    /// </summary>
    void TutorialSlotOpenParts(Popup popup)
    {
		if (GameData.Instance.tutorialStep == EnumCompletion.Class)
        {
            TextTutorialManager.GetInstance().ReleaseTutorial();
            GameData.Instance.tutorialState = 3;

            // The button is matched by exact child name under the popup object.
            GameObject focusObject = Utility.FindChildObjectByName(popup.gameObject, "OkButton",Utility.FIND_CHILD_OBJECT_OPTION.EQUAL);
            TextTutorialManager.GetInstance().SetButton(focusObject);
            TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling,
                new Vector3(0, 0, 0), focusObject.transform.localPosition);

            TextTutorialManager.GetInstance().PlayTutorial(1);

        }
    }

    /// <summary>
    /// Opens a slot on success. It applies user and car info, shows the expand notice when the slot
    /// number is set, notifies listeners, and reports the answer with its result.
    /// </summary>
    public override void OnDispatch(MsgCarSlotOpenAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.Result != (int)Result.E_SUCCESS)
            return;

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
        if (msg.HasCarInfo)
        {
            GameData.Instance.SetCarInfo(msg.CarInfo, true);


            if (msg.CarInfo.HasSlotNum)
                PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("parts_slot_expand_complete"), 0.5f);
        }
        

        // Notify data change
        GameEvent.Instance.onUserdataChange();
        GameEvent.Instance.onNetworkReqAnswer(Session.Instance._.GetMsgId(msg), msg.Result);
    }

    /// <summary>
    /// Buys an item. A failure offers to move to the store. A success applies user and car info,
    /// with a notice for a garage or parts slot expansion, then notifies listeners and reports the
    /// result.
    /// </summary>
    public override void OnDispatch(MsgBuyItemAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        // Every result other than success gets the same cash prompt; accepting it opens the store
        // popup on tab 6.
        if (msg.Result != (int)Result.E_SUCCESS)
        {
            PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.NONE, GameData.Instance.GetGameText("buy_cash"), GameData.Instance.GetGameText("popup_common_move"), GameData.Instance.GetGameText("popup_common_cancel"),
                new System.Action<bool>((b) =>
                {
                    if (b)
                    {
                        PopupManager.GetInstance().AddStorePopup(6, false);
                    }
                }));
            return;
        }

            
        if (msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
            // The slot notice appears only when the returned user info carries a garage size.
            if (msg.UserInfo.HasGarageSize)
                PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("slot_expand_complete"), 0.5f);
        }
        if (msg.HasCarInfo)
        {
            GameData.Instance.SetCarInfo(msg.CarInfo, true);
            if (msg.CarInfo.HasSlotNum)
                PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("parts_slot_expand_complete"), 0.5f);
        }

        // Notify data change
        GameEvent.Instance.onUserdataChange();
        GameEvent.Instance.onNetworkReqAnswer(Session.Instance._.GetMsgId(msg), msg.Result);
    }

    /// <summary>
    /// The account id is stored as authUser whatever the result; a failure also shows a plain
    /// popup.
    /// </summary>
    public override void OnDispatch(MsgAuthAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        Session.Instance.authUser = msg.Accountid;

        if (msg.Result != (int)Result.E_SUCCESS)
        {
            PopupManager.GetInstance().AddCommonPopup("auth", CommonPopup.ICONTYPE.NONE, "auth fail", "OK", string.Empty, null);
        }
    }

    /// <summary>
    /// Handles registration. A duplicate id and any other failure each show their own popup. Only a
    /// success persists the auth string and account in PlayerPrefs and sets authUser.
    /// </summary>
    public override void OnDispatch(MsgJoinInAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.Result == (int)Result.E_DUPLICATED_ID)
        {
            PopupManager.GetInstance().AddCommonPopup("auth", CommonPopup.ICONTYPE.NONE, "exist account name", "OK", string.Empty);
        }
        else
        {
            if (msg.Result != (int)Result.E_SUCCESS)
            {
                PopupManager.GetInstance().AddCommonPopup("auth", CommonPopup.ICONTYPE.NONE, "auth fail", "OK", string.Empty);
            }
            else
            {
                PlayerPrefs.SetString("AuthString", msg.AuthString);
                PlayerPrefs.SetString("AuthUser", msg.Accountid);
                Session.Instance.authUser = msg.Accountid;
            }
        }
    }
    /// <summary>
    /// Sign-in writes the auth string and account to PlayerPrefs and sets authUser before the
    /// result is checked, so they are written whatever it is.
    /// </summary>
    public override void OnDispatch(MsgSignInAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        PlayerPrefs.SetString("AuthString", msg.AuthString);
        PlayerPrefs.SetString("AuthUser", msg.Accountid);
        Session.Instance.authUser = msg.Accountid;

        if (msg.Result != (int)Result.E_SUCCESS)
        {
            PopupManager.GetInstance().AddCommonPopup("auth", CommonPopup.ICONTYPE.NONE, "auth fail", "OK", string.Empty);
        }
    }

    /// <summary>
    /// Stores the friend list, pushes its invitation count into the notify info, then passes the
    /// answer to the list and request callbacks and to the open friend screen.
    /// </summary>
    public override void OnDispatch(MsgFriendListAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        GameData.Instance.friendList = msg;
        
        // Applies a NotifyInfo that carries only the invitation count.
        GameData.Instance.ApplyNotifyInfo(NotifyInfo.CreateBuilder().SetInvitationCount(GameData.Instance.friendList.InvitationsCount).Build());
		
		GameEvent.friendListCallback(msg);
		GameEvent.friendRequestCallback(msg);
		if (SSMyFriend.Instance != null)
			SSMyFriend.Instance.OnFriendList(msg);

	}

    /// <summary>
    /// Passes the candidate friends to the shared candidate callback and to the open candidate
    /// screen.
    /// </summary>
    public override void OnDispatch(MsgFriendCandidateListAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        GameEvent.friendCandidateListCallback(msg.FriendsList);
        if (SSFriendCandidate.Instance != null)
            SSFriendCandidate.Instance.OnFriendCandidateList(msg);
    }

    public override void OnDispatch(MsgSearchFriendAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        GameEvent.friendCandidateListCallback(msg.FriendsList);
    }

    public override void OnDispatch(MsgListSocialFriendsAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        GameEvent.friendCandidateListCallback(msg.FriendList);
    }

    public override void OnDispatch(MsgInviteFriendAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        GameEvent.friendSearchRemoveCallback(msg.Friend.UserId, msg.Result);
    }

    /// <summary>
    /// Accepts a friend request. On success the invitation is removed, the friend added, and the
    /// invitation count refreshed. The result then selects either the add and remove callbacks or a
    /// popup saying one of the two friend lists is full.
    /// </summary>
    public override void OnDispatch(MsgAcceptFriendAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.Result == (int)Result.E_SUCCESS)
        {
            MsgFriendListAns.Builder builder = GameData.Instance.friendList.ToBuilder();

            for (int i = 0; i < builder.InvitationsCount; i++)
            {
                // An invitation matches only when both Charid and Sid equal the friend's, and only
                // the first match is removed.
                if (builder.GetInvitations(i).UserId.Charid.CompareTo(msg.Friend.UserId.Charid) == 0)
                {
                    if (builder.GetInvitations(i).UserId.Sid.CompareTo(msg.Friend.UserId.Sid) == 0)
                    {
                        builder.InvitationsList.Remove(builder.GetInvitations(i));
                        break;
                    }
                }
            }
            // The friend is appended even when no invitation matched.
            builder.AddFriends(msg.Friend);
            GameData.Instance.friendList = builder.Build();

            GameData.Instance.ApplyNotifyInfo(NotifyInfo.CreateBuilder().SetInvitationCount(GameData.Instance.friendList.InvitationsCount).Build());
            GameEvent.onFriendChange();
        }

        switch(msg.Result)
        {
            case (int)Result.E_SUCCESS:
                GameEvent.friendListAddCallback(msg.Friend);
                GameEvent.friendRequestRemoveCallback(msg.Friend.UserId);
                break;
            // This result means the player's own friend list is full.
            case (int)Result.E_FRIEND_COUNT_OVER_MY:
                PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.NONE, string.Empty, GameData.Instance.GetGameText("friend_popup_request_over_my_context"), GameData.Instance.GetGameText("popup_common_ok"),
                    new System.Action(() =>
                    {
                    })
                    , Vector3.zero);
                break;
            // This result means the other player's list is full, and the popup text is formatted
            // with that player's Charname.
            case (int)Result.E_FRIEND_COUNT_OVER_YOU:
                PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.NONE, string.Empty, string.Format(GameData.Instance.GetGameText("friend_popup_request_over_you_context"), msg.Friend.Charname), GameData.Instance.GetGameText("popup_common_ok"),
                     new System.Action(() =>
                     {
                     })
                     , Vector3.zero);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Removes the searched user from the search results with the result code and informs the open
    /// candidate screen.
    /// </summary>
    public override void OnDispatch(MsgAddFriendAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        GameEvent.friendSearchRemoveCallback(msg.Friend.UserId, msg.Result);
        if (SSFriendCandidate.Instance != null)
            SSFriendCandidate.Instance.OnAddFriend(msg);
    }

    /// <summary>
    /// Removes the friend from the list callback and informs the open friend screen.
    /// </summary>
    public override void OnDispatch(MsgDelFriendAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        GameEvent.friendListRemoveCallback(msg.Friend.UserId);
        if (SSMyFriend.Instance != null)
            SSMyFriend.Instance.OnDelFriend(msg);
    }

    public override void OnDispatch(MsgDelInvitationAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        GameEvent.friendRequestRemoveCallback(msg.Friend.UserId);
    }

    /// <summary>
    /// Applies user info, resets the point state for that friend through the callback, then
    /// notifies listeners.
    /// </summary>
    public override void OnDispatch(MsgGiveToFriendAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
        }

        GameEvent.friendPointResetCallback(msg.Friend);

        GameEvent.Instance.onUserdataChange();
    }
	/// <summary>
	/// Applies user info when present, then resets the recommended count through the callback using
	/// the result code.
	/// </summary>
	public override void OnDispatch (MsgRecommendFriendAns msg)
	{
		LoadingDialog.Instance.EndLoad();
        if(msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
        }

		GameEvent.friendRecommendedCountResetCallback(msg.Result);
	}

    /// <summary>
    /// Sets the main girl. User info is applied without a presence check, each girl in the answer
    /// is stored with its own event, and the main greeting flag is set.
    /// </summary>
    public override void OnDispatch(MsgSetMainGirlAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        GameData.Instance.ApplyUserInfo(msg.UserInfo);
        for (int i = 0; i < msg.GirlInfoCount; i += 1)
        {
            GameData.Instance.SetMyGirlInfo(msg.GetGirlInfo(i));
            GameEvent.Instance.onGirldataChange();
        }

        GameData.Instance.mainGreetingOn = true;

        GameEvent.Instance.onUserdataChange();
    }

    /// <summary>
    /// Stores the girl and user info from collecting familiarity, then notifies listeners.
    /// </summary>
    public override void OnDispatch(MsgCollectFamiliarityAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.HasGirlInfo)
        {
            GameData.Instance.SetMyGirlInfo(msg.GirlInfo);
            GameEvent.Instance.onGirldataChange();
        }

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

        GameEvent.Instance.onUserdataChange();
    }

    /// <summary>
    /// Resets a girl's cooldown. User and girl info are applied without presence checks.
    /// </summary>
    public override void OnDispatch(MsgResetGirlCooltimeAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        GameData.Instance.ApplyUserInfo(msg.UserInfo);
        GameData.Instance.SetMyGirlInfo(msg.GirlInfo);

        GameEvent.Instance.onGirldataChange();
        GameEvent.Instance.onUserdataChange();
    }

    /// <summary>
    /// Server-pushed girl update: user info, then each girl with its own event.
    /// </summary>
    public override void OnDispatch(MsgNotifyGirlInfo msg)
    {
        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

        for (int i = 0; i < msg.MyGirlInfoCount; i++)
        {
            GameData.Instance.SetMyGirlInfo(msg.GetMyGirlInfo(i));
            GameEvent.Instance.onGirldataChange();
        }

        GameEvent.Instance.onUserdataChange();
    }

    /// <summary>
    /// Shows an exhibit. E_NORMAL shows the exhibit limit notice, and any failure leaves the car
    /// untouched. Every answer, success or not, is reported with its result.
    /// </summary>
    public override void OnDispatch(MsgExhibitCarAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.Result != (int)Result.E_SUCCESS)
        {
            if (msg.Result == (int)Result.E_NORMAL)
            {
                PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("exhibit_limit_notice"), 1.0f);
            }
            GameEvent.Instance.onNetworkReqAnswer(Session.Instance._.GetMsgId(msg), msg.Result, null);
            return;
        }

        GameData.Instance.SetCarInfo(msg.CarInfo, true);
        GameEvent.Instance.onUserdataChange();
        GameEvent.Instance.onNetworkReqAnswer(Session.Instance._.GetMsgId(msg), msg.Result, null);
    }

    /// <summary>
    /// Locks a car. The notice appears only when the car ends up locked. The car is stored only
    /// when present, and the answer is reported only on success.
    /// </summary>
    public override void OnDispatch(MsgLockCarAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.Result == (int)Result.E_SUCCESS)
        {
            if (msg.HasCarInfo)
            {
                if (msg.CarInfo.IsLocked == true)
                {
                    PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("car_lock_notice"), 1.0f);
                }

                GameData.Instance.SetCarInfo(msg.CarInfo, true);
                GameEvent.Instance.onUserdataChange();
            }
            GameEvent.Instance.onNetworkReqAnswer(Session.Instance._.GetMsgId(msg), msg.Result, null);
        }
    }

    /// <summary>
    /// Builds the temp name from the system time, an underscore, a random float between 0 and
    /// float.MaxValue, and ".tmp".
    /// </summary>
    private string GetTempName()
    {
        return (Session.GetSystemTime()) + "_" + UnityEngine.Random.Range(0, float.MaxValue) + ".tmp";
    }

    /// <summary>
    /// True when path resolves to a location under folder. A trailing separator is appended to the
    /// root, so for folder "/data/x" the root is "/data/x/": "/data/x/a.pb" passes and
    /// "/data/xy/a.pb" fails. The comparison is ordinal, so case must match.
    /// </summary>
    private static bool IsInsideFolder(string path, string folder)
    {
        string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
    }

    /// <summary>
    /// Starts a data download. It resets the counters, resolves the final and temp paths, opens the
    /// temp file, marks the data as patched, and records which data is updating on the session.
    /// </summary>
    public override void OnDispatch(MsgStartData msg)
    {
        totalFileSize = msg.Size;
        currentFileSize = 0;

        GameData.Instance.metaDataState = "downloading " + msg.Name;
        fileName = XMLDataLoader.GetFileName(msg.Name + ".pb");
        tmpName = XMLDataLoader.GetFileName(GetTempName());

        // An existing temp file is truncated to zero length; otherwise a new one is created.
        fileStream = new FileStream(tmpName,
            File.Exists(tmpName) ? FileMode.Truncate : FileMode.Create);

        if (fileStream != null)
        {
            GameData.Instance.DataPatched(msg.Name);
        }

        Session.Instance.curUpdatingData = msg.Name;
    }

    /// <summary>
    /// Appends one chunk to the open temp file and updates the progress text. For a total of 2048
    /// bytes, chunks of 512 and 512 bring currentFileSize to 1024, and the text shows 50%.
    /// </summary>
    public override void OnDispatch(MsgData msg)
    {
        byte[] data = msg.Data.ToByteArray();

        currentFileSize += data.Length;

        fileStream.Write(data, 0, data.Length);

        // Integer arithmetic rounds the percentage down: 1000 of 3000 bytes shows 33%.
        GameData.Instance.metaDataState = "downloading " + msg.Name + " " + (100 * currentFileSize / totalFileSize) + "%";

    }

    /// <summary>
    /// Finishes a download. It flushes and closes the stream, then replaces the final file with the
    /// temp file, but only if the final path lies inside the temp file's folder.
    /// </summary>
    public override void OnDispatch(MsgEndData msg)
    {
        fileStream.Flush();
        fileStream.Close();
        string dataFolder = Path.GetDirectoryName(Path.GetFullPath(tmpName));
        // When fileName resolves outside that folder, the temp file is deleted and the status text
        // is left as it was.
        if (!IsInsideFolder(fileName, dataFolder))
        {
            File.Delete(tmpName);
            return;
        }
        // The old file is deleted first because File.Move throws when the destination already
        // exists.
        File.Delete(fileName);
        File.Move(tmpName, fileName);
        GameData.Instance.metaDataState = msg.Name + " download complete!";
    }

    /// <summary>
    /// Ends data patching. A forced update closes the loader, hides the fade, shows an exit popup
    /// and sets the Exit state. Any other result clears the updating name and marks the data as
    /// updated.
    /// </summary>
    public override void OnDispatch(MsgDataPatchEnd msg)
    {
        if (msg.HasPreDeviceSetting)
            GameData.Instance.preDeviceSetting = msg.PreDeviceSetting;

        if (msg.Result == (int)Result.E_FORCED_UPDATE_CLIENT)
        {
            LoadingDialog.Instance.EndLoad();

            // 로딩바을 숨기기 위해 강제로 알파값 0으로 설정
            if (Application.loadedLevelName.Equals("BeginScene"))
            {
                // The fade alpha is reset through the manager of whichever of three scenes is
                // loaded; any other scene skips this step.
                MainsceneUIManager.GetInstance().SetFadeTextureAlpha(0.0f);
            }
            else if (Application.loadedLevelName.Equals("Entry"))
            {
                EntrySceneUIManager.GetInstance().SetFadeTextureAlpha(0.0f);
            }
            else if (Application.loadedLevelName.Equals("Battle"))
            {
                UIManager.GetInstance().SetFadeTextureAlpha(0.0f);
            }

            // The popup's single button opens the update page and then quits the application.
            PopupManager.GetInstance().AddCommonPopup("Update fail", CommonPopup.ICONTYPE.ALERT, "Not latest", "Exit", string.Empty,
                    new System.Action<bool>((bRet) =>
                    {
                        Application.OpenURL("http://update.example");
                        Application.Quit();
                    })
                );
            Session.Instance.curState = Session.SN_State.Exit;
        }
        else
        {
            // An empty curUpdatingData marks that no download is in progress.
            Session.Instance.curUpdatingData = string.Empty;
            Session.Instance.curState = Session.SN_State.DataUpdated;
            Session.lastState = "DataUpdated";
        }
    }

    /// <summary>
    /// Goes to the main stage. Any text tutorial is released, then BeginScene moves to the MAIN
    /// sub-scene with a black fade, and any other scene loads BeginScene behind a gauge loader.
    /// </summary>
    public override void OnDispatch(MsgToMainStage msg)
    {
        // dataupdate가 이루어지고 나서 해당 scene이 사라진다. 이때 처리해줘야하는 버그
        // step 1. dataupdate후 anim을 풀어줌
        if ((TextTutorialManager.GetInstance() != null))
        {
            TextTutorialManager.GetInstance().ReleaseTutorial();
        }

        if((TextTutorialManager.GetInstance() != null))
        {
            TextTutorialManager.GetInstance().ReleaseTutorial();
        }
        
        // Inside BeginScene, only the sub-scene changes and no scene is loaded.
        if (Application.loadedLevelName.Equals("BeginScene"))
        {
            MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MAIN, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
        }
        else
        {
            LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0, null);
            SceneLoader.Instance.LoadScene("BeginScene");
        }
    }

    /// <summary>
    /// Applies the user info after buying coins and notifies listeners.
    /// </summary>
    public override void OnDispatch(MsgBuyCoinAns msg)
    {
        LoadingDialog.Instance.EndLoad();
        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

        // Notify data change
		GameEvent.Instance.onUserdataChange();
    }

    /// <summary>
    /// Applies the user info after buying fuel and notifies listeners.
    /// </summary>
    public override void OnDispatch(MsgBuyFuelAns msg)
    {
        LoadingDialog.Instance.EndLoad();
        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

        // Notify data change
        GameEvent.Instance.onUserdataChange();
    }

    /// <summary>
    /// Forwards the nickname check result to its subscriber unchanged.
    /// </summary>
    public override void OnDispatch(MsgNicknameAvailableCkeckAns msg) {
        LoadingDialog.Instance.EndLoad();

        GameEvent.onNicknameAvailableCkeckAns(msg);
    }

    /// <summary>
    /// Sets the nickname. It applies user info, forwards the answer, and on success records a
    /// tracking event for the Nickname step.
    /// </summary>
    public override void OnDispatch(MsgSetNicknameAns msg) {
        LoadingDialog.Instance.EndLoad();

        if (msg.HasUserInfo) {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
            GameEvent.Instance.onUserdataChange();
        }
        
        GameEvent.onSetNicknameAns(msg);
        
        
        if (msg.Result == (int)Result.E_SUCCESS) {
            GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL_DONE", EnumCompletion.Nickname);
        }
    }

    /// <summary>
    /// Handles the first girl selection. It clears SelectGirl, stores the girl graph, then stores
    /// the selected girl and makes her the main girl on the main screen, applies girl items, and
    /// applies every graph node's girl.
    /// </summary>
    public override void OnDispatch(MsgFirstSelectAns msg) {
        LoadingDialog.Instance.EndLoad();

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

        // SelectGirl is cleared and the graph replaced in a single rebuild, before any girl info
        // is applied.
        var user = GameData.Instance.user.ToBuilder();
        user.ClearSelectGirl();
        user.SetGgraph(msg.Ggraph);
        GameData.Instance.user = user.Build();
		
		if (msg.HasSelectGirl) {
			GameData.Instance.SetMyGirlInfo(msg.SelectGirl);
            GameEvent.Instance.onGirldataChange();
			
            SSMain ssMain = MainsceneUIManager.GetInstance().GetSubScene(SUB_SCENES.MAIN) as SSMain;
            if (ssMain != null) {
                ssMain.SetMainGirl(msg.SelectGirl.Girlid);
            }
        }

        if(msg.GirlItemInfoCount > 0)
        {
            GameData.Instance.ApplyGirlItemInfo(msg.GirlItemInfoList, -1);
        }

        // Each node updates its graph state and its girl, with one event per node. These writes
        // come after the selected girl, so a node for the same girl is written last.
        for (int i = 0; i < msg.Ggraph.GnodeCount; i++)
        {
            var node = msg.Ggraph.GetGnode(i);
            GameData.Instance.UpdateGraphNode(node.GirlInfo.Girlid, node.State);
            GameData.Instance.SetMyGirlInfo(node.GirlInfo);
            GameEvent.Instance.onGirldataChange();
        }
    }

    /// <summary>
    /// Sets a quest state. Every quest for the answer's girl gets the new state, not just the first
    /// match, and the quest set is written back in one rebuild.
    /// </summary>
    public override void OnDispatch(MsgSetQuestStateAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        QuestSet.Builder builder = GameData.Instance.user.QuestSet.ToBuilder();

        for (int i = 0; i < builder.QuestCount; i++)
        {
            if (builder.GetQuest(i).Girlid == msg.QuestInfo.Girlid)
            {
                builder.SetQuest(i, builder.GetQuest(i).ToBuilder().SetState(msg.QuestInfo.State).Build());
            }
        }

        GameData.Instance.user = GameData.Instance.user.ToBuilder().SetQuestSet(builder.Build()).Build();
        GameEvent.Instance.onUserdataChange();
    }

    /// <summary>
    /// Claims a quest reward. The first quest for the girl is removed, user and girl are applied,
    /// and every open popup that has a QuestPopup component is told.
    /// </summary>
    public override void OnDispatch(MsgGetQuestRewardAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        QuestSet.Builder builder = GameData.Instance.user.QuestSet.ToBuilder();

        for (int i = 0; i < builder.QuestCount; i++)
        {
            if (builder.GetQuest(i).Girlid.CompareTo(msg.QuestInfo.Girlid) == 0)
            {
                builder.QuestList.Remove(builder.GetQuest(i));
                break;
            }
        }

        GameData.Instance.user = GameData.Instance.user.ToBuilder().SetQuestSet(builder.Build()).Build();

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

        if (msg.HasGirlInfo)
        {
            GameData.Instance.SetMyGirlInfo(msg.GirlInfo);
            GameEvent.Instance.onGirldataChange();
        }

        GameEvent.Instance.onUserdataChange();

        List<Popup> popList = PopupManager.GetInstance().GetPopupList();
        // Walks the whole popup list and notifies each popup that carries a QuestPopup component.
        foreach (Popup p in popList)
        {
            QuestPopup q = p.GetComponent<QuestPopup>();
            if (q != null)
                q.MsgGetQuestRewardAns();
        }
    }

    public override void OnDispatch(MsgUploadTrackAns msg)
    {
        LoadingDialog.Instance.EndLoad();
    }

    /// <summary>
    /// Passes the downloaded track to the delegate when one is set; otherwise the track is dropped.
    /// </summary>
    public override void OnDispatch(MsgDownloadTrackAns msg)
    {
        LoadingDialog.Instance.EndLoad();
        TrackInfo trackInfo = msg.Track;

        if (TrackData.OnDownloadTrackDelegate != null)
        {
            TrackData.OnDownloadTrackDelegate(trackInfo);
        }
    }

    /// <summary>
    /// Handles a server disconnect. A duplicate connection and a session lock both finish the
    /// tutorial and show a popup; its OK sets nConnectFailCount to 3, disconnects and loads Entry.
    /// A version update sets Quit and quits on OK. Any other result disconnects at once.
    /// </summary>
    public override void OnDispatch(MsgDisconnect msg)
    {
        if (msg.Result == (uint)Result.E_DUPLICATED_CONNECTION)
        {
            // An unfinished tutorial is forced to Complete, its state reset, and the text tutorial
            // released before the popup shows.
            if (GameData.Instance.tutorialStep != EnumCompletion.Complete)
            {
                GameData.Instance.tutorialStep = EnumCompletion.Complete;
                GameData.Instance.tutorialState = 0;

                TextTutorialManager txtTutorialMgr = TextTutorialManager.GetInstance();
                if (txtTutorialMgr != null) txtTutorialMgr.ReleaseTutorial();
            }
            PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.NONE, GameData.Instance.GetGameText(string.Empty), GameData.Instance.GetGameText("connect_fail_duplicate_connection"), GameData.Instance.GetGameText("popup_common_ok"),
                    new System.Action(() =>
                    {
                        Session.Instance.nConnectFailCount = 3;
                        Session.Instance.Disconnect();
                        Application.LoadLevel("Entry");
                    })
                    , Vector3.zero);
        }
        else if (msg.Result == (uint)Result.E_SESSION_LOCK)
        {
            if (GameData.Instance.tutorialStep != EnumCompletion.Complete)
            {
                GameData.Instance.tutorialStep = EnumCompletion.Complete;
                GameData.Instance.tutorialState = 0;

                TextTutorialManager txtTutorialMgr = TextTutorialManager.GetInstance();
                if (txtTutorialMgr != null) txtTutorialMgr.ReleaseTutorial();
            }
            PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.NONE, GameData.Instance.GetGameText(string.Empty), GameData.Instance.GetGameText("disconnect_duplicate_connection"), GameData.Instance.GetGameText("popup_common_ok"),
                    new System.Action(() =>
                    {
                        Session.Instance.nConnectFailCount = 3;
                        Session.Instance.Disconnect();
                        Application.LoadLevel("Entry");
                    })
                    , Vector3.zero);
        }
        else if (msg.Result == (uint)Result.E_VERSION_UPDATE)
        {
            // The Quit state is set before the popup, so it already applies while the popup waits
            // for the player.
            Session.Instance.curState = Session.SN_State.Quit;
            PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.NONE, GameData.Instance.GetGameText(string.Empty), GameData.Instance.GetGameText("server_disconnect"),
                    GameData.Instance.GetGameText("popup_common_ok"),
                    new System.Action(() =>
                    {
                        Application.Quit();
                    })
                    , Vector3.zero);
        }
        else
        {
            Session.Instance.Disconnect();
        }
    }

    public override void OnDispatch(MsgRaceZoneListAns msg)
    {
        LoadingDialog.Instance.EndLoad();
    }
    
    public override void OnDispatch(MsgSelectPassengerAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
            GameEvent.Instance.onUserdataChange();
        }

    }

    /// <summary>
    /// Buys a product. Store popups are closed and the store set applied first. Missing cash or
    /// coin redirects to the matching store tab and ends there. Otherwise user info, reward, store
    /// set, delivery completion and property are applied, and listeners are notified.
    /// </summary>
    public override void OnDispatch(MsgBuyProductAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        PopupManager.GetInstance().CloseNPUPopup();

        StoreResultPopup storeResultPopup = PopupManager.GetInstance().GetPopup<StoreResultPopup>();
        if (storeResultPopup != null)
            PopupManager.GetInstance().RemovePopup(storeResultPopup);

        if (msg.HasStoreSet)
            GameData.Instance.ApplyStoreSet(msg.StoreSet);

        // For missing cash, an open store jumps to the cash purchase tab, or the store opens on
        // it. The handler then returns with only the store set applied.
        if (msg.Result == (int)Result.E_INSUFFICIENT_CASH)
        {
            PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.NONE, GameData.Instance.GetGameText("buy_cash"), GameData.Instance.GetGameText("popup_common_move"),
                                GameData.Instance.GetGameText("popup_common_cancel"),
                new System.Action<bool>((b) =>
                {
                    if (b)
                    {
                        if(PopupManager.GetInstance().storePopup != null)
                        {
                            PopupManager.GetInstance().storePopup.SetTapFocus((int)PopupManager.STORE_TAP_TYPE.PURCHASE_CASH, 0f);
                        }
                        else
                        {
                            PopupManager.GetInstance().AddStorePopup((int)PopupManager.STORE_TAP_TYPE.PURCHASE_CASH, false);
                        }
                    }
                }));
            return;
        }
        else if (msg.Result == (int)Result.E_INSUFFICIENT_COIN)
        {
            PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.NONE, GameData.Instance.GetGameText("buy_coin"), GameData.Instance.GetGameText("popup_common_move"),
                                GameData.Instance.GetGameText("popup_common_cancel"),
                new System.Action<bool>((b) =>
                {
                    if (b)
                    {
                        if (PopupManager.GetInstance().storePopup != null)
                        {
                            PopupManager.GetInstance().storePopup.SetTapFocus((int)PopupManager.STORE_TAP_TYPE.PURCHASE_GOLD, 0f);
                        }
                        else
                        {
                            PopupManager.GetInstance().AddStorePopup((int)PopupManager.STORE_TAP_TYPE.PURCHASE_GOLD, false);
                        }
                    }
                }));
            return;
        }
        if (msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
        }

        if (msg.HasRewardInfo)
        {
            // The answer is kept in backupBuyProductAns. A reward marked for display is not
            // applied here, but the effect plays for every reward.
            GameData.Instance.backupBuyProductAns = msg;
            if(!msg.RewardInfo.HasDisplay)
            {
                GameData.Instance.ApplyReward(msg.RewardInfo);
            }

            GameData.Instance.EffectReward(msg.RewardInfo, (isSkip) =>
            {
            }, false, true, msg.RewardInfo.ContainerGrade);
        }

        // The store set is written into user and the store popup is refreshed.
        if (msg.HasStoreSet)
        {
            GameData.Instance.user = GameData.Instance.user.ToBuilder().SetStoreSet(msg.StoreSet).Build();
            if(PopupManager.GetInstance() != null)
                PopupManager.GetInstance().ReflashStorePopup();
        }

        // Item sequences are parsed with long.Parse, and so is the transaction id; a non-numeric
        // value throws FormatException.
        if (msg.HasTransactionId)
        {
            List<HSPItemDelivery.HSPItemInfo> itemInfoList = new List<HSPItemDelivery.HSPItemInfo>(); 
            List<long> itemList = new List<long>();

            foreach(var v in msg.HspItemInfoList)
            {
                itemList.Add(long.Parse(v.ItemSequence));
            }

            GameData.Instance.ItemDeliveryFinish(long.Parse(msg.TransactionId), itemList);
        }

        // After the property set is applied, an open store popup refreshes its sponsor display.
        if(msg.HasPropertySet)
        {
            GameData.Instance.ApplyProperty(msg.PropertySet);

            StorePopup store = PopupManager.GetInstance().storePopup;
            if (store != null)
            {
                store.ReflashSposor();
            }
        }

        // Notify data change
        GameEvent.Instance.onUserdataChange();
    }

    /// <summary>
    /// Passes upgrade info to the garage sub-scene when it exists.
    /// </summary>
    public override void OnDispatch(MsgUpgradeInfoAns msg)
    {
        LoadingDialog.Instance.EndLoad();
        SSMyGarage ssMyGarage = MainsceneUIManager.GetInstance().GetSubScene(SUB_SCENES.MYGARAGE) as SSMyGarage;
        if(ssMyGarage != null)
        {
            ssMyGarage.OnMsgUpgradeInfoAns(msg);
        }
    }

    /// <summary>
    /// Upgrades a car. It applies user info, a bonus car, property and presets, then passes the
    /// answer to the garage sub-scene before notifying listeners.
    /// </summary>
    public override void OnDispatch(MsgUpgradeCarAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if(msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
        }

        if (msg.HasBonusCarInfo)
        {
            GameData.Instance.SetBonusCar(msg.BonusCarInfo);
            GameData.Instance.SetCarInfo(msg.BonusCarInfo, true);
        }

        if (msg.HasPropertySet)
            GameData.Instance.ApplyProperty(msg.PropertySet);

        if (msg.HasRacePresetSet)
        {
            GameData.Instance.ApplyRacePresetSet(msg.RacePresetSet);
        }
        SSMyGarage ssMyGarage = MainsceneUIManager.GetInstance().GetSubScene(SUB_SCENES.MYGARAGE) as SSMyGarage;
        if(ssMyGarage != null)
        {
            ssMyGarage.OnMsgUpgradeCarAns(msg);
        }

        // Notify data change
        GameEvent.Instance.onUserdataChange();
    }

    /// <summary>
    /// Combines cars. The garage sub-scene receives the answer before user info and presets are
    /// applied.
    /// </summary>
    public override void OnDispatch(MsgCombineCarAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        SSMyGarage ssMyGarage = MainsceneUIManager.GetInstance().GetSubScene(SUB_SCENES.MYGARAGE) as SSMyGarage;
        if(ssMyGarage != null)
        {
            ssMyGarage.OnMsgCombineCarAns(msg);
        }
        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

        if (msg.HasRacePresetSet)
        {
            GameData.Instance.ApplyRacePresetSet(msg.RacePresetSet);
        }

        GameEvent.Instance.onUserdataChange();

        
    }

    /// <summary>
    /// Combines parts. Each consumed item is removed and the upgraded item merged into its stored
    /// copy. User, car and property are applied, the edited item list is written back, and the item
    /// index is rebuilt.
    /// </summary>
    public override void OnDispatch(MsgCombinePartsAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        var builder = GameData.Instance.user.Items.ToBuilder();
        // For each consumed item, the first stored item with the same id is removed.
        for (int i = 0; i < msg.ConsumedCount; i++)
        {
            for (int j = 0; j < builder.ItemInfoCount; j++)
            {
                if (builder.GetItemInfo(j).Itemid.CompareTo(msg.GetConsumed(i).Itemid) == 0)
                {
                    builder.ItemInfoList.Remove(builder.GetItemInfo(j));
                    break;
                }
            }
        }

        // Only the first matching item is merged. MergeFrom overwrites the fields set on Upgraded
        // and keeps the rest.
        for (int j = 0; j < builder.ItemInfoCount; j++)
        {
            if (builder.GetItemInfo(j).Itemid.CompareTo(msg.Upgraded.Itemid) == 0)
            {
                var ibuilder = builder.GetItemInfo(j).ToBuilder();
                ibuilder.MergeFrom(msg.Upgraded);
                builder.SetItemInfo(j, ibuilder.Build());
                break;
            }
        }

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

        if (msg.HasCarInfo)
            GameData.Instance.SetCarInfo(msg.CarInfo, false);

        if (msg.HasPropertySet)
            GameData.Instance.ApplyProperty(msg.PropertySet);

        // The items builder was taken at the start, so this write makes user.Items that edited
        // snapshot, coming after the user, car and property updates.
        GameData.Instance.user = GameData.Instance.user.ToBuilder().SetItems(builder.Build()).Build();

        GameData.Instance.RehashItemInfo();

        
        GameEvent.Instance.onUserdataChange();
		// Common error handling runs after listeners are notified, the reverse of the item-use
		// order.
		CommonFunction.MsgCommonErrorHandling(msg.Result);

        if (msg.HasUpgraded)
        {
            SSMyParts ssMyParts = MainsceneUIManager.GetInstance().GetSubScene(SUB_SCENES.MYPARTS) as SSMyParts;
            if (ssMyParts != null)
            {
                ssMyParts.OnCombinePartsAns(msg);
            }
        }
    }

    /// <summary>
    /// Shows a server error popup that combines the error code and text.
    /// </summary>
    public override void OnDispatch(MsgError msg)
    {
        LoadingDialog.Instance.EndLoad();
        PopupManager.GetInstance().AddCommonPopup("Server Error", CommonPopup.ICONTYPE.ALERT, "ErrorCode:" + msg.ErrorCode.ToString() + ": " + msg.ErrorText, "OK", null);
    }

    /// <summary>
    /// Shows a server-sent popup with its own title and message.
    /// </summary>
    public override void OnDispatch(MsgPopup msg)
    {
        LoadingDialog.Instance.EndLoad();
        PopupManager.GetInstance().AddCommonPopup(msg.Title, CommonPopup.ICONTYPE.ALERT, msg.Message, "OK", null);
    }


    /// <summary>
    /// Expands a slot. The notice appears only when girl info is present, even if only the user
    /// info changed.
    /// </summary>
    public override void OnDispatch(MsgExpandSlotAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
            GameEvent.Instance.onUserdataChange();
        }

        if (msg.HasGirlInfo)
        {
            GameData.Instance.SetMyGirlInfo(msg.GirlInfo);
            GameEvent.Instance.onGirldataChange();

            PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("slot_expand_complete"), 1.0f);
        }
    }

    /// <summary>
    /// Passes the visit answer to the main UI when it exists.
    /// </summary>
    public override void OnDispatch(MsgVisitAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (MainsceneUIManager.GetInstance() != null)
        {
            MainsceneUIManager.GetInstance().OnMsgVisitAns(msg);
        }

    }

    /// <summary>
    /// Answers a ping with the local system time and the server's GlobalTime echoed back unchanged.
    /// </summary>
    public override void OnDispatch(MsgPingReq msg)
    {
        var t = Session.GetSystemTime();
        Session.Instance._.Send
            (MsgPingAns.CreateBuilder().SetLocalTime(t).SetGlobalTime(msg.GlobalTime).Build());
    }

    /// <summary>
    /// Handles completion. It applies user info, stores every car, remembers the first car's id for
    /// the parts sub-scene, and merges items.
    /// </summary>
    public override void OnDispatch(MsgUpdateCompletionAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

        for (int i = 0; i < msg.CarInfoCount; i++)
        {
            CarInfo car = msg.GetCarInfo(i);
            GameData.Instance.SetCarInfo(car, true);
            // Only index 0 sets the parts sub-scene car id.
            if (i == 0)
                GameData.Instance.carIDInPartsSubScene = car.Carid;
        }

        if (msg.ItemInfoCount > 0)
        {
            GameData.Instance.ApplyItemInfo(msg.ItemInfoList);
            GameData.Instance.RehashItemInfo();
        }

        // Notify data change
        GameEvent.Instance.onUserdataChange();
    }
    
    /// <summary>
    /// Handles an option change. It applies user info and, unless a PushFlag key is pending, syncs
    /// the push setting and the option popup button from the option flags.
    /// </summary>
    public override void OnDispatch(MsgSetOptionAns msg)
    {
        LoadingDialog.Instance.EndLoad();
        
        if (msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
            GameEvent.Instance.onUserdataChange();

            // A stored PushFlag key is consumed here and skips the push update this one time.
            if (PlayerPrefs.HasKey("PushFlag"))
            {
                PlayerPrefs.DeleteKey("PushFlag");
            }
            else
            {
                // Tests one bit of the flags. If OptionFlag has the PUSH_NOTIFICATION bit set,
                // isToggle is true; if that bit is clear, it is false, whatever other bits hold.
                bool isToggle = (msg.UserInfo.OptionFlag & (Int64)OPTION_FLAG.PUSH_NOTIFICATION) != 0;
                                
                HSPMessage.SetPushNotification(isToggle, new HSPCallback.HSPSetPushNotificationCallback(isToggle, new System.Action<bool, bool>(delegate (bool isSuccess, bool toggle)
                {
                }
                    )));

                OptionPopup optionPopup = PopupManager.GetInstance().GetPopup<OptionPopup>();
                if (optionPopup != null)
                {
                    optionPopup.SetPushButton(isToggle);
                }
            }
        }
    }
    
    /// <summary>
    /// Passes the coupon result to the open option popup, if there is one.
    /// </summary>
    public override void OnDispatch(MsgUseCouponAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        OptionPopup optionPopup = PopupManager.GetInstance().GetPopup<OptionPopup>();

        if (optionPopup != null)
        {
            optionPopup.OnUseCouponAns(msg);
        }
    }

    /// <summary>
    /// Applies a promotion reward and the mail boxes, with null for a missing box.
    /// </summary>
    public override void OnDispatch(MsgDeliveryPromotionAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.HasRewardInfo)
        {
            GameData.Instance.ApplyReward(msg.RewardInfo);
        }

        if (msg.HasMailBox || msg.HasSocialBox)
        {
            GameData.Instance.ApplyMailBox(msg.HasMailBox ? msg.MailBox : null,
                msg.HasSocialBox ? msg.SocialBox : null);
            GameEvent.onMailBoxChange();
        }
    }

    /// <summary>
    /// Forwards the previous login info to its subscriber.
    /// </summary>
    public override void OnDispatch(MsgPrevLoginInfoAns msg)
    {
        LoadingDialog.Instance.EndLoad();
        GameEvent.prevLoginInfo(msg);
    }
	/// <summary>
	/// Raises mastery. It stores car and user info, notifies listeners, then merges items after the
	/// event.
	/// </summary>
	public override void OnDispatch(MsgMasteryUpAns msg)
	{
		LoadingDialog.Instance.EndLoad();

		if (msg.HasCarInfo)
		{
			GameData.Instance.SetCarInfo(msg.CarInfo, true);
		}

        if (msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
        }
        GameEvent.Instance.onUserdataChange();

        
        if (msg.ItemInfoCount > 0)
        {
            GameData.Instance.ApplyItemInfo(msg.ItemInfoList);
            GameData.Instance.RehashItemInfo();
        }
	}

	/// <summary>
	/// Expands mastery. Both the car and user-info branches raise the user-data event, so it fires
	/// twice when both are present.
	/// </summary>
	public override void OnDispatch(MsgMasteryExpandAns msg)
	{
		LoadingDialog.Instance.EndLoad();

		if (msg.HasCarInfo)
		{
			GameData.Instance.SetCarInfo(msg.CarInfo, true);
            GameEvent.Instance.onUserdataChange();
		}

        if (msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
            GameEvent.Instance.onUserdataChange();
        }

        
        if (msg.ItemInfoCount > 0)
        {
            GameData.Instance.ApplyItemInfo(msg.ItemInfoList);
            GameData.Instance.RehashItemInfo();
        }
	}

	/// <summary>
	/// Gets a price. A cost updates the unequip cost only while the parts sub-scene is current;
	/// with no main UI the handler returns.
	/// </summary>
	public override void OnDispatch(MsgGetPriceAns msg)
	{
		LoadingDialog.Instance.EndLoad();

		var mmsm = MainsceneUIManager.GetInstance();
		if (mmsm == null) {
			return;
		}

        // The current scene is cast with as, so it is expected to be SSMyParts whenever the type
        // reports MYPARTS.
        if (mmsm.GetCurrentSubSceneType() == SUB_SCENES.MYPARTS)
        {
            SSMyParts ssMyParts = (mmsm.CurrentScene as SSMyParts);
            if (msg.HasCost)
            {
                ssMyParts.SetUnequipCost(msg.Cost.Coin);
            }
        }
	}

    /// <summary>
    /// Claims a daily quest reward. The reward is applied before its item effect plays, using a
    /// fixed grade of 1, then items are rehashed and listeners notified.
    /// </summary>
    public override void OnDispatch(MsgGetDailyQuestRewardAns msg)
    {
        LoadingDialog.Instance.EndLoad();
      
        if (msg.HasRewardInfo)
        {
            GameData.Instance.ApplyReward(msg.RewardInfo);
            GameData.Instance.EffectReward(msg.RewardInfo.ItemInfoList, (isSkip) =>
            {

			}, false, false, 1);
            GameData.Instance.RehashItemInfo();
			GameEvent.Instance.onUserdataChange();
		}

        if(msg.HasPropertySet)
            GameData.Instance.ApplyProperty(msg.PropertySet);
    }

    /// <summary>
    /// Nothing to apply; the handler only closes the loading dialog.
    /// </summary>
    public override void OnDispatch(MsgReloginAns msg)
    {
        LoadingDialog.Instance.EndLoad();
    }

    /// <summary>
    /// Deletes girl items. It applies the list, then user and girl info.
    /// </summary>
    public override void OnDispatch(MsgDeleteGirlItemAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        GameData.Instance.ApplyGirlItemInfo(msg.GirlItemInfoList, -1);

        if(msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
            GameEvent.Instance.onUserdataChange();
        }
        
        if(msg.HasGirlInfo)
        {
            GameData.Instance.SetMyGirlInfo(msg.GirlInfo);
            GameEvent.Instance.onGirldataChange();
        }

        MainsceneUIManager mSceneMgr = MainsceneUIManager.GetInstance();

        // In the fitting room, when girl items changed and no girl info came, the girl event is
        // raised here because no SetMyGirlInfo call raised it above.
        if (mSceneMgr != null && mSceneMgr.GetCurrentSubSceneType() == SUB_SCENES.FITTING_ROOM && msg.GirlItemInfoCount > 0 && !msg.HasGirlInfo)
        {
            //SetMyGirlInfo함수의 onGirldataChange이벤트 처리 없을때
            GameEvent.Instance.onGirldataChange();
        }
    }

    /// <summary>
    /// Applies the update data block when present.
    /// </summary>
    public override void OnDispatch(MsgUpdateData msg)
    {
        if (msg.HasUpdateData)
        {
            GameData.Instance.ApplyUpdateData(msg.UpdateData);
        }

    }

    /// <summary>
    /// Clears a girl expansion: user and girl info are applied, then the open expansion popup
    /// receives the answer.
    /// </summary>
    public override void OnDispatch(MsgGirlExpansionCritClearAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
            GameEvent.Instance.onUserdataChange();
        }

        if (msg.HasGirlInfo)
        {
            GameData.Instance.SetMyGirlInfo(msg.GirlInfo);
            GameEvent.Instance.onGirldataChange();
        }

        PopupManager pManager = PopupManager.GetInstance();
        if (pManager != null)
        {
            GirlExpansionPopup girlExpansionPopup = PopupManager.GetInstance().GetPopup<GirlExpansionPopup>();
            if (girlExpansionPopup != null)
            {
                girlExpansionPopup.OnGirlExpansionCritClearAns(msg);
            }
        }

    }

    /// <summary>
    /// Expands girl rarity: user and girl info are applied, then the open expansion popup receives
    /// the answer.
    /// </summary>
    public override void OnDispatch(MsgGirlRarityExpandAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
            GameEvent.Instance.onUserdataChange();
        }

        if (msg.HasGirlInfo)
        {
            GameData.Instance.SetMyGirlInfo(msg.GirlInfo);
            GameEvent.Instance.onGirldataChange();
        }

        PopupManager pManager = PopupManager.GetInstance();
        if (pManager != null)
        {
            GirlExpansionPopup girlExpansionPopup = PopupManager.GetInstance().GetPopup<GirlExpansionPopup>();
            if (girlExpansionPopup != null)
            {
                girlExpansionPopup.OnGirlRarityExpandAns(msg);
            }
        }
    }

    /// <summary>
    /// Loads girl expansion info: girl info is applied, then the open expansion popup receives the
    /// answer.
    /// </summary>
    public override void OnDispatch(MsgGirlExpansionInfoAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.HasGirlInfo)
        {
            GameData.Instance.SetMyGirlInfo(msg.GirlInfo);
            GameEvent.Instance.onGirldataChange();
        }

        PopupManager pManager = PopupManager.GetInstance();
        if (pManager != null)
        {
            GirlExpansionPopup girlExpansionPopup = PopupManager.GetInstance().GetPopup<GirlExpansionPopup>();
            if (girlExpansionPopup != null)
            {
                girlExpansionPopup.OnGirlExpansionInfoAns(msg);
            }
        }

    }

    /// <summary>
    /// Buys an event race ticket by applying the user info and notifying listeners.
    /// </summary>
    public override void OnDispatch(MsgBuyEventRaceTicketAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
            GameEvent.Instance.onUserdataChange();
        }

    }

    /// <summary>
    /// Refreshes the event race only when update data is present.
    /// </summary>
    public override void OnDispatch(MsgRefreshEventRaceAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if (msg.HasUpdateData)
        {
            GameData.Instance.ApplyUpdateData(msg.UpdateData);
            GameEvent.onRefreshEventRace();
        }

    }

    /// <summary>
    /// Handles an event race reward: script reset, user, unlocked girl, graph, race zones, then the
    /// reward with its effect.
    /// </summary>
    public override void OnDispatch(MsgEventRaceRewardAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        ScriptManager.Instance.Reset();

        if (msg.HasUserInfo)
            GameData.Instance.ApplyUserInfo(msg.UserInfo);

        if (msg.HasUnlockGirlInfo)
        {
            GameData.Instance.ApplyUnlockGirlInfo(msg.UnlockGirlInfo);
        }

        for (int i = 0; i < msg.GgraphPatch.GnodeCount; i++)
        {
            var node = msg.GgraphPatch.GetGnode(i);
            GameData.Instance.UpdateGraphNode(node.GirlInfo.Girlid, node.State);
            GameData.Instance.SetMyGirlInfo(node.GirlInfo);
            GameEvent.Instance.onGirldataChange();
        }
        // Save Recieved RaceZone Data For Refill
        GameData.Instance.AddDeltaRaceZoneInfoList(msg.RaceZoneList);

        GameData.Instance.ApplyRaceZone(msg.RaceZoneList);

        // The battle-map refresh runs as the effect's callback, and ApplyReward follows without
        // waiting for the effect.
        if (msg.HasRewardInfo)
        {
            GameData.Instance.EffectReward(msg.RewardInfo, (isSkip) =>
            {
                GameEvent.Instance.onBattleMapChange();
            }, false, false, msg.RewardInfo.ContainerGrade);

            GameData.Instance.ApplyReward(msg.RewardInfo);
        }

        if (msg.HasUserInfo || msg.HasRewardInfo)
        {
            // Notify data change
            GameEvent.Instance.onUserdataChange();
        }

    }

    /// <summary>
    /// Forwards the boost info to its subscriber.
    /// </summary>
    public override void OnDispatch(MsgFMBoostInfoAns msg)
    {
        LoadingDialog.Instance.EndLoad();


		GameEvent.onFMBoostInfoAns(msg);

    }
    /// <summary>
    /// Boosts a girl: the girl and user info are stored, then the answer is forwarded.
    /// </summary>
    public override void OnDispatch(MsgFMBoostAns msg)
    {
        LoadingDialog.Instance.EndLoad();
        if (msg.HasGirlInfo)
        {
            GameData.Instance.SetMyGirlInfo(msg.GirlInfo);
            GameEvent.Instance.onGirldataChange();
        }

        if (msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
            GameEvent.Instance.onUserdataChange();
        }


        GameEvent.onFMBoostAns(msg);
    }

    /// <summary>
    /// Changes a race preset: applies the preset set and raises its event only when the set is
    /// present.
    /// </summary>
    public override void OnDispatch(MsgChangeRacePresetAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if(msg.HasRacePresetSet)
        {
            GameData.Instance.ApplyRacePresetSet(msg.RacePresetSet);
            GameEvent.onChangeRacePresetAns();
        }
    }

    /// <summary>
    /// Claims a memory reward. It applies the achievement set and user info; for returned items, it
    /// closes any store result popup, plays the effect, merges the items and rehashes; girl items
    /// follow.
    /// </summary>
    public override void OnDispatch(MsgGetMemoryRewardAns msg)
    {
        LoadingDialog.Instance.EndLoad();

        if(msg.HasMyMemorySet)
        {
            GameData.Instance.ApplyMyAchievement(msg.MyMemorySet);
			GameEvent.Instance.onAchievementChange();
        }
        
        if (msg.HasUserInfo)
        {
            GameData.Instance.ApplyUserInfo(msg.UserInfo);
            GameEvent.Instance.onUserdataChange();
        }

        if (msg.ItemInfoCount > 0)
        {
            StoreResultPopup storeResultPopup = PopupManager.GetInstance().GetPopup<StoreResultPopup>();
            if (storeResultPopup != null)
                PopupManager.GetInstance().RemovePopup(storeResultPopup);

            int rewardCount = 0;
            int rare_id = 0;
            // Counts memories in a state past MEMORY_REWARD and keeps the id of the last one. An
            // absent set reads as an empty default list, which gives count 0 and rare_id 0.
            foreach (MyMemoryState mms in msg.MyMemorySet.MemoryList)
            {
                if (mms.State > (int)MyMemorySet.Types.MEMORY_STATE.MEMORY_REWARD)
                {
                    ++rewardCount;
                    rare_id = mms.Id;
                }
            }

            // With one such memory, for example id 12, rewardCount is 1, so the effect gets
            // rare_id 12 and true. Two or more use the plain form.
            if(rewardCount < 2)
            {
                GameData.Instance.EffectReward(msg.ItemInfoList, (IList<CarInfo>)null, (isSkip) =>
                {
                }, rare_id, true);
            }
            else
            {
                GameData.Instance.EffectReward(msg.ItemInfoList, (IList<CarInfo>)null, (isSkip) =>
                {
                });
            }

            GameData.Instance.ApplyItemInfo(msg.ItemInfoList);
            GameData.Instance.RehashItemInfo();
        }

        if (msg.GirlItemInfoCount > 0)
        {
            GameData.Instance.ApplyGirlItemInfo(msg.GirlItemInfoList, -1);
        }
    }

    /// <summary>
    /// Disassembles a car. It removes the listed car ids, merges items, plays and applies the
    /// reward, applies presets, then forwards the answer.
    /// </summary>
    public override void OnDispatch(MsgDisassembleCarAns msg)
    {
        LoadingDialog.Instance.EndLoad();
        // update car array
        if(msg.RemovedCarIDCount > 0)
        {
            var carArray = GameData.Instance.user.Cars.ToBuilder();
            // For each removed id, the first matching stored car is removed. Ids with no stored
            // car are skipped, and all changes are written back in one rebuild.
            for(int i=0; i<msg.RemovedCarIDCount; ++i)
            {
                int carid = msg.GetRemovedCarID(i);
                for(int j=0; j<carArray.CarInfoCount; ++j)
                {
                    if(carArray.GetCarInfo(j).Carid == carid)
                    {
                        carArray.CarInfoList.Remove(carArray.GetCarInfo(j));
                        break;
                    }
                }
            }
            GameData.Instance.user = GameData.Instance.user.ToBuilder().SetCars(carArray.Build()).Build();
        }

        // update items
        if(msg.ItemInfoCount > 0)
        {
            GameData.Instance.ApplyItemInfo(msg.ItemInfoList);
            GameData.Instance.RehashItemInfo();
        }

        if(msg.HasRewardInfo)
        {
            GameData.Instance.EffectReward(msg.RewardInfo, (isSkip) =>
            {

            }, false,false, msg.RewardInfo.ContainerGrade);
            GameData.Instance.ApplyReward(msg.RewardInfo);
        }
        // The preset event fires only when a preset set came with the answer.
        if(msg.HasRacePresetSet)
        {
            GameData.Instance.ApplyRacePresetSet(msg.RacePresetSet);
            GameEvent.onChangeRacePresetAns();
        }

        GameEvent.onDisassembleCarAns(msg);
    }
}
