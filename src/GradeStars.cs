/*
 * Shows the first n star sprites, hides the rest, then has the UIGrid on this object lay them out
 * again; Awake starts at zero stars.
 */
using UnityEngine;

public class GradeStars : MonoBehaviour
{
    public UIGrid grid;
    public UISprite[]   sprite = new UISprite[5];
    int nStar = 0;

    // Use this for initialization
    void Awake()
    {
        grid = gameObject.GetComponent <UIGrid>();
        Set(0);
    }

    void Start()
    {
    }

    void OnDestroy()
    {
    }

    public void Set(int n)
    {
        nStar = n;

        // An n at or above sprite.Length shows every star; zero or negative shows none.
        for ( int i = 0; i < sprite.Length; ++i )
        {
            if ( i < nStar ) sprite[i].enabled = true;
            else sprite[i].enabled = false;
        }

        grid.Reposition();
    }
}
