/*
 * Shows one numbered cell with an optional bonus icon and either an open or a dimmed look. SetData
 * is the single entry point: it stores the index, bonus and open state in public fields and then
 * draws them.
 */
using UnityEngine;

public class BattleRaceCell : MonoBehaviour {

    [SerializeField]
    private UISprite backgroundSprite;

    [SerializeField]
    private UISprite bonusIconSprite;

    [SerializeField]
    private UILabel indexLabel;

    // 선택시 함수 콜을 위한 변수
    public GameObject target;
    public string functionName;

    // 열린 셀인지
    public bool isOpened = false;
    // 몇번째 (1부터 시작)
    public int index = -1;
    // 보상 (1~4)
    public int bonus = -1;

    /// <summary>
    /// The label is written last, from the stored field, so index 3 shows "3". The parameter named
    /// bonus hides the field of the same name, and SetBonusIcon then sets that field.
    /// </summary>
    public void SetData(int _index, int bonus, bool isOpened)
    {
        index = _index;
        SetBonusIcon(bonus);
        SetIsOpened(isOpened);
        
        indexLabel.text = index.ToString();
    }

    private void SetBonusIcon(int _bonus) 
    {
        bonus = _bonus;
        // A zero or negative bonus hides the icon. Values above 4 leave the icon enabled with
        // whatever sprite name it already had.
        if (bonus > 0)
        {
            bonusIconSprite.enabled = true;
            switch (bonus)
            {
                case 1:
                    bonusIconSprite.spriteName = "bonus_car";
                    break;
                case 2:
                    bonusIconSprite.spriteName = "bonus_coin";
                    break;
                case 3:
                    bonusIconSprite.spriteName = "bonus_gallery";
                    break;
                case 4:
                    bonusIconSprite.spriteName = "bonus_skill";
                    break;
            }
        }
        else 
        {
            bonusIconSprite.enabled = false;
        }
    }

    private void SetIsOpened(bool _isOpened)
    {
        isOpened = _isOpened;
        if (isOpened)
        {
            GetComponent<BoxCollider>().enabled = true;
            backgroundSprite.color = Color.white;
            bonusIconSprite.color = Color.white;
        }
        else
        {
            GetComponent<BoxCollider>().enabled = true;
            // Cells that are not open have both the background and the icon tinted grey, at 0.4
            // per colour channel and 0.8 alpha.
            backgroundSprite.color = new Color(0.4f, 0.4f, 0.4f, 0.8f);
            bonusIconSprite.color = new Color(0.4f, 0.4f, 0.4f, 0.8f);
        }
    }
}
