/*
 * Effect prefab controller. LoadEffect instantiates the prefab named for an EFFECT_TYPE under
 * Prefabs/Effect through ResourceManager and calls SetData, which scales an orthographic effect
 * camera to the screen's aspect ratio; ShowEffect also starts the animator's effect state. Play,
 * Pause, Resume and Stop drive the Animator by state and speed, and DeleteEffect destroys the
 * object. Animation events arrive through OnAnimationEvent: AnimationEnd goes to onFinishCallback,
 * any other name to onEventCallback.
 */
using UnityEngine;

public class UIEffect : MonoBehaviour {

	public enum EFFECT_TYPE {
		GIRL_EXPANSION,
	}

	[SerializeField] private Camera		effectCamera;
	[SerializeField] private Animator	effectAnimator;

	private GameObject	target;				// 팔로우할 대상
	private string		functionName;		// 이팩트가 끝났을 때 실행할 com.func (optional)

	private EFFECT_TYPE	effectType;

	public System.Action<UIEffect>	onFinishCallback;
	public System.Action<string>	onEventCallback;

	private	float	maxLifeTime;

	//--------------------------------------------------------------------------------------------------------
	// 생성 및 삭제

	public static UIEffect ShowEffect(EFFECT_TYPE _effectType) {
		UIEffect effect = LoadEffect(_effectType);
		if(effect != null) {
			effect.Play();
		}
		return effect;
	}

	public static UIEffect LoadEffect(EFFECT_TYPE _effectType) {
		GameObject go = Object.Instantiate(ResourceManager.Instance.Load("Prefabs/Effect/" + GetEffectPrefabNameByEffectType(_effectType), null)) as GameObject;
		if(go != null) {
			UIEffect effect = go.GetComponent<UIEffect>();
			effect.SetData(_effectType);
			return effect;
		}

		return null;
	}

	public void SetData(EFFECT_TYPE _effectType) {
		effectType = _effectType;

		if(effectCamera != null){
			// 이펙트 카메라 세팅
			float originalAspectRatio 	= 0.5625f;	// 원본 비율 16:9
			float aspectRatio 			= (float)Screen.height / (float)Screen.width;
			if(effectCamera.isOrthoGraphic){
				// Keeps the horizontal view width of 16:9: a 1440x1080 screen gives 0.75/0.5625,
				// so the size grows by a third; each call multiplies the current size.
				effectCamera.orthographicSize *= (aspectRatio / originalAspectRatio);
			}
		}
	}

	//--------------------------------------------------------------------------------------------------------
	// 제어

	// 플레이
	public void Play(){
		if(effectAnimator != null) {
			effectAnimator.Play("effect");
			// Speed goes back to 1 in case Pause left it at 0.
			effectAnimator.speed = 1f;
		}
	}

	// 일시정지
	public void Pause() {
		if(effectAnimator != null) {
			effectAnimator.speed = 0f;
		}
	}

	// 일시정지 해제
	public void Resume() {
		if(effectAnimator != null) {
			effectAnimator.speed = 1f;
		}
	}

	// 스톱
	public void Stop() {
		if(effectAnimator != null) {
			effectAnimator.Play("idle");
		}
	}

	// 아예 제거해버림
	public void DeleteEffect() {
		if(effectAnimator != null) {
			effectAnimator.Play("idle");
		}
		
		Destroy(this.gameObject);
	}
	
	public void OnAnimationEvent(string eventType) {
		if(eventType.Equals("AnimationEnd")){
			if(onFinishCallback != null) {
				onFinishCallback(this);
			}
		}
		else{

			if(onEventCallback != null) {
				onEventCallback(eventType);
			}
		}
	}

	//--------------------------------------------------------------------------------------------------------
	// private

	private static string GetEffectPrefabNameByEffectType(EFFECT_TYPE _effectType) {
		string prefabName = string.Empty;

		switch(_effectType) {
		case EFFECT_TYPE.GIRL_EXPANSION:
			prefabName 	= "GirlTranscendEffect";
			break;
		}

		return prefabName;
	}
}
