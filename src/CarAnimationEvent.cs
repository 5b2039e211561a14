/*
 * Forwards Unity's visibility callbacks to a BattleCar and turns a text event argument into a
 * crossfade to the left or right turn animation.
 */
using UnityEngine;




public class VisibleSender : MonoBehaviour
{
    public BattleCar myCar;
    void OnBecameVisible()
    {
        if (myCar == null)
            return;

        myCar.OnBecameVisible();
    }

    void OnBecameInvisible()
    {
        if (myCar == null)
            return;

        myCar.OnBecameInvisible();
    }
}


/// <summary>
/// car animation을 텍스트로 이벤트를 호출하고자 만든 클래스 이다.
/// </summary>
public class CarAnimationEvent : MonoBehaviour 
{

	void OnEvent(string animationName){
		// Checked in order, so a name containing both words plays the left turn.
		if( animationName.Contains("left" ) ){
			this.animation.CrossFade("turn_left");
		}else if( animationName.Contains("right") ){
			this.animation.CrossFade("turn_right");
		}
	}
}
