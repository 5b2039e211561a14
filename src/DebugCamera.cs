/*
 * Collects log messages into a color-tagged rich-text buffer for an on-screen debug view and keeps
 * that buffer bounded. Subclasses call Enable_Callback to add CaptureLog to
 * SystemLogCallbackManager.logCallbacks, and Disable_Callback to remove it and clear the text.
 * Each captured message is appended by CaptureLog, which then calls cut_StringInHalf to drop
 * roughly the oldest third of the lines once the text grows too long. Start sets up the attached
 * camera so it renders over the scene with a depth-only clear.
 */
using UnityEngine;
using System.Security.Cryptography;

public class DebugCamera : MonoBehaviour {

	protected Camera debugCamera;

	//우측 상단에서 로그 출력관련
	private string scrollViewText = "";
	/// <summary>
	/// cut_StringInHalf trims only after the text passes three times this value, which is 15000
	/// characters by default.
	/// </summary>
	private int MAX_CHARACTER = 5000; //최대 출력 글자수

	private Vector3 scrollViewVector = Vector3.zero;
	private GUIStyle scrollViewTextFont = new GUIStyle();


	private int char_Number_error =0; //로그 및 에러 갯수 체크
	private int char_Number_log =0;
	private int char_Number_warning =0;

#region Unity_Callback_Functions
	void Awake () {
		Destroy (gameObject);
	}

	void OnDestroy () {
	}

	protected void Disable_Callback () {
		SystemLogCallbackManager.logCallbacks -= new Application.LogCallback(CaptureLog);	//Don't listen to this logCallBack Please..
		Restart_Labels ();
	}
	
	protected void Enable_Callback () {
		// Removal in Disable_Callback works with a newly created delegate because delegates for
		// the same instance method and target compare equal.
		SystemLogCallbackManager.logCallbacks += new Application.LogCallback(CaptureLog);	//Listen
	}

	
	private void Restart_Labels () {
		scrollViewText = "";
	}
	
	protected virtual void Start (){
		debugCamera = GetComponent<Camera>();
		if( debugCamera == null )
			Destroy(gameObject);
		if( GetComponent<GUILayer>() == null )
			Destroy(gameObject);
			
		init_Text();
			
		float maxDepth = 0.0f;
		foreach(Camera cam in Camera.allCameras){
			maxDepth = ((cam.depth > maxDepth)?(cam.depth):(maxDepth));	
		}
			
		// A depth of 10 with a depth-only clear draws this camera after any camera with lower
		// depth and keeps their image underneath.
		debugCamera.depth = 10.0f;
		debugCamera.clearFlags = CameraClearFlags.Depth;
			
		camera.SetTargetBuffers (Display.main.colorBuffer, Display.main.depthBuffer);
	}
	
#endregion

	//logCallback 등록 후 해당 로그들이 보임
	//크기 조심해서 수정바람. iOS에서 빌드시 스택째 올라옴
	private void CaptureLog(string condition, string stacktrace, LogType type){
		// Everything is recorded while GameData.Instance is null; messages are skipped only when
		// an instance exists with bDebug false.
		if((GameData.Instance != null) && !GameData.Instance.bDebug )	return;

		scrollViewText += "\n"; //줄바꿈
		switch (type) {
			case LogType.Log:
				scrollViewText += "<color=green>";
				break;
				
			case LogType.Error:
			case LogType.Exception:
				scrollViewText += "<color=red>";
				break;
				
			case LogType.Assert:
			case LogType.Warning:
				scrollViewText += "<color=orange>";			
				break;
			default:
				break;
		}

		scrollViewText += condition;
		scrollViewText += "</color>";
		
		cut_StringInHalf ();
		// The y offset is set after every append, so the scroll position is pushed past the end of
		// the text.
		scrollViewVector.y = 65535f;
	}
	
	private void cut_StringInHalf () {
		// For example, 30 lines over the limit restart from index 10, and nothing is kept before
		// the first line from there that holds a "<color=" tag; each kept line gets its "\n" back.
		if( scrollViewText.Length > MAX_CHARACTER * 3){
			string[] temp_CutString = scrollViewText.Split ("\n"[0]);
			scrollViewText = "";
			int enterNumber = temp_CutString.Length - 1;
			if(enterNumber > 0){
				bool addedToUsefulLine=false;
				for(int c=temp_CutString.Length / 3; c < temp_CutString.Length;c++){
					if(temp_CutString[c].Contains("<color=")){
						addedToUsefulLine = true;
					}
					
					if(addedToUsefulLine){
						scrollViewText += temp_CutString[c]+"\n";
					}
				}
			}
		}
	}
	
	
	private void set_TextSize_To (int size) {
	}

	private void init_Text () {
		set_TextSize_To( (int)(Screen.dpi / 10) );
		// For example, a screen reporting 320 dpi gives a font size of 32.
		scrollViewTextFont.fontSize = (int)(Screen.dpi / 10);
	}

	protected virtual void Update () {
		if((GameData.Instance != null) && !GameData.Instance.bDebug)	return;
	}
}
