/*
 * Drives one girl portrait cell on the main page. MakeCell creates it from a prefab and SetData
 * sets up its sprites, and together they set the badges and the dimmed or colored look from the
 * girl's state in GameData. The portrait image is loaded separately through the ISetTexture
 * coroutine. A snapshot of the girl info taken there lets ISetTexture and
 * GetIsTextureRefreshNeeded skip reloading when emotion, dress and accessories are unchanged.
 * While the cell lives, a repeating RewardCheck shows or hides the collectable reward badge.
 * Clicks go to the owning GirlMainPageCell and may also send a collect request to the server.
 */
using UnityEngine;
using System.Collections;
using PBGC = Google.ProtocolBuffers.GeneratedBuilderLite;
using System.Collections.Generic;

public class GirlMainCell : MonoBehaviour {
	[SerializeField]
	private UITexture 		girlTexture;
	
	[SerializeField]
	private UISprite		background1Sprite;
	
	[SerializeField]
	private UISprite		background2Sprite;
	
	[SerializeField]
	private GirlRarityBar 	girlRarityBar;
	
	[SerializeField]
	private UISprite		selectSprite;
	
	[SerializeField]
	private GameObject		familiarityObject;
	
	[SerializeField]
	private UILabel			familiarityLabel;
	
	[SerializeField]
	private GameObject		rewardObject;
	
	[SerializeField]
	private UILabel			rewardLabel;
	
	[SerializeField]
	private UISprite		achievementSprite;
	
	[SerializeField]
	private EmotionButton	emotionButton;
	
	[SerializeField]
	private UISprite		lockSprite;
	
	[SerializeField]
	private UISprite		unlockSprite;
	
	[SerializeField]
	private UISprite		newSprite;
	
	[SerializeField]
	private UISprite		biasIcon;

	/// <summary>
	/// Owning page cell; OnClick forwards every click to it.
	/// </summary>
	private GirlMainPageCell		girlMainPageCell;
	private int						girlID					= -1;
	/// <summary>
	/// Snapshot of the girl info used for the current portrait. It is null until ISetTexture first
	/// runs, so the first check always counts the texture as dirty.
	/// </summary>
	private MyGirlInfo 				textureGirlInfo			= null;

	/// <summary>
	/// Runs RewardCheck at once and then every second. OnDestroy cancels it.
	/// </summary>
	void Start() {
		InvokeRepeating("RewardCheck", 0f, 1f);
	}

	/// <summary>
	/// The cell treats the portrait texture as its own and destroys it with the cell.
	/// </summary>
	void OnDestroy() {
		CancelInvoke("RewardCheck");
		if (girlTexture.mainTexture != null) {
			Destroy(girlTexture.mainTexture);
		}
	}
	
	public int 		GetGirlID() {
		return girlID;
	} // GetGirlID
	
	/// <summary>
	/// Instantiates the cell prefab under the parent at a local position and scale of one, then
	/// fills it with SetData. The portrait texture is not loaded here.
	/// </summary>
	public static GirlMainCell MakeCell(Transform parent, Vector3 pos, GirlMainPageCell _girlMainPageCell, int _girlID) {
		GameObject newObject 			= GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/GirlMainCell")) as GameObject;
		Transform transform 			= newObject.transform;
		
		transform.parent 				= parent;
		transform.localScale 			= Vector3.one;
		transform.localPosition 		= pos;
		
		GirlMainCell cell				= newObject.GetComponent<GirlMainCell>();
		cell.SetData(_girlMainPageCell, _girlID);
		
		return cell;
	} // MakeCell
	
	/* Code */
	public void 	SetData(GirlMainPageCell _girlMainPageCell, int _girlID) {
		girlMainPageCell 			= _girlMainPageCell;
		girlID 						= _girlID;
		
		S_GirlInfo basicGirlInfo	= GameData.Instance.GetSGirlInfo(girlID);
		MyGirlInfo myGirlInfo		= GameData.Instance.GetMyGirlInfo(girlID);

		
		/* UI 업데이트 */
		girlRarityBar.SetData(myGirlInfo);
		
		SelectCell(false);
		
		// The reward label is set only when the user has this girl. Otherwise it keeps its
		// previous text.
		if (myGirlInfo != null) {
			rewardLabel.text 		= "+" + myGirlInfo.NextCoin.ToString("N0");
		}
		
		RewardCheck();
		
		emotionButton.SetData(girlID);
		// The hint is shifted opposite to the cell's x by a factor of 0.6. For example, a cell at
		// x = 100 puts the hint at x = -60, y = 80.
		emotionButton.SetHintPos(new Vector3(-transform.localPosition.x * 0.6f, 80f, 0f));
		
		lockSprite.enabled			= false;
		unlockSprite.enabled		= false;
		
		achievementSprite.enabled	= GameData.Instance.IsGift(girlID);
		if (basicGirlInfo.HasBiasIcon) {
			biasIcon.enabled = true;
			biasIcon.spriteName = string.Format("biasicon_{0}", basicGirlInfo.BiasIcon);
		}
		
		/*UnLocked - Black, Locked - Gradation, Pass - Colored*/
		if (myGirlInfo == null) { /*UnLocked*/
			
			background1Sprite.enabled 	= true;
			background2Sprite.enabled 	= false;
			familiarityObject.SetActive(false);
			girlTexture.color			= new Color(0f, 0f, 0f, 0.5f);
		} else {/*Pass - After When saving*/
			if (myGirlInfo.HasState == true) {
				
				girlTexture.color		=  Color.white;
				
				switch((MyGirlInfo.Types.EnumGirlState)myGirlInfo.State) {
				
				case MyGirlInfo.Types.EnumGirlState.UNLOCKED:
					background1Sprite.enabled 	= false;
					background2Sprite.enabled 	= true;
					familiarityObject.SetActive(true);
					
					familiarityLabel.text 		= GameData.Instance.GetFamiliarityLevel(girlID).ToString();
					break;
					
				case MyGirlInfo.Types.EnumGirlState.GROWNUP:
					background1Sprite.enabled 	= true;
					background2Sprite.enabled 	= false;
					unlockSprite.enabled		= true;
					familiarityObject.SetActive(false);
					break;
				
				case MyGirlInfo.Types.EnumGirlState.ADULT:
					background1Sprite.enabled 	= true;
					background2Sprite.enabled 	= false;
					lockSprite.enabled			= true;
					familiarityObject.SetActive(false);
					break;
				} // switch state
			} else {/*InLocked*/
				
				background1Sprite.enabled 	= true;
				background2Sprite.enabled 	= false;
				familiarityObject.SetActive(false);
				girlTexture.color			= new Color(0f, 0f, 0f, 0.5f);
			} //if - state
		}//if - null
		
		/*Hot-Time*/
		{
			newSprite.enabled			= GameData.Instance.GetIsNewGirl(girlID);
		}
	} // SetData
	
	public IEnumerator	Test() {
		int		i 				= 10;
		
		if (i > 100) {
			yield return null;
		}
	}
	
	/// <summary>
	/// Reloads the portrait only if the girl id, emotion, dress or accessory flag changed since the
	/// last snapshot. After the check it stores a new copy of the current info in either case. The
	/// callback receives whether the image manager reported a reload, and false when nothing was
	/// loaded.
	/// </summary>
	public IEnumerator	ISetTexture(System.Action<bool> isChangedCallback) {
		bool isChanged			= false;
		MyGirlInfo myGirlInfo	= GameData.Instance.GetMyGirlInfo(girlID);
	
		if (myGirlInfo != null) {
			bool isTextureDirty	= textureGirlInfo == null || textureGirlInfo.Girlid != myGirlInfo.Girlid || textureGirlInfo.Emotion != myGirlInfo.Emotion || 
				textureGirlInfo.Dress != myGirlInfo.Dress || textureGirlInfo.AccessaryFlag != myGirlInfo.AccessaryFlag;
						
			if (isTextureDirty) {
				yield return StartCoroutine(GirlImageManager.Instance.GetGirlImage(myGirlInfo, GirlImageManager.IMAGE_TYPE.GIRLMAIN_CELL, (Texture2D tex, bool isReloaded) => {
					if (tex != null) {
						tex.wrapMode 		= TextureWrapMode.Repeat;
						girlTexture.mainTexture = tex;						
						girlTexture.mainTexture.wrapMode = TextureWrapMode.Repeat;
					}
					
					isChanged = isReloaded;
				}));
			}
			
			this.textureGirlInfo				= MyGirlInfo.CreateBuilder(myGirlInfo).Build();
		}
		
		if (isChangedCallback != null) {
			isChangedCallback(isChanged);
		}
	}
	
	public void 		SelectCell(bool isSelected) {
		if (selectSprite.enabled != isSelected) {
		}
		
		selectSprite.enabled 		= isSelected;
	}
	
	/// <summary>
	/// The reward badge shows only for girls whose state is 7, whose next familiarity time has been
	/// reached by server time, and whose emotion is neither 1 nor 2. For example, a next time of
	/// 100 at server time 90 leaves 10 seconds, so the badge hides. Every other case hides it.
	/// </summary>
	private void RewardCheck()
	{
		if ((GameData.Instance != null) && (GameData.Instance.user != null))
		{
			MyGirlInfo girlInfo = GameData.Instance.GetMyGirlInfo(girlID);
			if ((girlInfo != null) && (girlInfo.HasState) && (girlInfo.State == 7))
			{
				float time = (float)(girlInfo.NextFamiliarityTime - Session.Instance.GetServerTime());
				if (0 < time || girlInfo.Emotion == 1 || girlInfo.Emotion == 2)
				{
					if (rewardObject.activeSelf)
					{
						rewardObject.SetActive(false);
					}
				}
				else
				{
					if(!rewardObject.activeSelf)
					{
						rewardObject.SetActive(true);
					}
				}
			}
			else if (rewardObject.activeSelf)
			{
				rewardObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Uses the same fields as ISetTexture's dirty test, and also answers true when no snapshot or
	/// no girl info exists.
	/// </summary>
	public bool			GetIsTextureRefreshNeeded() {
		MyGirlInfo myGirlInfo	= GameData.Instance.GetMyGirlInfo(girlID);
		
		if (myGirlInfo != null && textureGirlInfo != null && myGirlInfo.Girlid == textureGirlInfo.Girlid && 
			myGirlInfo.Dress == textureGirlInfo.Dress && myGirlInfo.Emotion == textureGirlInfo.Emotion && myGirlInfo.AccessaryFlag == textureGirlInfo.AccessaryFlag) {
			return false;
		}
		
		return true;
	} // GetIsTextureRefreshNeeded
	
	/// <summary>
	/// Clears the new flag, tells the page about the click, and then collects the reward if its
	/// badge is visible.
	/// </summary>
	private void OnClick() {
		if(newSprite.enabled)
			GameData.Instance.DeleteNewGirl(girlID);
	
		girlMainPageCell.OnClickCell(this);
		if(rewardObject.activeSelf)
			OnClickReward();
	}
	
	/// <summary>
	/// Sends the girl's current info in a collect-familiarity request and shows the network loading
	/// dialog. The reward badge itself is left to RewardCheck.
	/// </summary>
	private void OnClickReward() {
		UXAudio.OnCashUp();
		
		if(newSprite.enabled)
			GameData.Instance.DeleteNewGirl(girlID);
		
		MyGirlInfo myGirlInfo		= GameData.Instance.GetMyGirlInfo(girlID);
		
		if (myGirlInfo != null) {
			MsgCollectFamiliarityReq req 		= MsgCollectFamiliarityReq.CreateBuilder().SetGirlInfo(myGirlInfo).Build();
			
			Session.Instance._.Send(req);
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, () => {
				GameData.Instance.NetworkTimeout(false);
			});
		}
	} // OnClickReward
} // end of GirlMainCell
