/*
 * Builds the main scene's 3D set. Awake spawns the showroom and garage prefabs under dynamicObject
 * and points the showroom mirror at main3DCamera. When the showPoleGirl constant is 0 it removes
 * the "polegirl" children, hides the garage, and only then publishes itself as Instance. OnDestroy
 * clears Instance.
 */
using UnityEngine;

public class MainScene3DObjects : MonoBehaviour
{
    [UnityEngine.SerializeField]
    GameObject dynamicObject;
    public Camera main3DCamera;
    public MyCarCamera myCarCamera;
    public CubemapRenderer cubemapRenderer;
    public CarInGarage carInGarage;

    [HideInInspector]
    public GameObject showRoomObject = null;
    [HideInInspector]
    public GameObject garageObject = null;

    static MainScene3DObjects _instance = null;
    public static MainScene3DObjects Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake( )
    {
        showRoomObject = AddObject( "Prefabs/Main/CarShowRoom", Vector3.zero, Vector3.one );
        showRoomObject.GetComponentInChildren<MirrorReflection>( ).cam = main3DCamera;
        int showPoleGirl = (int)GameData.Instance.GetVConstNumber( "showPoleGirl", 0 );
        if(showPoleGirl == 0)
        {
            for(int i = 0; i < showRoomObject.transform.childCount; ++ i)
            {
                Transform tr = showRoomObject.transform.GetChild( i );
                if(tr.name.StartsWith("polegirl"))
                {
                    GameObject.DestroyImmediate( tr.gameObject );
                    // DestroyImmediate removes the child at once, so the next child shifts into
                    // index i. Stepping back makes the loop check it.
                    i--;
                }
            }
        }

        // organize garage
        garageObject = AddObject( "Prefabs/SceneObjects/Begin/Garage", Vector3.zero, Vector3.one );
        garageObject.SetActive( false );

        _instance = this;
    }

    void OnDestroy( )
    {
        _instance = null;
    }


    GameObject AddObject( string pathAndName, Vector3 pos, Vector3 scale )
    {
        Object prefab;
        GameObject obj = null;
        prefab = ResourceManager.Instance.Load( pathAndName );

        if (prefab != null)
        {
            obj = GameObjectBrivavel.Instantiate( prefab ) as GameObject;
            // Names the object after the last path segment, so "Prefabs/Main/CarShowRoom" becomes
            // "CarShowRoom".
            obj.name = pathAndName.Substring( pathAndName.LastIndexOf( "/" ) + 1 );
            obj.transform.parent = dynamicObject.transform;
            obj.transform.localPosition = pos;
            obj.transform.localScale = scale;
        }
        // Returns null when the resource fails to load.
        return obj;
    }
}
