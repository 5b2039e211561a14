/*
 * Re-uploads a fixed list of tracks one at a time. R starts ReuploadCoroutine, which for each id
 * sends a download request and waits frame by frame until OnDownloadTrack has turned the reply
 * into cachedData. Save then rebuilds an upload request from that data and sends it. The handler
 * is hooked to TrackData.OnDownloadTrackDelegate only while the coroutine runs, and cachedData is
 * the one piece of state passing data from the callback to the loop.
 */
using UnityEngine;
using System.Collections;
using Brivavel;

public class TrackReupload : MonoBehaviour {

    static int[] tracks2 =  new int[]{188};
    private const string MenuRoot = "Tools/";
    
    /// <summary>
    /// Track ids that ReuploadCoroutine processes in array order.
    /// </summary>
    static int[] tracks = new int[]{
        1,10,100,1000,1001,1002,1003,101,102,103,104,105,106,107,108,109,
        11,110,1103,111,1110,1119,112,1120,1121,1128,1129,
        113,1130,1131,1136,1137,114,1141,115,1150,1151,1152,1156,1157,1159,
        116,1161,1165,1169,117,1172,1174,1178,118,1185,1188,
        1189,119,1191,1194,1195,1196,12,120,121,122,123,
        124,125,1251,126,127,128,129,13,130,131,132,133,134,
        135,136,137,138,139,14,140,1401,1402,1403,1404,141,142,143,144,145,
        1451,1452,147,15,150,1501,1502,1503,1504,151,152,153,154,155,156,157,
        158,159,16,160,1601,1602,1603,1604,161,162,163,164,
        165,166,167,168,169,17,170,171,172,173,174,175,176,
        177,178,179,18,180,181,182,183,184,185,186,187,188,189,
        19,190,191,192,193,194,195,196,197,198,199,2,20,200,201,
        202,203,204,205,206,207,208,209,21,210,211,212,213,214,
        215,216,217,218,219,22,220,221,222,223,224,225,226,227,
        228,229,23,230,231,24,2401,2402,2403,2404,2451,2452,25,
        2501,2502,2503,2504,252,254,255,256,26,260,2601,2602,2603,
        2604,267,27,272,28,287,29,3,30,300,301,302,303,304,305,
        306,307,308,309,31,310,311,312,313,314,315,316,317,318,
        32,320,321,322,33,34,3401,3402,3403,3404,349,35,350,3501,
        3502,3503,3504,351,352,353,354,355,356,357,358,359,36,360,
        3601,3602,3603,3604,361,362,363,37,370,371,372,373,374,375,
        376,377,378,38,380,381,382,383,384,385,386,387,388,389,39,
        390,391,392,393,394,395,396,397,398,4,40,41,42,43,44,
        4401,4402,4403,4404,45,4501,4502,4503,4504,46,4601,4602,4603,4604,
        47,48,49,5,50,500,51,52,53,54,5401,5402,5403,5404,5405,5452,
        55,5501,5502,5503,5504,56,5601,5602,5603,5604,57,58,59,6,60,61,62,63,64,
        6401,6402,6403,6404,6451,65,6501,6502,6503,6504,66,6601,6602,6603,6604,
        67,68,69,7,70,700,701,702,703,704,705,71,72,73,74,
        7401,7402,7403,7404,7405,7406,7407,7408,7409,75,7501,7502,751,752,76,7601,7602,77,78,79,
        8,80,800,8001,8002,8003,8004,81,810,811,812,813,814,815,816,817,818,819,
        82,820,821,822,823,824,825,826,827,828,829,83,830,831,832,833,834,835,836,837,838,839,
        84,840,841,842,843,844,845,846,847,848,849,85,86,87,88,888,889,89,
        894,895,896,897,898,899,9,90,900,901,902,903,904,905,906,907,908,909,91,910,911,92,929,
        93,937,94,95,950,952,957,96,961,97,978,98,985,988,99,995,996,997,998,999
    };

    // Use this for initialization
    void Start () {
    }

    /// <summary>
    /// The coroutine is started by its string name, so renaming ReuploadCoroutine would break this
    /// call.
    /// </summary>
    public void R()
    {
        StartCoroutine("ReuploadCoroutine");
    }

    IEnumerator ReuploadCoroutine()
    {
        // Removing before adding leaves a single subscription even if the handler is still
        // attached from an earlier run.
        TrackData.OnDownloadTrackDelegate -= OnDownloadTrack;
        TrackData.OnDownloadTrackDelegate += OnDownloadTrack;

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for(int i = 0; i < tracks.Length; i++)
        {
            // Cleared before each request so the wait below ends only on a reply that arrives
            // after this request, not on data left from the last id.
            cachedData = null;
            int trackId = tracks[i];
            sb.AppendFormat("Track[{0}], StartLoad, ", trackId);
            Load(trackId);
            sb.Append("EndLoad.");                
            while (cachedData == null) yield return null;
            sb.Append("StartSave");
            Save(trackId);
            sb.Append("EndSave\n");
            cachedData = null;
        }

        TrackData.OnDownloadTrackDelegate -= OnDownloadTrack;
        
        yield return null;
    }

    TrackData cachedData;
    /// <summary>
    /// Any download reply that arrives while subscribed overwrites cachedData, whichever track it
    /// carries.
    /// </summary>
    void OnDownloadTrack(TrackInfo trackInfo)
    {
        cachedData = new TrackData();
        cachedData.Set(trackInfo);
    }

    /// <summary>
    /// Sends a download request carrying only the track id, then opens the loading dialog in
    /// network mode with 10.0f and a callback that calls NetworkTimeout(false).
    /// </summary>
    void Load(int trackId)
    {
        // Send
        TrackInfo.Builder trackReqBuilder = TrackInfo.CreateBuilder();
        trackReqBuilder.SetTrackId(trackId);

        MsgDownloadTrackReq.Builder builder = MsgDownloadTrackReq.CreateBuilder();
        builder.SetTrack(trackReqBuilder.Build());
        MsgDownloadTrackReq msg = builder.Build();
        Session.Instance._.Send(msg);

        LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f,
            delegate { GameData.Instance.NetworkTimeout(false);}, null);
    }

    /// <summary>
    /// Rebuilds a TrackInfo from cachedData: only the x and y of each root point and segment
    /// control point are written, followed by the track arguments, drift data and derived
    /// attributes. The built info is both sent and stored through GameData.SetTrack.
    /// </summary>
    void Save(int trackId)
    {
        TrackInfo.Builder trackReqBuilder = TrackInfo.CreateBuilder();
        trackReqBuilder.SetTrackId(trackId);

        // 添加points
        foreach (BezierRootPoint point in cachedData.Points)
        {
            trackReqBuilder.AddPoint(Vector.CreateBuilder().SetX(point.Position.x)
                .SetY(point.Position.y).Build());
        }

        // Ends as the number of segments and is sent as the corner level.
        int count = 0;

        // 添加segment
        foreach (BezierSegment segment in cachedData.Segments)
        {
            Segment.Builder segmentBuilder = Segment.CreateBuilder();
            segmentBuilder.SetPos0(Vector.CreateBuilder().SetX(segment.Point0.x)
                .SetY(segment.Point0.y).Build());
            segmentBuilder.SetPos1(Vector.CreateBuilder().SetX(segment.Point1.x)
                .SetY(segment.Point1.y).Build());

            segmentBuilder.SetTangent0(Vector.CreateBuilder().SetX(segment.Tangent0.Position.x)
                .SetY(segment.Tangent0.Position.y).Build());
            segmentBuilder.SetTangent1(Vector.CreateBuilder().SetX(segment.Tangent1.Position.x)
                .SetY(segment.Tangent1.Position.y).Build());

            trackReqBuilder.AddSegment(segmentBuilder.Build());

            count++;
        }

        float[] arguments = cachedData.GetTrackArguments();
        for(int i = 0, length = arguments.Length; i < length; i++)
        {
            trackReqBuilder.AddArgs(arguments[i]);
        }

        // 漂移区域
        for (int i = 0, count2 = cachedData.DriftRegions.Count; i < count2; i++)
        {
            // Each region adds two DriftInfo values, start then end, so that flat list holds 2
            // entries per region. It also adds a RegionInfo with the radius GetCurveRadius returns
            // for the same index.
            DriftArea area = cachedData.DriftRegions[i];
            trackReqBuilder.AddDriftInfo(area.Start);
            trackReqBuilder.AddDriftInfo(area.End);

			float radius = cachedData.GetCurveRadius(i);
            trackReqBuilder.AddRegionInfo(RegionInfo.CreateBuilder().SetStart(area.Start).SetEnd(area.End)
				.SetRadius(radius).Build());
        }

        // Total length leaves out EndDistance, e.g. a length of 1200 with an end distance of 50
        // gives 1150.
        TrackAttrs attrs = TrackAttrs.CreateBuilder().SetCornerLevel(count)
            .SetTotalLength(cachedData.Length - cachedData.EndDistance)
            .SetStraightLength(cachedData.MaxStraightLineLength)
            .SetDriftRate(cachedData.CalculateDriftRate()).SetWidth(cachedData.RoadWidth).Build();
        trackReqBuilder.SetAttrs(attrs);

        MsgUploadTrackReq.Builder builder = MsgUploadTrackReq.CreateBuilder();
        TrackInfo info = trackReqBuilder.Build();
        builder.SetTrack(info);

        MsgUploadTrackReq msg = builder.Build();
        Session.Instance._.Send(msg);

        LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f,
            delegate { GameData.Instance.NetworkTimeout(false); }, null);

        GameData.Instance.SetTrack(info);
    }
}
