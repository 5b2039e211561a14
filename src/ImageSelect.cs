/*
 * Shows exactly one child of this object, picked by index n into the children sorted by name in
 * Awake, and deactivates all others; Start applies the n set in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class ImageSelect : MonoBehaviour
{
    public int n;

    List<GameObject> child = new List<GameObject>();

    void Awake()
    {
        for ( int i = 0; i < transform.childCount; ++i )
        {
            child.Add( transform.GetChild (i).gameObject );
        }

        // Sorting by name makes indexes independent of hierarchy order; string comparison is
        // character by character, so "Item10" comes before "Item2".
        child.Sort(delegate(GameObject a, GameObject b) 
                   {
                       return a.name.CompareTo( b.name );
                   }
                   );
    }

    public void Set(int _n)
    {
        n = _n;
        Refresh();
    }

    public void Refresh()
    {
        for ( int i = 0; i < child.Count; ++i )
        {
            // An n outside 0 to Count-1 leaves every child inactive.
            if ( i == n ) child[i].SetActive( true );
            else child[i].SetActive( false );
        }
    }

    // Use this for initialization
    void Start()
    {
        Refresh();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
