using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEngine;
using Google.ProtocolBuffers;

public class Session : MonoBehaviour
{
    public struct SendItem
    {
        int seq;
        IMessageLite msg;
        System.Action<IMessageLite> handler;

        public SendItem(int s, IMessageLite m, System.Action<IMessageLite> h)
        {
            seq = s;
            msg = m;
            handler = h;
        }
    }

    private PBConn pbConn = null;
    private static Session _instance = null;

    double deltaToServerTime;
    public int shardid = 0;
    public int hopCount = 0;

    public string authUser = null;
    public HspLogin hspLogin = null;

    public SessionInfo sessionInfo = null;

	[System.NonSerialized]
    public MsgDispatch _ = new MsgDispatch();
	[System.NonSerialized]
    public MsgDispatch _pre = new MsgDispatch();
    public SessionEventHandler dispatch = null;

    public enum SN_State
    {
        None = 0,

        Init = 1,

        Connecting = 10,
        ReConnecting = 11,
        Connected = 20,

        DataUpdating = 25,
        DataUpdated = 26,
        DataReady = 27,

        DownloadingPatch = 28,
        DownloadedPatch = 29,

        AccountMapping = 50,
        AccountMapped = 51,

        TimeSyncing = 30,
        TimeSynced = 31,

        AuthProcessing = 35,
        LoginProcessing = 40,
        Logined = 41,

        Disconnected = 101,
        ConnectFail = 102,
        SendFail = 103,

        Exit = 104,
        Quit = 105,
    }

    public SN_State curState;
    public string curUpdatingData = null;

    public int nConnectFailCount = 0;

    static public string currentIP = string.Empty;
    static public string lastState = string.Empty;

    protected Session()
    {
        _instance = this;

        _._send = _SendMsg;
        _pre._send = _SendPreMsg;
    }

    protected volatile Queue<SendItem> send_queue = new Queue<SendItem>();

    public void ClearSendQueue()
    {
        lock (send_queue)
        {
            send_queue.Clear();
        }
    }

    public bool FlushSendQueue()
    {
        lock (send_queue)
        {
            while (send_queue.Count > 0)
            {
                SendItem itm = send_queue.Peek();
                send_queue.Dequeue();
            }
        }
        return true;
    }

    public static string GetMyIp()
    {
        IPHostEntry host;
        string ip = "?";
        host = Dns.GetHostEntry(Dns.GetHostName());
        foreach (IPAddress ip2 in host.AddressList)
        {
            if (ip2.AddressFamily == AddressFamily.InterNetwork)
            {
                ip = ip2.ToString();
            }
        }
        return ip;
    }

    public static string GetMyIpList()
    {
        IPHostEntry host;
        string ip = "?";
        host = Dns.GetHostEntry(Dns.GetHostName());
        foreach (IPAddress ip2 in host.AddressList)
        {
            if (ip2.AddressFamily == AddressFamily.InterNetwork)
            {
                ip = ip + ip2.ToString() + "\n";
            }
        }
        return ip;
    }

    public bool SendReq<T>(T msg, System.Action<IMessageLite> handler)
    {
        return false;
    }
    private bool _SendMsg(int tag, IMessageLite msg)
    {
        if (GameData.Instance != null && GameData.Instance.CheckNetworkConnection() == GameData.NETWORK_STATE.NONE)
        {
            this.Disconnect();
            return false;
        }

        if (curState == SN_State.Logined && pbConn != null)
        {
            return pbConn.SendMsgOfTag(tag, null, msg);
        }
        else
        {
            this.Disconnect();
            return false;
        }
    }

    private bool _SendPreMsg(int tag, IMessageLite msg)
    {
        if (GameData.Instance != null && GameData.Instance.CheckNetworkConnection() == GameData.NETWORK_STATE.NONE)
        {
            this.Disconnect();
            return false;
        }

        if (pbConn != null)
        {
            return pbConn.SendMsgOfTag(tag, null, msg);
        }
        else
        {
            return false;
        }
    }

    #region PBCONN_HANDLERS

    public void OnConnected(TcpClient cli)
    {
        nConnectFailCount = 0;
        curState = SN_State.Connected;
        latency = 60;

        GameEvent.Instance.onNetworkEvent("Connected");
        LocalEndPoint = cli.Client.LocalEndPoint;
        RemoteEndPoint = cli.Client.RemoteEndPoint;
        lastState = "Connected:" + LocalEndPoint.ToString() + "-->" + RemoteEndPoint.ToString();
    }

    public void OnDisconnected()
    {
        curState = SN_State.Disconnected;
        lastState = "Disconnected";

        GameEvent.Instance.onNetworkEvent("Disconnected");
        pbConn = null;
    }

    public void OnConnectFail()
    {
        curState = SN_State.ConnectFail;

        lastState = "ConnectFail";

        GameEvent.Instance.onNetworkEvent("Connect Fail");

        ++nConnectFailCount;
        if (nConnectFailCount > 1)
        {
            PlayerPrefs.DeleteKey("GHost");
            PlayerPrefs.DeleteKey("GPort");
            Session.Instance.host = ServerInfo.hostName;
            Session.Instance.port = ServerInfo.port;
        }

        pbConn = null;
    }

    public void OnSendFail()
    {
        curState = SN_State.SendFail;
        GameEvent.Instance.onNetworkEvent("Send Fail");
        lastState = "SendFail";

        pbConn = null;
    }

    public bool IsConnected()
    {
        if (pbConn == null)
            return false;
        return pbConn.IsConnected();
    }

    public void Update()
    {
        if (pbConn != null)
        {
            pbConn.Update();
        }
    }
    #endregion

    static public double GetSystemTime()
    {
        System.DateTime start = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
        return (System.DateTime.UtcNow - start).TotalSeconds;
    }

    public delegate void _OnTimeSynced();
	[System.NonSerialized]
    public _OnTimeSynced onTimeSynced = null;

    public void ReqSyncTime(int index)
    {
        _pre.Send(MsgSyncTime.CreateBuilder().SetLocalTime(Session.GetSystemTime()).SetIndex(index).Build());
    }

	public string GetClientId()
	{
		string clientId = PlayerPrefs.GetString("ClientID");
		if (clientId != null && clientId.Length > 0) return clientId;

		clientId = SystemInfo.deviceUniqueIdentifier + RandFuncs.Rnd();
		PlayerPrefs.SetString ("ClientID", clientId);
		return clientId;
	}
    
	static void AddressChangedCallback(object sender, System.EventArgs e) {
		currentIP = Session.GetMyIp();
	}

    public void PrintMesssage(IMessageLite msg)
    {
		if (msg.GetType().ToString().Equals("MsgData"))
			return;

		string str = "###  <- Server   ###     [" + msg.GetType().ToString() + "]      " + (msg.SerializedSize < 2000 ? msg.ToString() : msg.SerializedSize.ToString());
        if (GameData.Instance != null)
        {
            GameData.Instance.AddNetworkLog(str);
        }
    }

    private void onMsgData(int tag, byte[] buff, int offset, int size)
    {
        Google.ProtocolBuffers.CodedInputStream stream = Google.ProtocolBuffers.CodedInputStream.CreateInstance(buff, offset, size);
        MsgHead head = MsgHead.ParseFrom(stream);

        dispatch.Dispatch(tag, buff, offset, size);
    }

    private void onMsg(IMessageLite msg)
    {
    }

    private void Awake()
    {
        onTimeSynced += OnTimeSynced;
        NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(AddressChangedCallback);

        dispatch = new SessionEventHandler(this);
        dispatch.OnMsg += onMsg;
        currentIP = string.Empty;
    }

    public string host = ServerInfo.hostName;
    public int port = ServerInfo.port;


    private void Start()
    {
        host = ServerInfo.hostName;
        port = ServerInfo.port;

        curState = SN_State.Init;
        nConnectFailCount = 0;

        if (PlayerPrefs.HasKey("ShardId"))
            shardid = PlayerPrefs.GetInt("ShardId");

        bStarted = true;
    }

    private void OnDestroy()
    {
        if (this.dispatch != null)
        {
            this.dispatch.OnMsg -= this.onMsg;
        }

        if (this.pbConn != null)
        {
            this.pbConn.Disconnect();
        }
        this.pbConn = null;
    }

    bool bStarted = false;

	public DeviceInfo deviceInfo = null;

	private bool networkThreadStarted = false;

    private int seq;

    public void StartNetwork()
    {
        if (bStarted == false)
            return;

        if (networkThreadStarted)
            return;

        this.networkThreadStarted = true;

        this.deviceInfo = DeviceInfo.CreateBuilder().SetDevId(SystemInfo.deviceUniqueIdentifier).SetDevName(SystemInfo.deviceName).SetDevModel(SystemInfo.deviceModel).SetGraphicDevId(SystemInfo.graphicsDeviceID.ToString()).SetGraphicDevName(SystemInfo.graphicsDeviceName).Build();
		
        StartCoroutine(NetworkProcess());
    }

    static public Session Instance
    {
        get
        {
            return _instance;
        }
    }

    bool IsClosed(SN_State s)
    {
        return s == SN_State.SendFail || s == SN_State.Disconnected;
    }

    private void Connect()
    {
        Disconnect();

        pbConn = new PBConn();
        pbConn.onConnected += OnConnected;
        pbConn.onSendFail += OnSendFail;
        pbConn.onConnectFail += OnConnectFail;
        pbConn.onDisconnected += OnDisconnected;
        pbConn.onMsgData += onMsgData;
        pbConn.ReqConnect(this.host, this.port);
    }

    public void SendLogin()
    {
        int releaseKind = 5; //5: Live
        int osPlatform = 0;	//2: MSG_OSPLATFORM_ANDROID

#if UNITY_ANDROID
		osPlatform = 2;
#endif
#if UNITY_IPHONE
		osPlatform = 1;
#endif

        int timeOffset = (int)(System.DateTime.Now - System.DateTime.UtcNow).TotalSeconds;

        MsgLoginReq.Builder builder = MsgLoginReq.CreateBuilder();
        builder.SetReleaseKind(releaseKind);
        builder.SetOsPlatform(osPlatform);
        
		builder.SetVersionInfo(GameData.GetVersion());
        builder.SetDevice(Session.Instance.deviceInfo);

        builder.SetHost(this.host).SetPort(this.port).SetHopCount(hopCount);
        builder.SetLocale(Locale.GetCountryCode().ToString());
        builder.SetTimeOffset(timeOffset);
        builder.SetLocalTime(System.DateTime.Now.ToString());

        if (shardid > 0)
            builder.SetShardid(shardid);

        if (sessionInfo != null)
            builder.SetSessionInfo(sessionInfo);

        if (hspLogin != null)
            _pre.Send(builder.SetHspLogin(hspLogin).SetAuthType(3).Build());
        else
            _pre.Send(builder.SetAccountid(this.authUser).SetAuthType(2).Build());
    }

    IEnumerator NetworkProcess()
    {
        GameEvent.Instance.onNetworkEvent("Connecting");
        while (true)
        {
            LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () =>
				{
					Session.Instance.nConnectFailCount += 1;
					Session.Instance.Disconnect();
				}, null);

            Connect();
            curState = SN_State.Connecting;
            while (curState == SN_State.Connecting)
                yield return null;
            LoadingDialog.Instance.EndLoad();

            if (curState != SN_State.Connected)
            {
                LoadingDialog.Instance.EndLoad();
                if (nConnectFailCount > 2)
                {
                    bool bAnswered = false;
                    bool bRetry = true;
                    if (GameData.Instance.tutorialStep != EnumCompletion.NONE)
                    {
                        GameData.Instance.tutorialStep = EnumCompletion.NONE;
                        GameData.Instance.tutorialState = 0;

                        TextTutorialManager tutorialManager = TextTutorialManager.GetInstance();

                        if (tutorialManager != null)
                        {
                            tutorialManager.ReleaseTutorial();
                        }
                    }

                    GameData.Instance.NetworkDisconnectError(delegate { bRetry = true; bAnswered = true; }, delegate { Application.Quit(); }, true);

                    while (!bAnswered)
                    {
                        yield return null;
                    }

                    if (bRetry)
                        continue;
                    else
                        break;
                }
                continue;
            }

            lastState = "DataUpdating";
            curState = SN_State.DataUpdating;
            GameData.Instance.StartLoading();
            while (curState == SN_State.DataUpdating || curState == SN_State.DataUpdated) yield return null;
            while (GameData.Instance.bLoginChecker == false) yield return null;

            if (curState == SN_State.Exit)
                break;

            if (IsClosed(curState))
                goto cleanup;

            // 패치 처리
            lastState = "DownloadingPatch";
            curState = SN_State.DownloadingPatch;

            if (EntrySceneUIManager.GetInstance() != null && EntrySceneUIManager.GetInstance().CurrentScene is SSCheckUpdate)
                yield return StartCoroutine((EntrySceneUIManager.GetInstance().CurrentScene as SSCheckUpdate).PatchProcess());
            else
                curState = SN_State.DownloadedPatch;

            while (curState == SN_State.DownloadingPatch) yield return null;
            // 패치 중 끊기면 완료 콜백이 DownloadedPatch로 덮어써도 pbConn은 null로 남는다
            if (IsClosed(curState) || pbConn == null)
            {
                // 월드컵이 탭을 기다리는 동안은 그 탭이 DownloadedPatch를 설정할 때까지 기다린다
                SSCheckUpdate checkUpdate = EntrySceneUIManager.GetInstance() != null ? EntrySceneUIManager.GetInstance().CurrentScene as SSCheckUpdate : null;
                while (curState != SN_State.DownloadedPatch && checkUpdate != null && checkUpdate.heroineWorldcup != null && checkUpdate.heroineWorldcup.gameObject.activeSelf)
                    yield return null;
                goto cleanup;
            }

            lastState = "TimeSyncing";
            curState = SN_State.TimeSyncing;
            ReqSyncTime(0);
            while (curState == SN_State.TimeSyncing) yield return null;

            if (IsClosed(curState))
                goto cleanup;

            lastState = "AuthProcessing";
            curState = SN_State.AuthProcessing;

            // 임시 인증처리
            while (authUser == null || authUser.Length <= 0)
            {
                if (Application.loadedLevelName.Equals("Entry") == false &&
                    Application.loadedLevelName.Equals("Battle") == false &&
                    Application.loadedLevelName.Equals("TrackNavigator") == false &&
                    Application.loadedLevelName.Equals("Battle CityDemo") == false &&
                    Application.loadedLevelName.Equals("CarTestScene") == false &&
                    Application.loadedLevelName.Equals("Survival") == false)
                {
                    Application.LoadLevel("Entry");
                }

                if (IsClosed(curState))
                    goto cleanup;

                yield return null;
            }

            lastState = "LoginProcessing";
            curState = SN_State.LoginProcessing;
            SendLogin();
            while (curState == SN_State.LoginProcessing) yield return null;

            if (IsClosed(curState))
                goto cleanup;

            do
            {
                while (curState == SN_State.Logined) yield return null;

                if (curState == SN_State.Quit)
                    goto quit;

                if (curState == SN_State.Exit)
                    goto wait_for_restart;

                if (IsClosed(curState))
                {
                    // 재접속을 시도합니다.
                    float waitTime = 0.5f;
                    float timeout = Time.time + 10;
                    while (true)
                    {
                        if (this.sessionInfo == null)
                        {
                            this.Disconnect();
                            goto cleanup;
                        }

                        yield return new WaitForSeconds(waitTime);

                        LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () =>
						{
							Session.Instance.Disconnect();
						}, null);
						
                        lastState = "Reconnecting";

                        Connect();
                        curState = SN_State.ReConnecting;
                        while (curState == SN_State.ReConnecting) yield return null;
                        LoadingDialog.Instance.EndLoad();

                        if (curState != SN_State.Connected)
                        {
                            waitTime += 0.5f;

                            if (Time.time < timeout)
                                continue;
                            else
                            {
                                this.Disconnect();
                                goto cleanup;
                            }
                        }
                        else
                        {
                            curState = SN_State.ReConnecting;
							
                            LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () =>
							{
								Session.Instance.Disconnect();
							}, null);
							
                            if (_pre.Send(MsgReconnectReq.CreateBuilder().SetSessionInfo(this.sessionInfo).Build()))
                            {
                                while (curState == SN_State.ReConnecting) yield return null;
                            }

                            if (IsClosed(curState))
                                goto cleanup;
                            else
                            {
                                LoadingDialog.Instance.EndLoad();
                                break;
                            }
                        }
                    }
                }
                else
                    goto cleanup;
            } while (true);

        cleanup:
            lastState = "Closed";
        }

    wait_for_restart:
        lastState = "Exited";
        Application.LoadLevel("Entry");
        curState = SN_State.Init;
        this.networkThreadStarted = false;

        yield break;

    quit:
        lastState = "Quitted";
    }

    #region Callback_For_Time
    double latency = 60;

    public void OnTimeSynced()
    {
        curState = SN_State.TimeSynced;
    }

    public virtual void OnMSG_SYNC_TIME_ACK(MsgSyncTime m)
    {
        double lt = m.LocalTime;
        double gt = m.GlobalTime;

        double lang = Session.GetSystemTime() - lt;
        if (lang < latency)
        {
            latency = Session.GetSystemTime() - lt;
            deltaToServerTime = gt - lt;
        }

		int index = System.Convert.ToInt32(m.Index);
        if (index < 5 && latency > 0.1f)
        {
            ReqSyncTime(index + 1);
        }
        else
        {
            if (onTimeSynced != null)
                onTimeSynced();
        }
    }
    #endregion

    public virtual void OnLogined()
    {
        curState = SN_State.Logined;
        lastState = "Logined:" + LocalEndPoint.ToString() + "-->" + RemoteEndPoint.ToString();
    }

    public double GetServerTime()
    {
        return GetServerTime(GetSystemTime());
    }

    public double GetServerTime(double loctm)
    {
        return loctm + deltaToServerTime;
    }

    public double GetLocalTime(double gtime)
    {
        return gtime - deltaToServerTime;
    }

    EndPoint LocalEndPoint = null;
    EndPoint RemoteEndPoint = null;

    public void Disconnect()
    {
        if (pbConn != null)
        {
            pbConn.onConnected -= OnConnected;
            pbConn.onSendFail -= OnSendFail;
            pbConn.onConnectFail -= OnConnectFail;
            pbConn.onDisconnected -= OnDisconnected;
            pbConn.onMsgData -= onMsgData;
            pbConn.Disconnect();
            pbConn = null;
        }
        curState = SN_State.Disconnected;
        lastState = "Disconnected";
        GameEvent.Instance.onNetworkEvent("Disconnected");
    }

}
