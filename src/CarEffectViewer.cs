/*
 * Toggles a detail panel open and closed from one button, using the button sprite's horizontal
 * flip as the open flag. Awake hides the panel, so it starts closed.
 */
using UnityEngine;

public class CarEffectViewer : MonoBehaviour {

    private UISprite detailSprite; 
    private GameObject detailObject;
    private UIController uiController = new UIController(true);

    void Awake()
    {
        uiController.LoadUI(gameObject, new string[]{
            "DetailLabel",
            "DetailButtonSprite",
            "Viewer"
        });

        detailSprite = uiController.GetUI<UISprite>("DetailButtonSprite");
        detailObject = uiController.GetUI("Viewer").gameObject;
        detailObject.SetActive(false);
    }

	void Start () {
	}

    public void SetData(string detailText) {
        UILabel label = uiController.GetUI<UILabel>("DetailLabel");
        label.text = detailText;
    }

    /// <summary>
    /// An unflipped sprite means the panel is closed. A click flips the sprite and shows the panel,
    /// and a second click restores both.
    /// </summary>
    void OnClickDetail() {

        if (detailSprite.flip == UIBasicSprite.Flip.Nothing)
        {
            detailSprite.flip = UIBasicSprite.Flip.Horizontally;
            detailObject.SetActive(true);
        }
        else
        {
            detailSprite.flip = UIBasicSprite.Flip.Nothing;
            detailObject.SetActive(false);
        }
    }
}
