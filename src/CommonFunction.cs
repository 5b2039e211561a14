/*
 * Static helpers shared by UI and game-data code. The main groups are: packing string arrays, int
 * arrays and string dictionaries into ", "-joined text and back; NGUI scroll, color, lock and
 * tween helpers; arithmetic and merging for CarAttributes, S_Car and CarInfo; and text, time and
 * color formatting. Lookups go through GameData.Instance and popups through PopupManager. The only
 * shared state is the two delimiter strings, and encoding and decoding must use the same ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Toast;
using System.IO;

public class CommonFunction
{
	/// <summary>
	/// Joins entries when encoding. Decoding splits on each of its characters separately, ',' and '
	/// ', so stored values must contain neither.
	/// </summary>
	private static string delimiter = ", ";
	/// <summary>
	/// Separates key from value inside one dictionary entry; keys and values must not contain '/'.
	/// </summary>
	private static string dictionaryDelimiter = "/";

	public static void ScrollTo(UIScrollView draggablePanel, bool isVertical, bool scrollToFront, float strength = 13f)
	{
		Vector2 range = GetScrollViewRange(draggablePanel, isVertical);

		// range.x is the front end and range.y the back end, as returned by GetScrollViewRange;
		// the other two axes keep their current values.
		float to = scrollToFront ? range.x : range.y;
		Vector3 pos;
		
		if (isVertical)
			pos = new Vector3(draggablePanel.transform.localPosition.x, to, draggablePanel.transform.localPosition.z);
		else
			pos = new Vector3(to, draggablePanel.transform.localPosition.y, draggablePanel.transform.localPosition.z);
		
		SpringPanel.Begin(draggablePanel.gameObject, pos, strength);
	}

	public static Vector2 GetScrollViewRange(UIScrollView draggablePanel, bool isVertical)
	{
		// Only x and y are filled; the return converts the Vector4 to a Vector2 implicitly,
		// dropping z and w.
		Vector4 offset = Vector4.zero;
		
		Vector4 clipRange = draggablePanel.GetComponent<UIPanel>().clipRange;
		// clipRange holds centre x, centre y, width and height. For example, (0, 0, 400, 300)
		// gives topLeft (-200, -150) and bottomRight (200, 150).
		Vector2 topLeft = new Vector2(clipRange.x - clipRange.z * 0.5f, clipRange.y - clipRange.w * 0.5f);
		Vector2 bottomRight = new Vector2(clipRange.x + clipRange.z * 0.5f, clipRange.y + clipRange.w * 0.5f);
		
		if (isVertical)
		{
			// With the example clip, the vertical range is (150, -150 - bounds height); the
			// horizontal range is (-200, 200 - bounds width).
			offset.x = bottomRight.y;
			offset.y = topLeft.y - draggablePanel.bounds.size.y;
		}
		else
		{
			offset.x = topLeft.x;
			offset.y = bottomRight.x - draggablePanel.bounds.size.x;
		}

		return offset;
	}

	public static string StringArrayToString(string[] stringArray)
	{
		// Produces "a, b, c" with no trailing delimiter and "" for an empty array; every element
		// must be non-null because ToString is called on it.
		System.Text.StringBuilder builder = new System.Text.StringBuilder(string.Empty,256);
		
		for (int i = 0; i < stringArray.Length; ++i)
		{
			if (i > 0)
			{
				builder.Append(delimiter);
			}
			
			builder.Append(stringArray[i].ToString());
		}
		
		return builder.ToString();
	}
	
	public static string[] StringToStringArray(string dataString)
	{
		// RemoveEmptyEntries drops the empty piece between ',' and ' ', so "a, b" gives ["a",
		// "b"]; "a b" also splits, and "" gives an empty array.
		string[] stringArray = dataString.Split(delimiter.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
		
		return stringArray;
	}
	
	public static string StringDictionaryToString(Dictionary<string, string> dictionary)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder(string.Empty,256);
		
		bool isFirst = true;
		// Produces "k1/v1, k2/v2" in the dictionary's enumeration order.
		foreach (KeyValuePair<string,string> pair in dictionary)
		{
			if (isFirst)
				isFirst = false;
			else
				builder.Append(delimiter);
			
			builder.Append(pair.Key);
			builder.Append(dictionaryDelimiter);
			builder.Append(pair.Value);
		}
		
		return builder.ToString();
	}
	
	public static Dictionary<string, string> StringToStringDictionary(string dataString)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		string[] stringArray = dataString.Split(delimiter.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
		
		foreach (string str in stringArray)
		{
			// Each entry must split into at least two pieces. "k" or "k/" leaves one piece and
			// pair[1] throws; "k/v/w" keeps only "v". A repeated key makes Add throw
			// ArgumentException.
			string[] pair = str.Split(dictionaryDelimiter.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
			dict.Add(pair[0], pair[1]);
		}
		
		return dict;
	}
	
	public static string IntArrayToString(int[] intArray)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder(string.Empty,256);
		
		for (int i = 0; i < intArray.Length; ++i)
		{
			if (i > 0)
			{
				builder.Append(delimiter);
			}
			
			builder.Append(intArray[i].ToString());
		}
		
		return builder.ToString();
	}
	
	public static int[] StringToIntArray(string dataString)
	{
		string[] stringArray = dataString.Split(delimiter.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
		int[] intArray = new int[stringArray.Length];
		
		for (int i = 0; i < stringArray.Length; ++i)
		{
			// A piece that is not an integer makes int.Parse throw FormatException; "1, 2, 3"
			// gives [1, 2, 3].
			intArray[i] = int.Parse(stringArray[i]);
		}
		
		return intArray;
	}
	
	public static string InsertIntToIntString(int insertValue, string intString, bool unique = true)
	{
		int[] intArray = StringToIntArray(intString);
		List<int> intList = new List<int>(intArray);
		// When unique is true, earlier copies are removed first, so the value moves to the end:
		// inserting 3 into "3, 5, 3" gives "5, 3". When it is false, the result is "3, 5, 3, 3".
		if (unique)
		{
			intList.RemoveAll(delegate(int value) { return value == insertValue; });
		}
		
		intList.Add(insertValue);
		intArray = intList.ToArray();
		
		return IntArrayToString(intArray);
	}
	
	public static string DeleteIntFromIntString(int deleteValue, string intString)
	{
		int[] intArray = StringToIntArray(intString);
		List<int> intList = new List<int>(intArray);
		
		// Removes every occurrence; if the value is absent, the string is only re-serialized.
		intList.RemoveAll(delegate(int value) { return value == deleteValue; });
		intArray = intList.ToArray();
		
		return IntArrayToString(intArray);
	}
	
	/// <summary>
	/// Tests the last character of the string; the result picks between two text IDs in
	/// ReservedWordStringToNormalString.
	/// </summary>
	public static bool HasLastCharacter(string inputString)
	{
		// Null or empty input counts as false.
		if (string.IsNullOrEmpty(inputString))
			return false;
		
		char c = inputString[inputString.Length - 1];
		int ivalue = c;
		
		// 2, 4, 5, 9, L, M, N, R
		if (ivalue == 50 || ivalue == 52 || ivalue == 53 || ivalue == 57
			|| ivalue == 76 || ivalue == 108 //L l
			|| ivalue == 77 || ivalue == 109 //M m
			|| ivalue == 78 || ivalue == 110 //N n
			|| ivalue == 82 || ivalue == 114) //R r
			return false;
		
		// 1, 3, 6, 7, 8, 0
		if (ivalue == 49 || ivalue == 51 || ivalue == 54 || ivalue == 55 || ivalue == 56 || ivalue == 48)
			return true;
		
		// Inside 44032..55203, only codes whose offset from 44032 is a multiple of 28 give false;
		// 44032 gives false and 44033 gives true.
		if (ivalue >= 44032 && ivalue <= 55203 && (ivalue - 44032) % 28 == 0)
			return false;
		
		// Any other character, including other letters and punctuation, gives true.
		return true;
	}
	
	public static string ReservedWordStringToNormalString(string srcString, int girlID)
	{
		string newString = string.Copy(srcString);

		// If no girl info is found, the copy is returned with its tokens left untouched.
		S_GirlInfo girlInfo = GameData.Instance.GetSGirlInfo(girlID);
		if (girlInfo != null)
		{
			string girlName = GameData.Instance.GetContentText(girlInfo.Name);
			newString = newString.Replace("[#GIRLNAME]", girlName);
		    string appName = GameData.Instance.GetGameText(girlInfo.Appellation, null);
			newString = newString.Replace("[#GIRLAPPELLATION]", appName);
			// The name must already be resolved here, because its last character chooses
			// internal_text_5 (true) or internal_text_6 (false).
			newString = newString.Replace("[#WITH]", GameData.Instance.GetGameText(HasLastCharacter(girlName) ? "internal_text_5" : "internal_text_6"));
		}
		
		return newString;
	}

	public static void SetColor(GameObject gameObject, Color color)
	{
		// Passing true includes inactive children, and Unity also includes the object itself; the
		// alpha is overwritten along with the RGB values.
		UISprite[] sprites = gameObject.GetComponentsInChildren<UISprite>(true);
		UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>(true);
		UITexture[] textures = gameObject.GetComponentsInChildren<UITexture>(true);
		
		foreach (UISprite sprite in sprites)
		{
			sprite.color = color;
		}
		
		foreach (UILabel label in labels)
		{
			label.color = color;
		}
		
		foreach (UITexture texture in textures)
		{
			texture.color = color;
		}
	}

	public static void SetButtonEnabled(GameObject gameObject, bool enabled)
	{
		// Acts only on a BoxCollider on the object itself; with none, neither the collider nor the
		// color changes.
		BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();
		if (boxCollider != null)
		{
			boxCollider.enabled = enabled;
			if (enabled)
			{
				SetColor(gameObject, new Color(1.0f, 1.0f, 1.0f, 1.0f));
			}
			else
			{
				// Disabled buttons become grey at half alpha. Enabling resets them to opaque
				// white, which replaces any earlier tint.
				SetColor(gameObject, new Color(0.5f, 0.5f, 0.5f, 0.5f));
			}
		}
	}
	
	public static bool GetButtonEnabled(GameObject gameObject)
	{
		// Reads the collider flag, not the color; an object without a BoxCollider reports false.
		BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();
		if (boxCollider != null)
			return boxCollider.enabled;
		return false;
	}
	
	public static CarAttributes SumAttributes(CarAttributes attr1, CarAttributes attr2)
	{
		// Each attribute is summed field by field.
		CarAttributes newAttr = CarAttributes.CreateBuilder()
			.SetAttribCommon(attr1.AttribCommon + attr2.AttribCommon)
			.SetAttribAcc(attr1.AttribAcc + attr2.AttribAcc)
			.SetAttribDrift(attr1.AttribDrift + attr2.AttribDrift)
			.SetAttribMaxSpd(attr1.AttribMaxSpd + attr2.AttribMaxSpd)
			.SetAttribStability(attr1.AttribStability + attr2.AttribStability).Build();
		
		return newAttr;
	}
	
	public static CarAttributes SubtractAttributes(CarAttributes attr1, CarAttributes attr2)
	{
		// Same builder order as SumAttributes, subtracting field by field.
		CarAttributes newAttr = CarAttributes.CreateBuilder()
			.SetAttribCommon(attr1.AttribCommon - attr2.AttribCommon)
			.SetAttribAcc(attr1.AttribAcc - attr2.AttribAcc)
			.SetAttribDrift(attr1.AttribDrift - attr2.AttribDrift)
			.SetAttribMaxSpd(attr1.AttribMaxSpd - attr2.AttribMaxSpd)
			.SetAttribStability(attr1.AttribStability - attr2.AttribStability).Build();
		
		return newAttr;
	}
	
	public static CarAttributes MultiplyAttributes(float scalar, CarAttributes attr)
	{
		// The (int) cast truncates toward zero, so 0.5 * 7 gives 3 and 0.5 * -7 gives -3.
		CarAttributes newAttr = CarAttributes.CreateBuilder()
			.SetAttribCommon((int)(scalar * attr.AttribCommon))
			.SetAttribAcc((int)(scalar * attr.AttribAcc))
			.SetAttribDrift((int)(scalar * attr.AttribDrift))
			.SetAttribMaxSpd((int)(scalar * attr.AttribMaxSpd))
			.SetAttribStability((int)(scalar * attr.AttribStability)).Build();
		
		return newAttr;
	}
	
	public static int CalculatePerformance(CarAttributes attr)
	{
		int performance = 0;
		// Null attributes give 0.
		if (attr != null)
		{
			performance += attr.AttribCommon;
			performance += attr.AttribAcc;
			performance += attr.AttribDrift;
			performance += attr.AttribMaxSpd;
			// Acc 10, Drift 20, MaxSpd 30, Stability 40 and Common 5 give 105.
			performance += attr.AttribStability;
		}
		return performance;
	}
	
	public static S_Car MergeToSCar(S_Car sCar, CarInfo carInfo)
	{
		// A null carInfo returns the same sCar instance.
		if (carInfo == null)
			return sCar;
		
		// The builder starts as a copy of sCar, and each field present in carInfo overrides it;
		// Cartype maps to Id.
		S_Car.Builder newBuilder = S_Car.CreateBuilder(sCar);

		if (carInfo.HasCartype)
			newBuilder.SetId(carInfo.Cartype);
		if (carInfo.HasAttributes)
			newBuilder.SetAttributes(carInfo.Attributes);
		if (carInfo.HasColorTable)
			newBuilder.SetColorTable(carInfo.ColorTable);
		if (carInfo.HasColorIndex)
			newBuilder.SetColorIndex(carInfo.ColorIndex);
		
		return newBuilder.Build();
	}
	
	public static CarInfo MergeToCarInfo(S_Car sCar, CarInfo carInfo)
	{
		// The precedence is the reverse of MergeToSCar: carInfo keeps its own values, and sCar
		// only fills fields that carInfo lacks.
		if (sCar == null)
			return carInfo;
		
		CarInfo.Builder newBuilder = CarInfo.CreateBuilder(carInfo);
		
		if (!carInfo.HasCartype && sCar.HasId)
			newBuilder.SetCartype(sCar.Id);
		if (!carInfo.HasAttributes && sCar.HasAttributes)
			newBuilder.SetAttributes(sCar.Attributes);
		if (!carInfo.HasColorTable && sCar.HasColorTable)
			newBuilder.SetColorTable(sCar.ColorTable);
		if (!carInfo.HasColorIndex && sCar.HasColorIndex)
			newBuilder.SetColorIndex(sCar.ColorIndex);
		
		return newBuilder.Build();
	}
	
	public static string CarAttributesToString(CarAttributes attr)
	{
		// Common is not listed separately, but Total includes it through CalculatePerformance.
		string attrString = "Acc:" + attr.AttribAcc.ToString()	
			+ " Drift:" + attr.AttribDrift.ToString()
				+ " MaxSpd:" + attr.AttribMaxSpd.ToString()
				+ " Stb:" + attr.AttribStability.ToString()
				+ " Total:" + CalculatePerformance(attr).ToString();
		
		return attrString;
	}
	
	/// <summary>
	/// Inputs use a 1280x720 reference with x, y as the centre and y counted from the bottom. On
	/// 1920x1080, (640, 360, 200, 100) gives w 300, h 150 and the rect (810, 465, 300, 150).
	/// </summary>
	public static Rect MakeGUIRect(int x, int y, int width, int height)
	{
		float w = width/1280f * Screen.width;
		float h = height/720f * Screen.height;
		float nextx = x/1280f * Screen.width - w * 0.5f;
		float nexty = (1-y/720f) * Screen.height - h * 0.5f;
		return new Rect(nextx, nexty, w, h);
	}
	
	public static string MakeNGUIColorString(string str, Color color)
	{
		string r = Mathf.RoundToInt(color.r * 255).ToString("X2");
		string g = Mathf.RoundToInt(color.g * 255).ToString("X2");
		string b = Mathf.RoundToInt(color.b * 255).ToString("X2");
		// Builds NGUI "[RRGGBB]text[-]" markup and ignores alpha. Color (1, 0.5, 0) gives
		// "[FF8000]", since RoundToInt turns 127.5 into 128.
		string ngui = "[" + r + g + b + "]";
		
		ngui += str;
		ngui += "[-]";
		
		return ngui;
	}
	
	public static Color MakeColor(byte r, byte g, byte b, byte a = 255)
	{
		// Maps each byte 0..255 to 0..1; alpha defaults to opaque.
		return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}
	
	public static int GetNumParamInString(string str, int maxParam)
	{
		int paramCount = 0;
		// Checks each index from 0 to maxParam inclusive once. Only "{i:" with a colon counts, so
		// "{0}" does not. "{0:N0} {2:N0} {0:N0}" with maxParam 2 gives 2.
		for (int i = 0; i <= maxParam; i++)
		{
			if (str.IndexOf("{" + i.ToString() + ":") > -1)
				paramCount++;
		}
		
		return paramCount;
	}
	
	public static Texture2D RenderTextureToTexture2D(RenderTexture renderTexture, int width, int height, bool destroyRenderTexture = true)
	{
		Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
		
		RenderTexture currentRenderTexture = RenderTexture.active;
		// ReadPixels copies from RenderTexture.active, so the target is made active for the read
		// and the previous one is restored afterward.
		RenderTexture.active = renderTexture;
		texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		// Apply uploads the read pixels to the GPU copy of the texture.
		texture.Apply();
		RenderTexture.active = currentRenderTexture;
		
		// By default the render texture is destroyed, so callers must not use it again.
		if (destroyRenderTexture)
			UnityEngine.Object.Destroy(renderTexture);
		
		return texture;
	}

	public static bool CheckUnloadUnusedAssets(CommonFunction.UNLOAD_TYPE type)
	{
		bool retVal = false;

		// Only NONE returns false; every other value, including unlisted ones, returns true.
		switch (type)
		{
		case UNLOAD_TYPE.NONE: retVal = false; break;
		case UNLOAD_TYPE.SCENE_CHANGE: retVal = true; break;
		case UNLOAD_TYPE.MAIN_SUBSCENE_EXIT: retVal = true; break;
		case UNLOAD_TYPE.BATTLE_SUBSCENE_EXIT: retVal = true; break;
		case UNLOAD_TYPE.GIRLMAIN_AFTER_LOAD_IMAGE: retVal = true; break;
		case UNLOAD_TYPE.RELOAD_ALL_GIRL_IMAGE: retVal = true; break;
		default: retVal = true; break;
		}

		return retVal;
	}

	public static int GetCarGrade(CarInfo carInfo)
	{
		int grade = 0;
		if (carInfo != null)
		{
			// A grade stored on carInfo wins; otherwise the car type table is used. Null input or
			// an unknown type gives 0.
			if (carInfo.HasGrade)
			{
				grade = carInfo.Grade;
			}
			else
			{
				S_Car carType = GameData.Instance.GetCarType(carInfo.Cartype);
				if (carType != null)
				{
					grade = carType.Grade;
				}
			}
		}
		return grade;
	}

	public static void MsgCommonErrorHandling(int errorCode)
	{
		// Only insufficient cash or coin is handled; other codes do nothing.
		switch (errorCode)
		{
		case (int)ResAck.Types.ResAckCode.INSUFFICIENT_CASH:
			PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.NONE, GameData.Instance.GetGameText("buy_cash"), GameData.Instance.GetGameText("popup_common_move"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool b) {
				if (b)
				{
					// Confirming switches an open store popup to the purchase tab rather than
					// opening a second one.
					if (PopupManager.GetInstance().storePopup != null)
						PopupManager.GetInstance().storePopup.SetTapFocus((int)PopupManager.STORE_TAP_TYPE.PURCHASE_CASH);
					else
						PopupManager.GetInstance().AddStorePopup((int)PopupManager.STORE_TAP_TYPE.PURCHASE_CASH, false);
				}
			}, -1);
			break;
		case (int)ResAck.Types.ResAckCode.INSUFFICIENT_COIN:
			PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.NONE, GameData.Instance.GetGameText("buy_coin"), GameData.Instance.GetGameText("popup_common_move"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool b) {
				if (b)
				{
					if (PopupManager.GetInstance().storePopup != null)
						PopupManager.GetInstance().storePopup.SetTapFocus((int)PopupManager.STORE_TAP_TYPE.PURCHASE_GOLD);
					else
						PopupManager.GetInstance().AddStorePopup((int)PopupManager.STORE_TAP_TYPE.PURCHASE_GOLD, false);
				}
			}, -1);
			break;
		}
	}

	/// <summary>
	/// A null sprite starts nothing. The coroutine runs on coroutineObject, so Unity stops it if
	/// that object is deactivated or destroyed.
	/// </summary>
	public static void SetButtonLock(MonoBehaviour coroutineObject, UISprite sprite, bool open, bool useAnimation)
	{
		if (sprite != null)
		{
			coroutineObject.StartCoroutine(ISetButtonLock(sprite, open, useAnimation));
		}
	}

	/// <summary>
	/// Shows or hides the lock sprite, then sets the alpha of everything under its parent. The
	/// sprite must have a parent.
	/// </summary>
	public static IEnumerator ISetButtonLock(UISprite sprite, bool open, bool useAnimation)
	{
		if (!open)
		{
			sprite.enabled = true;
		}
		else
		{
			if (useAnimation)
			{
				float animationDuration = 0.7f;
				// Over 0.7 s the icon grows to 1.55x and fades out. Scale and alpha are then reset
				// before hiding it, so a later lock shows it at normal size.
				TweenScale.Begin(sprite.gameObject, animationDuration, new Vector3(1.55f, 1.55f, 1.0f));
				TweenAlpha.Begin(sprite.gameObject, animationDuration, 0.0f);
				yield return new WaitForSeconds(animationDuration);
				
				sprite.transform.localScale = Vector3.one;
				sprite.alpha = 1.0f;
				sprite.enabled = false;
			}
			else
			{
				sprite.enabled = false;
			}
		}

		// The siblings are dimmed only after the animation wait, so with animation they brighten
		// 0.7 s after the call.
		Transform parantTransform = sprite.gameObject.transform.parent;
		UISprite[] spriteArray = parantTransform.GetComponentsInChildren<UISprite>(true);
		UITexture[] textureArray = parantTransform.GetComponentsInChildren<UITexture>(true);
		UILabel[] labelArray = parantTransform.GetComponentsInChildren<UILabel>(true);
		
		foreach (UISprite _sprite in spriteArray)
		{
			// Only the lock sprite is skipped; every texture and label under the parent, the
			// parent's own included, is set to 0.5 or 1.
			if (_sprite != sprite)
				_sprite.alpha = open ? 1.0f : 0.5f;
		}
		
		foreach (UITexture _texture in textureArray)
		{
			_texture.alpha = open ? 1.0f : 0.5f;
		}
		
		foreach (UILabel _label in labelArray)
		{
			_label.alpha = open ? 1.0f : 0.5f;
		}
	}

	public static void SetButtonLock(MonoBehaviour coroutineObject, UISprite sprite, bool open, bool useAnimation, Color tint)
	{
		// The sprite must be non-null here.
		coroutineObject.StartCoroutine(ISetButtonLock(sprite, open, useAnimation, tint));
	}


	public static IEnumerator ISetButtonLock(UISprite sprite, bool open, bool useAnimation, Color tint)
	{
		if (!open)
		{
			sprite.enabled = true;
		}
		else
		{
			if (useAnimation)
			{
				float animationDuration = 0.7f;
				TweenScale.Begin(sprite.gameObject, animationDuration, new Vector3(1.55f, 1.55f, 1.0f));
				TweenAlpha.Begin(sprite.gameObject, animationDuration, 0.0f);
				yield return new WaitForSeconds(animationDuration);
				
				sprite.transform.localScale = Vector3.one;
				sprite.alpha = 1.0f;
				sprite.enabled = false;
			}
			else
			{
				sprite.enabled = false;
			}
		}

		Transform parantTransform = sprite.gameObject.transform.parent;
		UISprite[] spriteArray = parantTransform.GetComponentsInChildren<UISprite>(true);
		UITexture[] textureArray = parantTransform.GetComponentsInChildren<UITexture>(true);
		UILabel[] labelArray = parantTransform.GetComponentsInChildren<UILabel>(true);
		
		foreach (UISprite _sprite in spriteArray)
		{
			if (_sprite != sprite)
				_sprite.color = open ? Color.white : tint;
		}
		
		foreach (UITexture _texture in textureArray)
		{
			_texture.color = open ? Color.white : tint;
		}
		
		foreach (UILabel _label in labelArray)
		{
			_label.color = open ? Color.white : tint;
		}
	}

	public static void SetLabelColorByValue(UILabel label, bool isParts = false)
	{
		Color upValueColor = isParts ? new Color(0.65882355f, 0.9647059f, 0.06666667f) : new Color(0.6f, 1f, 1f);
		Color downValueColor = new Color(0.91764706f, 0.3764706f, 0.3764706f);
		
		// The label text must parse as an integer ("+5" does, "5%" throws); zero counts as an
		// increase.
		int value = int.Parse(label.text);
		
		label.color = (value >= 0) ? upValueColor : downValueColor;
	}

	public static void SetTweenOn(GameObject gameObject, bool playOn)
	{
		if (gameObject != null)
		{
			// Includes inactive children and the object itself; a null object is ignored.
			UITweener[] tweens = gameObject.GetComponentsInChildren<UITweener>(true);
			
			foreach (UITweener tween in tweens)
			{
				tween.enabled = playOn;
			}
		}
	}

	public static void SetLayerRecursively(GameObject gameObject, int layer)
	{
		if (gameObject != null)
		{
			for (int i = 0; i < gameObject.transform.childCount; ++i)
			{
				// Depth-first, with children set before their parent; null is ignored.
				SetLayerRecursively(gameObject.transform.GetChild(i).gameObject, layer);
			}
			
			gameObject.layer = layer;
		}
	}

	public static void SetActive(GameObject gameObject, bool active)
	{
		if (gameObject != null)
		{
			// Compares activeSelf, the object's own flag, so a child with activeSelf true under an
			// inactive parent is left unchanged.
			if (gameObject.activeSelf != active)
			{
				gameObject.SetActive(active);
			}
		}
	}

	public static void SendErrorReport(string errorMsg)
	{
		Toast.LogNCrash.LogNCrash.SendError("[ErrorReport] " + errorMsg);
	}

	// girl dress
	public static int GetGirlBasicDressTypeID(int girlID)
	{
		// boss has no dress
		int dressID = -1;
		if (!GameData.Instance.GetIsBossCharacter(girlID))
		{
			// Returns the Id of the first slot 1 item, or -1 if there is none.
			List<S_GirlItemInfo> listGirlItemInfo = GameData.Instance.GetSGirlItemInfoList(girlID);
			foreach (S_GirlItemInfo girlItemInfo in listGirlItemInfo)
			{
				if (girlItemInfo.Slot == 1)
				{
					dressID = girlItemInfo.Id;
					break;
				}
			}
		}
		return dressID;
	}

	public static int GetGirlJobDressTypeID(int girlID)
	{
		int dressID = -1;
		// The first slot 2 item; unlike the basic dress, bosses are not excluded.
		List<S_GirlItemInfo> listGirlItemInfo = GameData.Instance.GetSGirlItemInfoList(girlID);
		foreach (S_GirlItemInfo girlItemInfo in listGirlItemInfo)
		{
			if (girlItemInfo.Slot == 2)
			{
				dressID = girlItemInfo.Id;
				break;
			}
		}
		return dressID;
	}

	public static int GetGirlBikiniDressTypeID(int girlID)
	{
		int dressID = -1;
		List<S_GirlItemInfo> listGirlItemInfo = GameData.Instance.GetSGirlItemInfoList(girlID);
		foreach (S_GirlItemInfo girlItemInfo in listGirlItemInfo)
		{
			// Needs both slot 3 and a negative SellPrice; -1 if no item matches.
			if (girlItemInfo.Slot == 3 && girlItemInfo.SellPrice < 0)
			{
				dressID = girlItemInfo.Id;
				break;
			}
		}
		return dressID;
	}

	public static string MakeTimeString(float _sec, bool deleteMinute = false){
		int min = Mathf.FloorToInt(_sec/60.0f);
		int sec = Mathf.FloorToInt(_sec - (min*60.0f));
		// 125.4567 s gives min 2, sec 5 and ms 456, so "02:05.456"; with deleteMinute it gives
		// "125.456". Minutes over 99 print more digits.
		int ms = Mathf.FloorToInt(((_sec - Mathf.FloorToInt(_sec))) * 1000);
		string str = (deleteMinute)? string.Format("{0:0}.{1:000}", Mathf.FloorToInt(_sec), ms) : string.Format("{0:00}:{1:00}.{2:000}", min, sec, ms);
		return str;
	}

	public static Color Int32RGBToColor(int color)
	{
		// Reads packed 0xRRGGBB; the top byte is ignored and alpha is always 1, so 0xFF8000 gives
		// (1, 0.502, 0).
		float r = ((color >> 16) & 0xff) / 255.0f;
		float g = ((color >> 8) & 0xff) / 255.0f;
		float b = ((color >> 0) & 0xff) / 255.0f;
		return new Color(r, g, b, 1.0f);
	}
	
	public static int IntRound(int val, int digit)
	{
		int square = (int)Mathf.Pow(10, digit);
		// Rounds to the nearest multiple of 10^digit with halves going up: (1250, 2) gives 1300,
		// (1249, 2) gives 1200, (-1250, 2) gives -1200, and digit 0 returns val unchanged.
		int result = (int)Mathf.Floor(val / (float)square + 0.5f);

		return result * square;
	}

	public static void SaveLogToLocal(string logString)
	{
		string dirPath = Application.temporaryCachePath + "/Log/";
		string filename = "log";

		if (!Directory.Exists(dirPath)) 
			Directory.CreateDirectory(dirPath);

		// Appends to Log/log under the temporary cache path. Each entry starts with a newline and
		// a local timestamp, and GetBytes writes no byte-order mark.
		FileStream fs = File.Open(dirPath + filename, FileMode.Append);
		logString = "\n[" + System.DateTime.Now.ToString() + "] " + logString;
		byte[] bytes = new System.Text.UTF8Encoding(true).GetBytes(logString);
		fs.Write(bytes, 0, bytes.Length);
		fs.Close();
	}

	public static string GetCarNameWithModelHigh(string modelHigh)
	{
		S_Cars cars = GameData.Instance.GetCars();
		S_Car smallestGradeCar = null;
		for (int i = 0; i < cars.CarCount; ++i)
		{
			S_Car car = cars.GetCar(i);
			if (car.ModelHigh.Equals(modelHigh))
			{
				// The strict < keeps the first car found among equal grades; no match returns
				// null.
				if (smallestGradeCar == null || car.Grade < smallestGradeCar.Grade)
					smallestGradeCar = car;
			}
		}

		if (smallestGradeCar == null)
			return null;
		
		return GameData.Instance.GetCarName(smallestGradeCar.Name);
	}

	/// <summary>
	/// Input to CheckUnloadUnusedAssets; NONE is the only value that yields false.
	/// </summary>
	public enum UNLOAD_TYPE : int
	{
		NONE = -1,
		SCENE_CHANGE = 0,
		MAIN_SUBSCENE_EXIT = 1,
		BATTLE_SUBSCENE_EXIT = 2,
		GIRLMAIN_AFTER_LOAD_IMAGE = 3,
		RELOAD_ALL_GIRL_IMAGE = 4,
	}

	public static string GetRandomLoadingTip(int tipNumber)
	{
		string loadingTip = string.Empty;
		string loadingTipTextID = "LoadingTip_" + tipNumber.ToString();
		int maxItem;
		string maxItemString = GameData.Instance.GetContentText(loadingTipTextID + "_max");
		if (int.TryParse(maxItemString, out maxItem))
		{
			// Range on ints excludes its upper bound, hence the +1. For tip 3 with a max of "5", a
			// pick of 4 reads "LoadingTip_304", with no separator before the two digits. A max
			// text that is not an integer returns "".
			loadingTip = GameData.Instance.GetContentText(string.Format(loadingTipTextID + "{0:00}", UnityEngine.Random.Range(1, maxItem+1)));
		}
		return loadingTip;
	}
}
