/*
 * Draws one paint swatch from a colour-table entry. When clicked, it hands its own GameObject to a
 * receiver chosen by the caller through SendMessage, and the receiver can then read back the table
 * name and index. SetData must run first, since it stores both the lookup keys and the callback
 * target.
 */
using UnityEngine;

public class CarCustomizeColorCell : MonoBehaviour {

    [SerializeField]
    private UISprite colorSprite;

    [SerializeField]
    private UISprite coverSprite;

    [SerializeField]
    private UITexture specularTexture;

    // 선택시 함수 콜을 위한 변수
    private GameObject target;
    private string functionName;

    private string colorTable;
    private int colorIndex = -1;

    public string GetColorTable()
    {
        return colorTable;
    }

    public int GetColorIndex()
    {
        return colorIndex;
    }

    public void SetData(string _colorTable, int _colorIndex, GameObject _target, string _functionName)
    {
        target = _target;
        functionName = _functionName;
        colorTable = _colorTable;
        colorIndex = _colorIndex;
		
        S_Color sColor = GameData.Instance.GetColorTable2(colorTable, colorIndex);

        // If the entry is missing, the sprite keeps whatever look it had before.
        if (sColor != null)
        {
            // UIDiffuse and UIMinor pack red, green and blue in bits 16-23, 8-15 and 0-7. For
            // example, 0xFF8000 gives (1, 0.502, 0).
            Color diffuseColor = new Color(((sColor.UIDiffuse >> (16)) & 0xFF) / 255f, ((sColor.UIDiffuse >> 8) & 0xff) / 255f, (sColor.UIDiffuse & 0xFF) / 255f);
            Color minorColor = new Color(((sColor.UIMinor >> (16)) & 0xFF) / 255f, ((sColor.UIMinor >> 8) & 0xff) / 255f, (sColor.UIMinor & 0xFF) / 255f);
            // Equal colours draw a flat swatch. Different ones draw a vertical gradient, with
            // diffuse at the top and minor at the bottom.
            if (diffuseColor.Equals(minorColor))
            {
                colorSprite.type = UIBasicSprite.Type.Simple;
                colorSprite.color = diffuseColor;
            }
            else
            {
                colorSprite.type = UIBasicSprite.Type.SimpleGradient;
                colorSprite.gradientTop = diffuseColor;
                colorSprite.gradientBottom = minorColor;
            }

            if (sColor.ReflectionIntensity > 0.05f)
            {
                specularTexture.enabled = true;
                coverSprite.spriteName = "customizing_colorup";
            }
            else
            {
                specularTexture.enabled = false;
                coverSprite.spriteName = "customizing_flatup";
            }
        }
    }

    void OnClickCell()
    {
        // Without a target or a function name, the component disables itself and sends nothing.
        // DontRequireReceiver keeps a missing method from raising an error.
        bool isValidMessage = target != null && !string.IsNullOrEmpty(functionName);
        enabled = isValidMessage;
        if (isValidMessage)
        {
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }

}
