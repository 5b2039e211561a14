/*
 * Shows a scrollable list of friend candidates. Enter asks the server for the list behind a
 * loading dialog, and OnFriendCandidateList replaces every cell with cells built from the answer.
 * OnAddFriend removes the cell whose user matches an add-friend answer. After each change,
 * RearrangePosition stacks the cells in the order of friendCellList. The static Instance is set in
 * Awake and cleared in OnDestroy, which also add and remove the user-data change handler.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;


public class SSFriendCandidate : SubScene
{
    public UIScrollView draggablePanel;

    private static SSFriendCandidate  instance = null;
    public static SSFriendCandidate Instance
    {
        get { return SSFriendCandidate.instance; }
    }

    public override void OnClickAndroidBackButton ()
    {
        OnClickBack();
    }

    private void Awake()
    {
        instance = this;
        GameEvent.Instance.onUserdataChange += new GameEvent.OnUserdataChange(OnUserdataChange);
    }
    
    private void OnDestroy()
    {
        // The delegate removed here wraps the same method and target as the one added in Awake, so
        // it matches and is removed; without this the event would keep calling this destroyed
        // scene.
        GameEvent.Instance.onUserdataChange -= new GameEvent.OnUserdataChange(OnUserdataChange);
        SSFriendCandidate.instance = null;
    }

    public override IEnumerator InitSubScene()
    {
        yield return null;
    }

    public override IEnumerator Enter(SubSceneParameter param = null)
    {
        MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.NONE);   
		
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);		
		// The back bar receives this method's name as a string, so renaming OnClickBack means
		// changing this string too.
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStylePrevButton( this.gameObject, "OnClickBack" );
		
		Session.Instance.Send(MsgFriendCandidateListReq.CreateBuilder()
            .SetVersion(0)
            .Build());
		LoadingDialog.Instance.StartLoad( LoadingDialog.LOADINGTYPE.NETWORK,
		                                 10, 
		                                 delegate() {
            GameData.Instance.NetworkTimeout(false);
        });
		
        // SetData only repositions the cells from any earlier answer; the list itself is rebuilt
        // by OnFriendCandidateList.
        SetData();
        yield return null;
    }

    public override IEnumerator OnFinishSceneTransition()
    {
        GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.FRIEND);
        yield return null;
    }
	
	private void OnUserdataChange()
	{
		SetData();
	}

	private List<CandidateCell> friendCellList = new List<CandidateCell>();
	private void DestroyDynamicObject()
	{
		foreach(CandidateCell cell in friendCellList)
		{
			Destroy(cell.gameObject);
		}
		friendCellList.Clear();
        draggablePanel.ResetPosition();
	}
	
    private void SetData()
    {		
		RearrangePosition();
    }
	
	public void OnFriendCandidateList( MsgFriendCandidateListAns msg)
	{
		DestroyDynamicObject();
        for (var i = 0; i < msg.FriendsCount; i++)
        {
			GameObject obj = UnityEngine.Object.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/CandidateCell")) as GameObject;
			obj.transform.parent = draggablePanel.transform;
			obj.transform.localScale = Vector3.one;
			CandidateCell cell = obj.GetComponent<CandidateCell>();
			cell.SetFriendInfo(msg.GetFriends(i));
			friendCellList.Add(cell);
        }
		RearrangePosition();
	}
	
	private bool UserIdEqual(UserId a, UserId b)
	{
		return a.Charid.Equals(b.Charid) && a.Sid.Equals(b.Sid);
	}
	public void OnAddFriend(MsgAddFriendAns msg)
	{
		for(int i = 0; i < friendCellList.Count; i++)
		{
			if(UserIdEqual(friendCellList[i].finfo.UserId, msg.Friend.UserId))
			{
				Destroy(friendCellList[i].gameObject);
				// The loop breaks right after Remove because the indexes no longer match the
				// changed list, so only the first matching cell is removed.
				friendCellList.Remove(friendCellList[i]);
				break;
			}
		}
		RearrangePosition();
	}
	
	private void RearrangePosition()
	{
		for(int i = 0; i < friendCellList.Count; i++)
		{
			// Cells stack downward 110 units apart, so the cell at i = 2 sits at y = -220.
			friendCellList[i].gameObject.transform.localPosition = new Vector3(0, 0 - i * 110, 0);
		}
        draggablePanel.ResetPosition();
	}
	
	private void OnClickBack()
	{
        UXAudio.OnBack();
        MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK, null);
	}
}
