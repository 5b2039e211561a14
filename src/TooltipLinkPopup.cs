/*
 * Hosts three detail panels, for cars, parts and other items. SetData picks one by item kind,
 * slides and fades it in, and fills it. Closing slides the shown panel out while fading the whole
 * popup, then runs the caller's callback before the base close. A reconnect event closes the popup
 * without the fade.
 */
using UnityEngine;
using System.Collections;

public class TooltipLinkPopup : Popup
{
    [SerializeField] TooltipLinkPopup_CarInfo carInfoPopup;
    [SerializeField] TooltipLinkPopup_PartsInfo partsInfoPopup;
    [SerializeField] TooltipLinkPopup_ItemInfo itemInfoPopup;

    GameObject targetPopup;

    System.Action closeCallback;

    /// <summary>
    /// All three detail panels start hidden, and only IShow activates one. The reconnect
    /// subscription made here is removed in OnDestroy.
    /// </summary>
    void Awake()
    {
        carInfoPopup.gameObject.SetActive(false);
        partsInfoPopup.gameObject.SetActive(false);
        itemInfoPopup.gameObject.SetActive(false);

        GameEvent.onReconnect += OnReconnect;
    }

    void OnDestroy()
    {
        GameEvent.onReconnect -= OnReconnect;
    }

    void OnReconnect()
    {
        useFade = false;
        Close(false);
    }

    /// <summary>
    /// Disables the child scale tweens and forces unit scale so the popup appears at full size at
    /// once, then reports the fade-in as finished straight away.
    /// </summary>
    public override void Open()
    {
        base.Open();

        TweenScale[] tw = GetComponentsInChildren<TweenScale>();
        for (int i = 0; i < tw.Length; i++)
        {
            tw[i].enabled = false;
        }

        transform.localScale = Vector3.one;

        FadeInAnimationFinished();
    }

    bool bClose = false;
    /// <summary>
    /// bClose makes Close run only once. Later calls, such as a click during the slide-out, return
    /// immediately.
    /// </summary>
    public override void Close(bool byScript = true)
    {
        if (bClose)
        {
            return;
        }

        bClose = true;

        System.Action localCallback = () =>
        {
            if (closeCallback != null)
            {
                closeCallback();
            }

            base.Close(byScript);
        };

        // The animated path runs only when a panel was shown, and the callback then runs when the
        // 0.2 s slide-out ends. With no panel shown, as after SetData receives null, the callback
        // runs immediately.
        if (enabled && targetPopup != null)
        {
            StartCoroutine(IShow(targetPopup,false,localCallback));
            
            var tweenAlpha = TweenAlpha.Begin(gameObject, 0.2f,0.0f);
            tweenAlpha.ignoreTimeScale = true;
        }
        else
        {
            localCallback();
        }
    }

    public void OnClickClose()
    {
        Close(false);
    }

    /// <summary>
    /// Sliding in moves the panel from 100 units left of its current x to that x while alpha goes
    /// from 0 to 1 over 0.15 s. Sliding out moves it 100 units right while alpha goes from 1 to 0
    /// over 0.2 s. SmoothStep(end, start, 1 - t) equals SmoothStep(start, end, t), so position and
    /// alpha ease in step.
    /// </summary>
    public IEnumerator IShow(GameObject popupObj,bool bIn, System.Action _callback = null)
    {
        popupObj.SetActive(true);
        UIWidget uiWidget = popupObj.GetComponent<UIWidget>();
        Vector3 pos = popupObj.transform.localPosition;
        float startPos = (bIn) ? popupObj.transform.localPosition.x - 100.0f : popupObj.transform.localPosition.x;
        float endPos = (bIn) ? popupObj.transform.localPosition.x : popupObj.transform.localPosition.x + 100.0f;
        float startAlpha = (bIn) ? 0.0f : 1.0f;
        float endAlpha = (bIn) ? 1.0f : 0.0f;

        float curTime = 0.0f;
        float endTime = (bIn) ? 0.15f : 0.2f;

        while (curTime < endTime)
        {
            float curValue = curTime / endTime;
            pos.x = Mathf.SmoothStep(endPos, startPos, 1 - curValue);
            popupObj.transform.localPosition = pos;
            uiWidget.alpha = Mathf.SmoothStep(startAlpha, endAlpha, curValue);

			curTime += Time.smoothDeltaTime;
            yield return null;
        }

        // Snaps to the end values, because the loop stops before t reaches 1.
        pos.x = endPos;
        popupObj.transform.localPosition = pos;
        uiWidget.alpha = endAlpha;

        if (_callback != null)
        {
            _callback();
        }
    }

    public void SetData(ItemInfo itemInfo,System.Action _callback)
    {
        // The callback is stored before the null check, so closing on a null item still calls it.
        closeCallback = _callback;

        if (itemInfo == null)
        {
            Close(false);
            return;
        }

        if (GameData.Instance.GetIsCarItem(itemInfo))
        {
            targetPopup = carInfoPopup.gameObject;
            StartCoroutine(IShow(targetPopup,true));
            carInfoPopup.SetData(itemInfo);
        }
        else if (GameData.Instance.GetIsPartsItem(itemInfo))
        {
            targetPopup = partsInfoPopup.gameObject;
            StartCoroutine(IShow(targetPopup, true));
            partsInfoPopup.SetData(itemInfo);
        }
        else
        {
            targetPopup = itemInfoPopup.gameObject;
            StartCoroutine(IShow(targetPopup, true));
            itemInfoPopup.SetData(itemInfo);
        }
    }

	
}
