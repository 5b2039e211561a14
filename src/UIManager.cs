/*
 * Battle-scene UI manager held in a static instance: Awake registers it, sets the sub-scene prefab
 * folder and allocates one slot per BATTLE_SUB_SCENES value, and OnDestroy clears the instance
 * again.
 */
using UnityEngine;

/// <summary>The battle scene's interface: its sub scenes, the race HUD and the currency panel.</summary>
public class UIManager : SubSceneUIManager
{
	private static UIManager instance = null;
	public static UIManager GetInstance() { return instance; }

	public HUD hud;
	public FuelCreditGoldPanel fuelCreditGoldPanel;
	[HideInInspector] public BattleCar playerCar;

	/// <summary>
	/// Stays SCENARIO until SetRaceMode is called.
	/// </summary>
	private BATTLE_MODE raceMode = BATTLE_MODE.SCENARIO;

	public BATTLE_MODE RaceMode
	{
		get { return raceMode; }
	}

	void Awake()
	{
		// The instance is set before base.Awake runs, so code reached from base.Awake can already
		// find this manager through GetInstance.
		instance = this;
		base.Awake();

		subScenePath = "Prefabs/UI/SubScene/BattleScene/";
		sceneGroup = new SubScene[(int)BATTLE_SUB_SCENES.COUNT];
	}

	void OnDestroy()
	{
		// The instance is cleared only when this object is the registered one, so destroying an
		// older copy leaves a newer one in place.
		if (instance == this)
			instance = null;
	}

	public void ReplaceSubScene(BATTLE_SUB_SCENES subSceneType, SCENE_TRANSITION_TYPE transitionType = SCENE_TRANSITION_TYPE.NONE)
	{
		ReplaceSubScene((int)subSceneType, transitionType);
	}

	protected override string GetSubSceneNameString(int subSceneType)
	{
		return ((BATTLE_SUB_SCENES)subSceneType).ToString();
	}

	public void ShowHUD()
	{
		hud.gameObject.SetActive(true);
	}

	public void HideHUD()
	{
		hud.gameObject.SetActive(false);
	}

	public void SetRaceMode(BATTLE_MODE mode)
	{
		raceMode = mode;
	}
}
