/*
 * Shows a horizontal gauge by scaling the sprite's x against the scale captured in Awake; Start
 * sets it to half.
 */
using UnityEngine;

public class XGuage : MonoBehaviour {

    public UISprite sprite;

    Vector3 s;
    float xscale;

    // Use this for initialization
    void Awake()
    {
        sprite = gameObject.GetComponent<UISprite>();
        s = sprite.transform.localScale;
    }
	
	void Start () {
        SetPercentage(0.5f);
	}

    void OnDestroy()
    {

    }

    public void SetPercentage(float v)
    {
        float x = s.x * v;

        // A zero or negative result is raised to 0.01.
        if (x <= 0)
        {
            x = 0.01f;
        }

        Vector3 vs = new Vector3(x, s.y, s.z);
        sprite.transform.localScale = vs;
    }
}
