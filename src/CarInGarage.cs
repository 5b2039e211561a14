/*
 * Builds and arranges the car models in the garage scene from a list of CarInfo. A pluggable list
 * function supplies the cars, and by default it returns only the user's current car. Each
 * user-data change event, and Start, restart one named coroutine. That coroutine compares the new
 * list with the previous one index by index, destroys objects whose model or decal changed, loads
 * missing prefabs asynchronously, then places, paints and labels each car. carData and carObjects
 * are parallel by index, and carData always holds the list used by the last refresh.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class CarInGarage : MonoBehaviour
{
    Texture[] decalTexture = new Texture[ 3 ];
    Texture[] maskTexture = new Texture[ 3 ];
    Texture[] tex = new Texture[ 3 ];

    /// <summary>
    /// The list from the last refresh, compared slot by slot against the next one to decide which
    /// objects can be reused.
    /// </summary>
    List<CarInfo> carData = new List<CarInfo>( );
    /// <summary>
    /// Spawned car objects by list index. A slot is null when nothing is spawned there, and the
    /// list is padded but never shrunk.
    /// </summary>
    List<GameObject> carObjects = new List<GameObject>( );
    
    public float carSpacing = 3.5f;
    bool _multipleMode = false;
    bool _useRealTimeCubemap = true;

    bool alwaysResetDecal = false;



    internal bool multipleMode
    {
        get
        {
            return _multipleMode;
        }
        set
        {
            _multipleMode = value;
        }
    }
    public void SetAlwaysResetDecal( bool _alwaysResetDecal )
    {
        alwaysResetDecal = _alwaysResetDecal;
    }

    public bool useRealTimeCubemap
    {
        get
        {
            return _useRealTimeCubemap;
        }
        set
        {
            _useRealTimeCubemap = value;
        }
    }


    /// <summary>
    /// Finds the component by the GameObject name "CarInGarage" and returns null when no such
    /// object exists in the scene.
    /// </summary>
    public static CarInGarage GetInstance( )
    {
        GameObject com = GameObject.Find( "CarInGarage" );
        if (com != null)
        {
            return com.GetComponent<CarInGarage>( );
        }
        return null;
    }
    public List<GameObject> GetCarObjectList( )
    {
        return carObjects;
    }

    /// <summary>
    /// Produces the cars to show on each refresh. Awake sets it, so it is never null once Awake has
    /// run.
    /// </summary>
    protected Func<List<CarInfo>> GetCarListAction = null;
    /// <summary>
    /// Passing null restores DefaultGetCarList.
    /// </summary>
    public void SetGetCarListFunction( Func<List<CarInfo>> f = null )
    {
        GetCarListAction = ( f != null ) ? f : DefaultGetCarList;
    }
    /// <summary>
    /// Returns an empty list when there is no user, so a refresh then destroys every shown car.
    /// </summary>
    public List<CarInfo> DefaultGetCarList( )
    {
        if (GameData.Instance.user != null)
        {
            int car = GameData.Instance.user.UserInfo.Currentcar;
            CarInfo info = GameData.Instance.GetCarInfo( car );
            return new List<CarInfo>( ) { info };
        }

        return new List<CarInfo>( );
    }

    /// <summary>
    /// Subscribes before Start runs the first refresh. The default list function must be installed
    /// here because IOnUserdataChange calls it without a null check.
    /// </summary>
    void Awake( )
    {

        GameEvent.Instance.onUserdataChange += OnUserdataChange;

        SetGetCarListFunction( null );
    }

    void OnDestroy( )
    {
        GameEvent.Instance.onUserdataChange -= OnUserdataChange;
    }

    // Use this for initialization
    void Start( )
    {
        OnUserdataChange( );
    }

    /// <summary>
    /// Two entries count as the same model when they are the same object or share Cartype. A null
    /// on either side never matches, which forces the old object to be destroyed.
    /// </summary>
    bool IsSameCarModel( CarInfo left, CarInfo right )
    {
        if (left == null || right == null)
            return false;
        if (left == right)
            return true;

        if (left.Cartype == right.Cartype)
            return true;

        return false;
    }

    double DegreeToRadian( double angle )
    {

        return Math.PI * angle / 180.0;
    }

    /// <summary>
    /// 차고에 놓여지는 차 위치 좌우대칭 배치모드.
    /// </summary>
    /// <param name="tr"></param>
    /// <param name="index"></param>
    /// <param name="numOfCars"></param>
    void SetCarPosition( Transform tr, int index, int numOfCars )
    {
        // legacy

        bool isShowroomMode = true; // 쇼룸 배치때문에 차 1개여도 쇼룸 배치가 무조건 되도록 설정함.1대일때 차고 배치모드때 조건에 의해 배치가 달라지는페이스가 생겨서 패스처리

        if (isShowroomMode == false)
        {
            bool isOdd = ( numOfCars % 2 == 1 );
            float offset = isOdd ? 0f : carSpacing * 0.5f;
            float x = -offset + ( index + 1 ) / 2 * ( index % 2 == 1 ? 1f : -1f ) * carSpacing;

            tr.localPosition = new Vector3( x, 0f, 0f );
            tr.localRotation = new Quaternion( 0, 180, 0, 0 );
        }
        else
        {
            // 원형 배치

            float spacing = 2.8f;
            // A single car sits at the origin. Otherwise cars go on a circle whose radius grows
            // with the count.
            if (numOfCars == 1)
            {
                tr.localPosition = new Vector3( 0f, 0f, 0f );
                tr.localRotation = new Quaternion( 0, 180, 0, 0 );
            }
            else
            {
                // 360 / numOfCars is integer division. For 3 cars and index 1 this gives 120
                // degrees, a radius of 3 - 0.35 = 2.65, a position of about (2.29, 0, -1.33) and a
                // yaw of 210 degrees.
                double degree = ( ( 360 / numOfCars ) * index );
                double radian = DegreeToRadian( degree );

                spacing = numOfCars - 0.35f;
                // sin(x), cos(y)
                tr.localPosition = new Vector3( (float)Math.Sin( radian ) * spacing, 0f, (float)Math.Cos( radian ) * spacing );
                tr.localRotation = Quaternion.AngleAxis( (float)( degree + 90.0 ), new Vector3( 0, 1, 0 ) );
            }
        }
    }


    /// <summary>
    /// 차 바퀴 Fl, Fr 을 찾아서 랜덤 회전
    /// </summary>
    /// <param name="go"></param>
    static void RotateWheel( GameObject go, float degree )
    {
        // Contains together with the Length == 2 check matches only children named exactly Fl or
        // Fr.
        string[ ] wheels = { "Fl", "Fr" };
        Transform[ ] trans = go.GetComponentsInChildren<Transform>( );

        foreach (Transform tr in trans)
        {
            foreach (string wheel in wheels)
            {
                if (tr.name.Contains( wheel ) && tr.name.Length == 2)
                {
                    tr.Rotate( new Vector3( 0, degree, 0 ) );
                }
            }
        }
    }

    /// <summary>
    /// Mesh Collider 추가해 주기
    /// </summary>
    /// <param name="go"></param>
    static void AddMeshCollider( GameObject go )
    {
        // Adds a MeshCollider to every child whose name contains one of these substrings, and
        // skips children that already have one, so repeated calls add nothing twice.
        string[ ] catchMesh = { "_body", "_interior", "_window", "_part" };
        Transform[ ] trans = go.GetComponentsInChildren<Transform>( );

        foreach (Transform tr in trans)
        {
            foreach (string cm in catchMesh)
            {
                if (tr.name.Contains( cm ))
                {
                    MeshCollider mc = tr.GetComponent<MeshCollider>( );
                    if (null == mc)
                    {
                        tr.gameObject.AddComponent<MeshCollider>( );
                    }
                }
            }
        }
    }


    public void SetCars( Action onFinished = null )
    {
        StartCoroutine( ISetCars( onFinished ) );
    }
    /// <summary>
    /// Stops any running refresh and starts a fresh one, then waits for it before calling
    /// onFinished. The string form is needed because StopCoroutine by name only stops coroutines
    /// started by name.
    /// </summary>
    IEnumerator ISetCars( Action onFinished = null )
    {
        if (GameData.Instance != null)
        {
            StopCoroutine( "IOnUserdataChange" );
            yield return StartCoroutine( "IOnUserdataChange" );
        }

        if (onFinished != null)
        {
            onFinished( );
        }
    }

    /// <summary>
    /// Restarts the refresh so two overlapping refreshes never run for the same list.
    /// </summary>
    internal void OnUserdataChange( )
    {
        if (GameData.Instance == null)
        {
            return;
        }

        StopCoroutine( "IOnUserdataChange" );
        StartCoroutine( "IOnUserdataChange" );
    }

    IEnumerator IOnUserdataChange( )
    {
        // The count of the new list decides the circle layout for every car, including ones that
        // were reused.
        List<CarInfo> newCarData = GetCarListAction( );
        int numOfCars = newCarData.Count;
        try
        {

            // Loops over the longer list, so slots that exist only in the old list get a null
            // newData and their objects are destroyed.
            int count = Math.Max( carData.Count, newCarData.Count );
            for (int i = 0; i < count; ++i)
            {
                CarInfo newData = ( newCarData.Count > i ) ? newCarData[ i ] : null;
                CarInfo oldData = ( carData.Count > i ) ? carData[ i ] : null;

                // 기존에 설정되어 있던 자동차가 현재 설정해야할 자동차와 다르면 우선 없앤다.
                if (oldData != null && ( !IsSameCarModel( oldData, newData ) || oldData.DecalIndex != newData.DecalIndex ))
                {
                    if (carObjects[ i ] != null)
                    {
                        Destroy( carObjects[ i ] );
                        carObjects[ i ] = null;
                    }
                }

                if (newData != null)
                {
                    while (carObjects.Count <= i) carObjects.Add( null );

                    // 현재 차종에 해당하는 정보
                    S_Car carType = GameData.Instance.GetCarType( newData.Cartype );
                    // A car type unknown to GameData leaves the slot empty, but the slot was
                    // already padded.
                    if (carType == null)
                    {
                        continue;//비어있는 차량임.
                    }

                    if (carObjects[ i ] == null)
                    {
                        #region 2014.07.09 수정됨.
                        UnityEngine.Object prefabCar = null;

                        // Waits on the load coroutine, which runs on ResourceManager. The lambda
                        // stores the loaded object, and it stays null if loading fails.
                        yield return ResourceManager.Instance.StartCoroutine( ResourceManager.Instance.ILoadAsync( newData.MainPrefabPath( ), ( _obj, param ) =>
                        {
                            prefabCar = _obj;
                        } ) );
                        #endregion

                        if (prefabCar != null)
                        {

                            GameObject car = GameObjectBrivavel.Instantiate( prefabCar ) as GameObject;

                            // Show room 에 있는 Prefab 갯수만큼 parent 아래에 추가한다.
                            car.transform.parent = this.transform;

                            // Wheel 좌우 회전 
                            RotateWheel( car, UnityEngine.Random.Range( 22f, 26f ) );

                            // carObject 에 추가
                            carObjects[ i ] = car;

                            // Added here so the GetComponent<UICar> below finds it. A reused
                            // object already has one from when it was spawned.
                            car.AddComponent<UICar>( );
                        }
                    }

                    GameObject carGameObject = carObjects[ i ];
                    if (carGameObject == null)
                    {
                        continue;
                    }

                    // UICar 에 data 추가
                    carGameObject.GetComponent<UICar>( ).SetData( newData );

                    // 차 위치 좌우대칭으로 배치       
                    SetCarPosition( carGameObject.transform, i, numOfCars );

                    // Ray 검색
                    MainsceneUIManager main = MainsceneUIManager.GetInstance( );
                    // Colliders are added only while the showroom sub-scene is current.
                    if (main != null && main.GetCurrentSubSceneType( ) == SUB_SCENES.SHOWROOM)
                    {
                        AddMeshCollider( carGameObject );
                    }

                    CarColor carColor = carGameObject.GetComponent<CarColor>( );
                    if (carColor != null)
                    {
                        carColor.SetNumPlateText( GameData.Instance.GetCarPlateName( newData, string.Empty ) );
                        carColor.SetColor( newData );

                         // 번호판 이름 강제출력방식 보완
                        if (oldData == null || GameData.Instance.GetCarPlateName( newData, string.Empty ) != GameData.Instance.GetCarPlateName( oldData, string.Empty ) ) 
                        {
                            carColor.SetNumPlateText( GameData.Instance.GetCarPlateName( newData, string.Empty ) );
                        }

                        int decalIndex = carColor.GetDecalIndex( );
                        // The decal is reapplied for a new slot, a changed decal index, a
                        // component whose current decal differs from the data, or when
                        // SetAlwaysResetDecal(true) was called.
                        if (oldData == null || ( newData.DecalIndex != oldData.DecalIndex ) || ( newData.DecalIndex != decalIndex ) || alwaysResetDecal)
                        {
                            carColor.SetDecal( newData );
                        }
                    }
                }
            }
        }
        finally
        {
            // Runs even when the loop throws, so the next refresh compares against this list.
            carData = newCarData;
        }

        yield return null;
    }



}
