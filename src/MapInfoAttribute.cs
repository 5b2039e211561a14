/*
 * Shows one attribute row comparing player and opponent. The title is tinted when it is the main
 * attribute, both values are printed, and each gauge fills as its value over its own max, so 30 of
 * 120 gives 0.25.
 */
using UnityEngine;

public class MapInfoAttribute : MonoBehaviour 
{
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel playerValueLabel;
    [SerializeField]
    private UILabel opponentValueLabel;
    [SerializeField]
    private UISprite playerGaugeSprite;
    [SerializeField]
    private UISprite opponentGaugeSprite;

    public void SetData(bool isMainAttribute, int playerValue, int playerMaxValue, int opponentValue, int opponentMaxValue)
    {
        titleLabel.color = (isMainAttribute) ? new Color(0.88f, 0.43f, 0.18f, 1f) : Color.white;
        playerValueLabel.text = playerValue.ToString();
        opponentValueLabel.text = opponentValue.ToString();
        playerGaugeSprite.fillAmount = (float)playerValue / (float)playerMaxValue;
        opponentGaugeSprite.fillAmount = (float)opponentValue / (float)opponentMaxValue;
    }
}
