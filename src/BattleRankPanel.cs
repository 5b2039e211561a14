/*
 * Each frame during a race, compares the player and enemy cars' distance progress from the
 * BattleManager found in Start, and when the leader changes, tweens this panel to one of two local
 * heights.
 */
using UnityEngine;

public class BattleRankPanel : MonoBehaviour {

	public BattleManager battleMgr;

	/// <summary>
	/// Starts true, so no tween runs until the enemy first pulls ahead; equal distances never move
	/// the panel.
	/// </summary>
	private bool isPlayerFirst = true;

	// Use this for initialization
	void Start () {
		battleMgr	= GameObject.Find("BattleManager").GetComponent<BattleManager>();
	}
	
	// Update is called once per frame
	void Update () {
	
		if( battleMgr.raceState == RACE_STATE.RACING )
		{
			float playerDistance	= battleMgr.playerCar.GetDistanceProgress();
			float enemyDistance		= battleMgr.enemyCar.GetDistanceProgress();
			
			if(playerDistance > enemyDistance && isPlayerFirst == false){
				isPlayerFirst = true;
			
				MovePanel(isPlayerFirst);
			}
			else if(playerDistance < enemyDistance && isPlayerFirst == true){
				isPlayerFirst = false;
				
				MovePanel(isPlayerFirst);
			}
		}

	}
	
	private void MovePanel(bool isPlayerFirst) {
	
		iTween.MoveTo(gameObject, iTween.Hash("time", 0.3f,
											  "islocal", true,
												"position", new Vector3(0, isPlayerFirst?74: 149),
											  "easetype", iTween.EaseType.easeInOutBounce));
	
	}
}
