/*
 * Shows an icon that follows the player's car: each frame it projects a point beside the car
 * through the main camera and places itself at that screen point through its parent camera. Show
 * and Hide play grouped UITweeners with iTween tweens, and Hide destroys the icon after one
 * second.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Battle/PassengerIcon")]
public class PassengerIcon : MonoBehaviour
{
    Camera mainCamera;
    Camera myCamera;
    bool isHiding = false;

    void Start()
    {
        // The parent must carry the Camera that renders this icon; Update uses it to turn screen
        // points back into world positions.
        myCamera = transform.parent.GetComponent<Camera>();
    }

    void Update()
    {
        if (isHiding || BattleManager.Instance == null || BattleManager.Instance.playerCar == null)
            return;

        if (mainCamera == null)
        {
            // The first frame only caches Camera.main, so positioning starts one frame later.
            mainCamera = Camera.main;
            return;
        }

        // The anchor sits 1.1 to the car's right, 1.2 up and 0.5 forward, with right and forward
        // taken from the car's own axes.
        Vector3 point = mainCamera.WorldToScreenPoint(BattleManager.Instance.playerCar.transform.position + BattleManager.Instance.playerCar.transform.right * 1.1f + Vector3.up * 1.2f + BattleManager.Instance.playerCar.transform.forward * 0.5f);
        transform.position = myCamera.ScreenToWorldPoint(point);
    }

    public void Show()
    {
        // Starting from zero scale lets the spring tween grow the icon to full size over 1.5
        // seconds; tweener group 0 holds the show animations.
        transform.localScale = Vector3.zero;

        UITweener[] tweeners = GetComponents<UITweener>();
        foreach (UITweener tw in tweeners)
        {
            if (tw.tweenGroup == 0)
                tw.Play(true);
        }

        iTween.ScaleTo(gameObject, iTween.Hash("time", 1.5f, "islocal", true, "scale", Vector3.one, "easetype", iTween.EaseType.spring));
    }

    public void Hide()
    {
        // Set first so Update stops following the car while the icon shrinks and drops 0.15 units.
        isHiding = true;
        StartCoroutine(IHide());
    }

    IEnumerator IHide()
    {
        UITweener[] tweeners = GetComponents<UITweener>();
        foreach (UITweener tw in tweeners)
        {
            if (tw.tweenGroup == 1)
                tw.Play(true);
        }

        iTween.ScaleTo(gameObject, iTween.Hash("time", 1f, "islocal", true, "scale", Vector3.zero, "easetype", iTween.EaseType.easeInElastic));
        iTween.MoveBy(gameObject, iTween.Hash("time", 1f, "islocal", true, "amount", Vector3.down * 0.15f, "easetype", iTween.EaseType.easeInElastic));


        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }

    public void SetGirl(int id)
    {
        // The first child must hold a UITexture; the portrait path ends with the numeric id.
        transform.GetChild(0).GetComponent<UITexture>().mainTexture = ResourceManager.Instance.Load("Image/GirlMiniPortrait/" + id) as Texture;
    }
}
