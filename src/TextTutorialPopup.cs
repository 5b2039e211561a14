/*
 * Places a text tutorial bubble at a given position and sizes its background to fit the printed
 * label text.
 */
using UnityEngine;

public class TextTutorialPopup : Popup
{
    [SerializeField] UILabel titleLabel;
    [SerializeField] UILabel contextLabel;
    [SerializeField] UILabel actionLabel;
    [SerializeField] UISprite bg;

    /// <summary>
    /// Works like the other popups' depth setup but adds 1000 first so the bubble draws above them.
    /// Example: a base depth of 5 becomes 1005, and a child panel at 3 becomes 1008.
    /// </summary>
    public void SetDepth()
    {
        var popupDepth = GetGameObject().GetComponent<UIPanel>().depth;
        popupDepth += 1000;
        var panelArray = transform.GetComponentsInChildren<UIPanel>();
        foreach(var panel in panelArray)
        {
            panel.depth += popupDepth;
        }
        GetComponent<UIPanel>().depth = popupDepth;
    }

    public void SetPopup(string title,string context, string action, Vector3 _position)
    {
        titleLabel.text = title;
        contextLabel.text = context;
        actionLabel.text = action;

        Vector3 pos = new Vector3(5,0,0);

        float y = contextLabel.printedSize.y;
        float x = contextLabel.printedSize.x;
        // The width comes from the context label. If the title is wider, the title width plus 40
        // is used; only when it isn't does a wider action label win. Example: context text of 300
        // by 100 puts the title at y 130 and the action at y -98, and makes the background 390 by
        // 320.
        if(x < titleLabel.printedSize.x)
        {
            x = titleLabel.printedSize.x + 40;
        }
        else if (x < actionLabel.printedSize.x)
        {
            x = actionLabel.printedSize.x;
        }

        pos.y = (y / 2) + 80;
        pos.x = 25;
        titleLabel.transform.localPosition = pos;

        pos.y = -((y / 2) + 48);
        pos.x = 5;
        actionLabel.transform.localPosition = pos; 

        bg.width = (int)(x + 90);
        bg.height = (int)(y + 220);

        gameObject.transform.localPosition = _position;
    }
}
