/*
 * Lets a user step through each distinct car model and its colours in the garage view with
 * on-screen buttons. Enter builds a sorted dictionary keyed by ModelHigh, keeping the first car
 * found for each model. RefreshCar then hands the garage a function that yields the car at
 * carDisplayIndex in colour carColorIndex. The OnGUI buttons move both indices with wrap-around
 * and call RefreshCar again, while labels show the model, its position and the colour's diffuse
 * RGB.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SSMentholroom : SubScene
{
	
	/// <summary>
	/// Caches the dictionary size so the car buttons can wrap around.
	/// </summary>
	private int carDictCount = 0;
	/// <summary>
	/// Zero-based position in the dictionary's key order.
	/// </summary>
	private int carDisplayIndex = 0;

	
	private int carColorCount = 0;
	/// <summary>
	/// The colour buttons keep this between 1 and carColorCount; RefreshCar sets it to 0 when it
	/// exceeds the current car's colour count.
	/// </summary>
	private int carColorIndex = 0;

	
	private S_Car curCar;
	private S_Color curColor;

	
	/// <summary>
	/// Sorted by model string, so stepping through cars follows key order rather than table order.
	/// </summary>
	private SortedDictionary<string, S_Car> carDict;


	
	private float diffR = 0f;
	private float diffG = 0f;
	private float diffB = 0f;



	public override void OnClickAndroidBackButton()
	{
		OnClickBack();
	}

	public override IEnumerator InitSubScene()
	{
		yield return null;
	}

	public override IEnumerator Enter(SubSceneParameter param = null)
	{
		MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.WHITESPACE);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStylePrevButton(this.gameObject, "OnClickBack");

		carDisplayIndex = 0;
		// Starts the colour at 1, the lowest value the colour buttons wrap to.
		carColorIndex = 1;
		InitCarDictionary();
		RefreshCar();

		yield return null;
	}

	public override IEnumerator OnFinishSceneTransition()
	{
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.MENTHOL_ROOM);
		yield return null;
	}

	private void InitCarDictionary()
	{
		if (!GameData.Instance)
			return;

		GameData gd = GameData.Instance;
		carDict = new SortedDictionary<string, S_Car>();
		carDictCount = 0;
		carColorCount = 0;

		for (int i = 0; i < gd.GetCarCount(); ++i)
		{
			String modelStr = gd.GetSCarAtIndex(i).ModelHigh;
			// Cars sharing a ModelHigh keep only the first one found, so three cars with one model
			// give a single entry.
			if (!carDict.ContainsKey(modelStr))
				carDict.Add(modelStr, gd.GetSCarAtIndex(i));
		}

		carDictCount = carDict.Count;

		foreach (KeyValuePair<string, S_Car> kvp in carDict)
		{
		}
	}

	private void RefreshCar()
	{
		if (!GameData.Instance)
			return;

		GameObject targetObject = GameObject.Find("CarInGarage");
		if (targetObject == null)
			return;

		targetObject.SetActive(true);
		CarInGarage carinGarage = targetObject.GetComponent<CarInGarage>();

		GameData gd = GameData.Instance;

		// Walks the dictionary to position carDisplayIndex, then builds a copy of that car with
		// the chosen colour index and looks up its colour record for the labels.
		Func<List<S_Car>> f = () =>
		{
			List<S_Car> result = new List<S_Car>();
			int count = 0;

			foreach (KeyValuePair<string, S_Car> kvp in carDict)
			{
				if (carDisplayIndex == count)
				{
					curCar = kvp.Value;

					carColorCount = gd.GetColorCount(curCar.ColorTable);

					// For example, with 4 colours, an index of 5 drops to 0.
					if (carColorCount < carColorIndex)
						carColorIndex = 0;

					curCar = S_Car.CreateBuilder(curCar).SetId(curCar.Id).SetColorTable(curCar.ColorTable).SetColorIndex(carColorIndex).Build();
					break;
				}

				++count;
			}

			curColor = GameData.Instance.GetColorTable2(curCar.ColorTable, curCar.ColorIndex);
			result.Add(curCar);

			return result;
		};

		// The garage shows the car picked here, in the colour picked
		carinGarage.SetGetCarListFunction(() => f().ConvertAll(car => CarInfo.CreateBuilder().SetCartype(car.Id).SetColorTable(car.ColorTable).SetColorIndex(car.ColorIndex).Build()));
		carinGarage.multipleMode = false;
		carinGarage.OnUserdataChange();
	}

	public override void Exit()
	{
		GameObject targetObject = GameObject.Find("CarInGarage");
		if (targetObject)
		{
			targetObject.SetActive(true);
			CarInGarage carinGarage = targetObject.GetComponent<CarInGarage>();
			// Passing null removes the function this screen gave the garage, and the refresh
			// follows that change.
			carinGarage.SetGetCarListFunction(null);
			carinGarage.multipleMode = false;
			carinGarage.OnUserdataChange();
		}

		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.ALL);
	}

	void OnClickBack()
	{
		UXAudio.OnBack();

		MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	void OnGUI()
	{
		if (!GameData.Instance)
			return;

		
		int GUI_WIDTH = Screen.width;
		int GUI_HEIGHT = Screen.height;
		int LEFT_WIDTH = GUI_WIDTH / 6;
		int LEFT_HEIGHT = GUI_HEIGHT / 8;

		GameData gd = GameData.Instance;

		
		// The four buttons sit 80 pixels above the bottom at a tenth, three, five and seven tenths
		// of the width. On a 1000-pixel screen that is x 100, 300, 500 and 700, each 166 wide.
		if (GUI.Button(new Rect((GUI_WIDTH / 10) * 1, Screen.height - 80, LEFT_WIDTH, LEFT_HEIGHT), "< Car"))
		{
			carDisplayIndex--;

			// Stepping back from the first car wraps to the last; with 5 models, -1 becomes 4.
			if (carDisplayIndex < 0)
				carDisplayIndex = carDictCount - 1;

			RefreshCar();
		}

		if (GUI.Button(new Rect((GUI_WIDTH / 10) * 3, Screen.height - 80, LEFT_WIDTH, LEFT_HEIGHT), "Car >"))
		{
			carDisplayIndex++;

			if (carDisplayIndex >= carDictCount)
				carDisplayIndex = 0;

			RefreshCar();
		}

		
		if (GUI.Button(new Rect((GUI_WIDTH / 10) * 5, Screen.height - 80, LEFT_WIDTH, LEFT_HEIGHT), "< Color(" + carColorIndex + ")"))
		{
			carColorIndex--;

			// Stepping back from 1 wraps to the highest colour; with 4 colours, 1 becomes 0 and
			// then 4.
			if (carColorIndex <= 0)
				carColorIndex = carColorCount;

			RefreshCar();
		}

		
		if (GUI.Button(new Rect((GUI_WIDTH / 10) * 7, Screen.height - 80, LEFT_WIDTH, LEFT_HEIGHT), "(" + carColorIndex + ")Color >"))
		{
			carColorIndex++;

			// Stepping past the last colour wraps to 1; with 4 colours, 5 becomes 1.
			if (carColorIndex > carColorCount)
				carColorIndex = 1;

			RefreshCar();
		}

		
		if (curCar != null && curColor != null)
		{
			// Shows the position one-based, so index 0 of 5 reads "1/5".
			GUI.Label(new Rect(30, 100, 400, 40), "" + (carDisplayIndex + 1) + "/" + (carDictCount) + "  " + curCar.ModelHigh);

			int diffuse = curColor.Diffuse;
			// rgb순
			string diffuseText = ((diffuse >> 16) & 255) + ":" + ((diffuse >> 8) & 255) + ":" + (diffuse & 255);
			GUI.Label(new Rect(30, 120, 400, 40), "rgb: " + diffuseText);

			// These automatic-layout labels, some empty, add vertical space above the sliders,
			// which stack below them.
			GUILayout.Label("|                           |");
			GUILayout.Label(string.Empty);
			GUILayout.Label(string.Empty);
			GUILayout.Label(string.Empty);
			GUILayout.Label(string.Empty);
			GUILayout.Label(string.Empty);
			GUILayout.Label(string.Empty);
			GUILayout.Label(string.Empty);
		   
			GUILayout.Label(" Diffuse R");
			// Each frame, each slider is given the matching channel of curColor, and its returned
			// value is stored in diffR, diffG or diffB.
			diffR = GUILayout.HorizontalSlider((diffuse >> 16) & 255, 0f, 255f);
			GUILayout.Label(string.Empty);
			GUILayout.Label(string.Empty);
			diffG = GUILayout.HorizontalSlider((diffuse >> 8) & 255, 0f, 255f);
			GUILayout.Label(string.Empty);
			GUILayout.Label(string.Empty);
			diffB = GUILayout.HorizontalSlider(diffuse & 255, 0f, 255f);			
		}
		

	}
}
