/*
 * Shows a popup with a message and a single OK button; pressing it runs an optional callback and
 * then closes the popup. SetData sets the title mode, the message and the button text, and
 * SetDepth, SetPostion and SetText adjust it afterwards.
 */
using System;
using UnityEngine;


public class OneButtonCommonPopup : Popup
{
    public enum TITLE_TYPE
    {
        NONE,
        TEXT,
        ICON,
    }

    [SerializeField]
    GameObject contentsObject;

    [SerializeField]
    UISprite iconSprite;

    [SerializeField]
    UILabel titleLabel;
    [SerializeField]
    UILabel messageLabel;
    [SerializeField]
    UILabel okButtonLabel;
    
    System.Action callback;

    public void SetDepth()
    {
        // Shifts every panel below this object by the base depth, then sets this panel back to
        // that base, as NoButtonCommonPopup.SetDepth does.
        int depth = GetGameObject().GetComponent<UIPanel>().depth;

        UIPanel[] children = transform.GetComponentsInChildren<UIPanel>();
        foreach (UIPanel panel in children)
        {
            panel.depth += depth;
        }

        GetComponent<UIPanel>().depth = depth;
    }

    public void SetData(TITLE_TYPE type, string title, string message, string ok, System.Action _callback)
    {
        switch (type)
        {
            case TITLE_TYPE.NONE:
                titleLabel.gameObject.SetActive(false);
                iconSprite.gameObject.SetActive(false);
                break;

            case TITLE_TYPE.TEXT:
                iconSprite.gameObject.SetActive(false);
                titleLabel.text = title;
                break;

            // In ICON mode the title argument is used as the sprite name, and the title label is
            // hidden.
            case TITLE_TYPE.ICON:
                titleLabel.gameObject.SetActive(false);
                iconSprite.spriteName = title;
                break;
        }

        messageLabel.text = message;
        okButtonLabel.text = ok;

        callback = _callback;
    }

    public void SetPostion(Vector3 pos)
    {
        contentsObject.gameObject.transform.localPosition = pos;
    }

    /// <summary>
    /// Skips the callback when it is null and always closes afterwards.
    /// </summary>
    void OnClickOk()
    {
        if (callback != null)
            callback();

        Close(true);
    }

    public void SetText(string text)
    {
        messageLabel.text = text;
    }
}
