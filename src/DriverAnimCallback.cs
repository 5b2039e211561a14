using UnityEngine;

public class DriverAnimCallback : MonoBehaviour {	
	[SerializeField]
	private Animator effectAnimator;			//애니메이터 드라이버
	
	//애니메이션이 끝났을때 발생하는 함수
	public void AnimaionCallback() {
		// Called from an animation event at the end of the clip; removes the whole effect object.
		Destroy(gameObject);
	}
}
