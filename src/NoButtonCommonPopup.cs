/*
 * Shows a message-only popup with no buttons, with an optional text or icon title. SetData decides
 * which title parts are visible and picks one of two serialized message layouts by whether the
 * title string is empty. It also toggles the background touch blocker and stores a callback.
 * SetDepth and SetPostion adjust draw order and placement afterwards.
 */
using System;
using UnityEngine;

public class NoButtonCommonPopup : Popup
{
    public enum TITLE_TYPE
    {
        NONE,
        TEXT,
        ICON,
    }

    [SerializeField]
    Vector3 messageWithTitlePos;
    [SerializeField]
    Vector3 messageWithNoTitlePos;

    [SerializeField]
    int messageWithTitleFontSize;
    [SerializeField]
    int messageWithNoTitleFontSize;

    [SerializeField]
    int messageWithTitleHeight;
    [SerializeField]
    int messageWithNoTitleHeight;

    [SerializeField]
    GameObject touchObject;
    [SerializeField]
    GameObject contentsObject;
    [SerializeField]
    UISprite iconSprite;
    [SerializeField]
    UILabel titleLabel;
    [SerializeField]
    UILabel messageLabel;

    System.Action callback;

    public void SetDepth()
    {
        // Adds the base depth to every panel below this object, then sets this panel's own depth
        // back to the base. With a base of 10, a child panel at 2 ends at 12 and this panel at 10.
        int depth = GetGameObject().GetComponent<UIPanel>().depth;

        UIPanel[] children = transform.GetComponentsInChildren<UIPanel>();
        foreach (UIPanel panel in children)
        {
            panel.depth += depth;
        }

        GetComponent<UIPanel>().depth = depth;
    }

    /// <summary>
    /// The TEXT and ICON cases only hide parts and never re-activate them, so a reused popup keeps
    /// anything an earlier NONE call hid.
    /// </summary>
    public void SetData(TITLE_TYPE type, string icon, string title, string message, System.Action _callback, bool backTouchBlock)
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

            // ICON keeps the title label visible and sets both the sprite name and the title text.
            case TITLE_TYPE.ICON:
                iconSprite.spriteName = icon;
                titleLabel.text = title;
                break;
        }

        // The layout follows whether the title is empty, not the title type, so TEXT with an empty
        // title gets the no-title position, font size and height.
        if (string.IsNullOrEmpty(title))
        {
            messageLabel.transform.localPosition = messageWithNoTitlePos;
            messageLabel.fontSize = messageWithNoTitleFontSize;
            messageLabel.height = messageWithNoTitleHeight;
        }
        else
        {
            messageLabel.transform.localPosition = messageWithTitlePos;
            messageLabel.fontSize = messageWithTitleFontSize;
            messageLabel.height = messageWithTitleHeight;
        }

        // touchObject is active only when backTouchBlock is true.
        touchObject.SetActive(backTouchBlock);

        messageLabel.text = message;
        callback = _callback;
    }

    public void SetPostion(Vector3 pos)
    {
        contentsObject.gameObject.transform.localPosition = pos;
    }
}
