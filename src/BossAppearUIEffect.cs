using UnityEngine;

/// <summary>
/// 보스 등장할 때 화면 가운데 BOSS 타이틀 연출
/// </summary>
public class BossAppearUIEffect : MonoBehaviour
{
    public UITexture[] bossLetterTextures;  //B O S S 를 하나씩 모션을 주기 위한 데이터

	// Use this for initialization
	void Start () 
    {
        // Letters start invisible until a tween fades them in.
        for(int i=0;i<bossLetterTextures.Length;++i)
        {
            bossLetterTextures[i].alpha = 0;
        }
	}

    public void StartTween(int index, bool isStart)
    {
        //0번이 등장, 1번이 퇴장
        UITweener [] tweens = bossLetterTextures[index].gameObject.GetComponents<UITweener>();

        foreach(UITweener tween in tweens)
        {
            // Group 0 plays on appearance and group 1 on exit, and index must be within
            // bossLetterTextures.
            if (tween.tweenGroup == (isStart ? 0 : 1))
            {
                tween.PlayForward();
            }            
        }
    }
}
