using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoosterButton : MonoBehaviour 
{
    /// <summary>
    /// Target which must have 'FunctionName'
    /// </summary>
	public GameObject Target;
    public string FunctionName;

    public UISprite nitroGaugeSprite;       //부스터 충전 게이지.
    public UISprite nitroUseSprite;         //부스터 사용 중일 때 게이지가 떨어지는 연출을 보여줌
    public UISprite nitroIconSprite;        //부스터 이미지
    public UISprite buttonEffectSprite;     //부스터 이미지 뒤쪽 발광 연출

    public Color nitroUseColor;   //부스터 사용 시 아이콘 색상
    public UILabel nitroNumLabel;   //부스터 횟수 수치표시

    public virtual void OnPress(bool isPressed)
    {
        if (enabled && Target != null)
        {
            Target.SendMessage(FunctionName, isPressed, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Only the label changes; the gauge sprites are untouched.
    /// </summary>
    public void SetNitroNum(int nitroCount)
    {
        nitroNumLabel.text = nitroCount.ToString();
    }

    //부스터 사용 시 연출
    public void UseBoosterAnimation(float duration)
    {
        nitroGaugeSprite.gameObject.SetActive(false);
        nitroUseSprite.gameObject.SetActive(true);
        nitroUseSprite.fillAmount = 1.0f;

        nitroIconSprite.color = nitroUseColor;

        buttonEffectSprite.gameObject.SetActive(false);

        // Effects are set up before the drain starts, and the coroutine restores them when it
        // ends.
        StartCoroutine("IUseBoosterAnimation", duration);
    }

    //게이지가 떨어지는 것처럼 보여지게 하는 애니메이션
    public IEnumerator IUseBoosterAnimation(float duration)
    {
        float startTime = Time.time;

        float elapsedTime = 0;

        // A duration of zero or less skips the loop, and the button is restored on the same call.
        while (elapsedTime < duration)
        {
            elapsedTime = Time.time - startTime;

            // With duration 2 and 0.5 seconds elapsed, ratio is 0.25, so the fill shows 0.75. On
            // the last pass ratio can pass 1 because elapsed time can exceed duration.
            float ratio = elapsedTime / duration;

            ratio = 1.0f - ratio;   //거꾸로 1->0 가 가능하도록 뒤집어줌

            nitroUseSprite.fillAmount = ratio;

            yield return null;
        }

        // The charge gauge, white icon and glow come back only after the drain has finished.
        nitroUseSprite.gameObject.SetActive(false);
        nitroGaugeSprite.gameObject.SetActive(true);

        nitroIconSprite.color = Color.white;

        nitroUseSprite.gameObject.SetActive(false);
        buttonEffectSprite.gameObject.SetActive(true);

        yield return null;
    }
    
}
