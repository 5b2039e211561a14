/*
 * A test sub-scene that lists girl IDs in one scroll view, builds the chosen girl's UI model, and
 * fills two more scroll views with her dress and accessory items. Enter calls SetData, which
 * builds the girl cells and clicks the first one; that click starts ChangeGirl, which replaces the
 * shared girl field and rebuilds the item cells. Cells report clicks to this object by method
 * name, so the handler names must stay as they are. Exit destroys the model and every cell.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SSGirlTestScene : SubScene
{
	[SerializeField] private UIScrollView girlScrollView;
	[SerializeField] private UIScrollView dressScrollView;
	[SerializeField] private UIScrollView accessoryScrollView;
	[SerializeField] private UISprite playButtonSprite;
	/// <summary>
	/// Null until a ChangeGirl build finishes its callback; every handler checks it before touching
	/// the model.
	/// </summary>
	private UIGirl girl = null;
	/// <summary>
	/// Kept across girl changes, so a newly built model picks up the current mouth state.
	/// </summary>
	private bool isPlay = false;

	private List<ScriptTestCell> girlCellList = new List<ScriptTestCell>();
	private List<GirlTestItemCell> dressCellList = new List<GirlTestItemCell>();
	private List<GirlTestItemCell> accessoryCellList = new List<GirlTestItemCell>();

	public override void OnClickAndroidBackButton()
	{
        OnClickBack();
	}

	public override IEnumerator InitSubScene()
    {
        yield return null;
    }

	public override IEnumerator Enter( SubSceneParameter param = null)
	{
		MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.NONE);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
		// The panel's back button calls OnClickBack on this object by name.
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStylePrevButton(gameObject, "OnClickBack");

		SetData();

        yield return null;
    }

	public override IEnumerator OnFinishSceneTransition()
	{
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.EP_SCENE_SS_SELECT);
		yield return null;
	}

	public override void Exit()
	{
		if(girl != null) {
			Destroy(girl.gameObject);
			girl = null;
		}
		// The lists are cleared as well as their objects destroyed, so a later Enter starts from
		// empty lists.
		DestroyGirlCell();
		DestroyDressCell();
		DestroyAccessoryCell();
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.EP_SCENE_MAINMENU);
    }

	private void DestroyGirlCell()
	{
		foreach(ScriptTestCell cell in girlCellList) Destroy(cell.gameObject);
		girlCellList.Clear();
	}

	private void DestroyDressCell()
	{
		foreach(GirlTestItemCell cell in dressCellList) Destroy(cell.gameObject);
		dressCellList.Clear();
	}

	private void DestroyAccessoryCell()
	{
		foreach(GirlTestItemCell cell in accessoryCellList) Destroy(cell.gameObject);
		accessoryCellList.Clear();
	}

	private void SetData()
	{
		DestroyGirlCell();

		// basic girl list
		var basicGirlIdList = GameData.Instance.GetBasicGirlIDList();
		// Each cell sits 160 units below the previous one, and boss cells continue from where the
		// basic list ended: with three basic girls they sit at 0, -160 and -320, and the first
		// boss cell is at -480.
		int yPos = 0;
		foreach( int id in basicGirlIdList ) {
			var info = GameData.Instance.GetBasicSGirlInfo(id);
			// An ID without info gets no cell and takes no slot in the layout.
			if(info == null) continue;

			// base.gameObject below is this scene, which receives the click messages.
			var cellObject = Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/ScriptTestCell")) as GameObject;
			cellObject.transform.parent = girlScrollView.transform;
			cellObject.transform.localScale = Vector3.one;
			cellObject.transform.localPosition = new Vector3(0, yPos, 0);
			yPos -= 160;

			ScriptTestCell cell = cellObject.GetComponent<ScriptTestCell>();
			cell.SetData(info.Id, base.gameObject, "OnClickGirlCell");
			girlCellList.Add(cell);
		}

		// boss girl list
		for( int id = 21001; id <= 21009; ++id ) {
			var cellObject = Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/ScriptTestCell")) as GameObject;
			cellObject.transform.parent = girlScrollView.transform;
			cellObject.transform.localScale = Vector3.one;
			cellObject.transform.localPosition = new Vector3(0, yPos, 0);
			yPos -= 160;

			ScriptTestCell cell = cellObject.GetComponent<ScriptTestCell>();
			cell.SetData(id, base.gameObject, "OnClickGirlCell");
			girlCellList.Add(cell);
		}

		girlScrollView.ResetPosition();

		// Selects the first girl through the same path as a user click, which highlights it and
		// starts ChangeGirl.
		girlCellList[0].OnClickCell();
	}

	private IEnumerator ChangeGirl(int girlID)
	{
		if(girl != null) {
			Destroy(girl.gameObject);
			girl = null;
		}

		// Waits for the model build; the callback, not this coroutine, stores the result in girl.
		yield return ResourceManager.Instance.StartCoroutine(UIGirl.IMakeUIGirl(
			girlID,
			GameData.Instance.GetMyGirlInfo(girlID), 
			null, 
			transform, 
			false, false, 
			(UIGirl _uiGirl) => {
				// If another model was stored while this one loaded, it is destroyed so only one
				// model stays under this transform.
				if(girl != null && girl != _uiGirl) Destroy(girl.gameObject);
				girl = _uiGirl;
				if (girl)
				{
					girl.SetTransformScriptInL(true);
					girl.SetDepth(10);
					girl.SetDragEnable(true);
					girl.SetScrollViewHeight(650);
				}
			})
		);

		// Applies the saved play state to the new model, which starts without a mouth animation.
		PlaySpeaking(isPlay);

		// set girl dress & accessory
		DestroyDressCell();
		DestroyAccessoryCell();

		var infoList = GameData.Instance.GetSGirlItemInfoList(girlID);
		int dressYPos = 0;
		int accessoryYPos = 0;
		foreach(S_GirlItemInfo info in infoList) {
			// Slots 1, 2, 3, 4 and 9 go to the dress list, and any other slot goes to the
			// accessory list; the slot 1 cell starts highlighted.
			if( info.Slot == 1 || info.Slot == 2 || info.Slot == 3 || info.Slot == 9 || info.Slot == 4 ) {
				var cellObject = Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/GirlTestItemCell")) as GameObject;
				cellObject.transform.parent = dressScrollView.transform;
				cellObject.transform.localScale = Vector3.one;
				cellObject.transform.localPosition = new Vector3(0, dressYPos, 0);
				dressYPos -= 160;

				GirlTestItemCell cell = cellObject.GetComponent<GirlTestItemCell>();
				cell.SetData(info, base.gameObject, "OnClickDressCell");
				if(info.Slot == 1) cell.SelectCell(true);
				dressCellList.Add(cell);
			}
			else {
				var cellObject = Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/GirlTestItemCell")) as GameObject;
				cellObject.transform.parent = accessoryScrollView.transform;
				cellObject.transform.localScale = Vector3.one;
				cellObject.transform.localPosition = new Vector3(0, accessoryYPos, 0);
				accessoryYPos -= 160;

				GirlTestItemCell cell = cellObject.GetComponent<GirlTestItemCell>();
				cell.SetData(info, base.gameObject, "OnClickAccessoryCell");
				accessoryCellList.Add(cell);
			}
		}
		dressScrollView.ResetPosition();
		accessoryScrollView.ResetPosition();

		yield return null;
	}

	private void OnClickBack()
	{
        UXAudio.OnBack();
		MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK, null);
	}

	private void OnClickGirlCell(GameObject cell)
	{
		ScriptTestCell scriptCell = cell.GetComponent<ScriptTestCell>();
		// Highlights only the clicked cell by comparing GameObjects.
		foreach(ScriptTestCell tempCell in girlCellList) tempCell.SetCellSelect(cell == tempCell.gameObject);

		StartCoroutine(ChangeGirl(scriptCell.GetGirlID()));
	}

	private void OnClickDressCell(GameObject cell)
	{
		GirlTestItemCell itemCell = cell.GetComponent<GirlTestItemCell>();
		if( girl != null ) {
			// Dress highlighting is exclusive: only the clicked cell stays selected.
			girl.SetDress(itemCell.GetSGirlItemInfo().Id, null, true);
			foreach(GirlTestItemCell tempCell in dressCellList) tempCell.SelectCell(tempCell.gameObject == cell);
		}
	}

	private void OnClickAccessoryCell(GameObject cell)
	{
		GirlTestItemCell itemCell = cell.GetComponent<GirlTestItemCell>();
		if( girl != null ) {
			girl.SetAccessory(itemCell.GetSGirlItemInfo().Id);
			// Highlighting follows the model's current accessory IDs rather than the click, so
			// several cells can be selected at once.
			foreach(GirlTestItemCell tempCell in accessoryCellList) {
				var equipArray = girl.GetCurrentAccessoryIDArray();
				bool isEquip = false;
				for( int i = 0; i < equipArray.Length; ++i ) {
					if(equipArray[i] == tempCell.GetSGirlItemInfo().Id) {
						isEquip = true;
						break;
					}
				}
				tempCell.SelectCell(isEquip);
			}
		}
	}

	private void OnToggle(UIButtonToggle toggle)
	{
		if( girl != null ) {
			// Indexes 1 to 6 select a face; any other index leaves the face unchanged.
			switch(toggle.index) {
				case 1: girl.SetFace(UIGirl.Face.Base); break;
				case 2: girl.SetFace(UIGirl.Face.Peevish); break;
				case 3: girl.SetFace(UIGirl.Face.Angry); break;
				case 4: girl.SetFace(UIGirl.Face.Happy); break;
				case 5: girl.SetFace(UIGirl.Face.Boring); break;
				case 6: girl.SetFace(UIGirl.Face.Shy); break;
			}
		}
	}

	/// <summary>
	/// Stores the state even with no model, so ChangeGirl can apply it later; the button turns cyan
	/// while playing.
	/// </summary>
	private void PlaySpeaking(bool play)
	{
		isPlay = play;
		if(play) {
			playButtonSprite.color = Color.cyan;
			if(girl != null) girl.PlayMouthAnimation(0);
		}
		else {
			playButtonSprite.color = Color.white;
			if(girl != null) girl.StopMouthAnimation();
		}
	}

	private void OnClickPlayButton()
	{
		// Each press flips the state, so the first press starts the animation.
		PlaySpeaking(!isPlay);
	}
}
