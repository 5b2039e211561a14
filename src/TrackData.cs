/*
 * Stores a track as a chain of Bezier segments between root points on a 2D canvas, plus drift
 * regions given as start and end distances along the curve. Set fills everything from a TrackInfo.
 * The editing methods AppendPoint, UpdatePoint, RemovePoint and UpdateTangent change points or
 * tangents and then end in UpdateInternalData. UpdateInternalData relinks neighbouring tangents,
 * refreshes every segment, sums the track length, finds the longest stretch between drift regions
 * and recomputes the bounds. Distance queries walk the segments by cumulative length to find the
 * segment and the fraction within it. The mesh helpers turn segments into world-space point lists
 * and offset them sideways.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Brivavel;

[System.Serializable]
public class TrackData : ScriptableObject
{
    /// <summary>
    /// Static, so a single handler is shared by every TrackData instance; it is handed a TrackInfo,
    /// the same type Set reads.
    /// </summary>
    public delegate void SOnDownloadTrackDelegate(TrackInfo trackInfo);

    public static SOnDownloadTrackDelegate OnDownloadTrackDelegate;

    public const float SectionLength = 400.0f;      // 트랙을 400m 단위로 등분하여 처리
    /// <summary>
    /// Precomputed reciprocal so callers can multiply instead of divide: a distance of 1000 times
    /// 1/400 gives 2.5 sections.
    /// </summary>
    public const float InvSectionLength = 1.0f / SectionLength;

    /// <summary>
    /// These return the live lists, not copies; editing them directly leaves Length,
    /// MaxStraightLineLength and the bounds stale until UpdateInternalData runs.
    /// </summary>
    public List<BezierRootPoint> Points { get { return points; } }
    public List<BezierSegment> Segments { get { return segments; } }
    public List<DriftArea> DriftRegions { get { return driftRegions; } }
    /// <summary>
    /// Both bounds are overwritten on every UpdateInternalData call; the public setters are what
    /// let Copy carry them over.
    /// </summary>
    public Bounds CanvasBounds { get; set; }
    public Bounds WorldBounds { get; set; }

    public float RoadWidth { get { return roadWidth; } set { roadWidth = value; } }
    public float OffRoadWidth { get { return offRoadWidth; } set { offRoadWidth = value; } }
    public float OffRoadHeight { get { return offRoadHeight; } set { offRoadHeight = value; } }
    /// <summary>
    /// Cached values: they are written by UpdateInternalData, Copy and, for length, Scale, and are
    /// never recomputed on read.
    /// </summary>
    public float Length { get { return length; } }
    public float MaxStraightLineLength { get { return maxStraightLineLength; } }
    public int PathTesselation { get { return pathTesselation; } }
    public int WaypointTesselation { get { return waypointTesselation; } }
    public float DriftAreaThreshold { get { return driftAreaThreshold; } set { driftAreaThreshold = value; } }
    /// <summary>
    /// Each Low/High pair is stored exactly as given; nothing in this class checks that Low is not
    /// above High.
    /// </summary>
    public float BuildingOffsetLow { get { return buildingOffsetLow; } set { buildingOffsetLow = value; } }
    public float BuildingOffsetHigh { get { return buildingOffsetHigh; } set { buildingOffsetHigh = value; } }
    public float BuildingWidthLow { get { return buildingWidthLow; } set { buildingWidthLow = value; } }
    public float BuildingWidthHigh { get { return buildingWidthHigh; } set { buildingWidthHigh = value; } }
    public float BuildingThickLow { get { return buildingThickLow; } set { buildingThickLow = value; } }
    public float BuildingThickHigh { get { return buildingThickHigh; } set { buildingThickHigh = value; } }
    public float BuildingHeightLow { get { return buildingHeightLow; } set { buildingHeightLow = value; } }
    public float BuildingHeightHigh { get { return buildingHeightHigh; } set { buildingHeightHigh = value; } }
    public float BuildingIntervalLow { get { return buildingIntervalLow; } set { buildingIntervalLow = value; } }
    public float BuildingIntervalHigh { get { return buildingIntervalHigh; } set { buildingIntervalHigh = value; } }
    public float RoadUVScale { get { return roadUVScale; } set { roadUVScale = value; } }
    public float OffroadUVScale { get { return offroadUVScale; } set { offroadUVScale = value; } }
    /// <summary>
    /// Measured back from the end of the track: GoalDistance is Length minus EndDistance, so 2000
    /// and 300 put the goal at 1700.
    /// </summary>
    public float EndDistance { get { return endDistance; } set { endDistance = value; } }
    public bool Looped { get { return looped; } }
    public bool ClosedTrack { get { return closedTrack; } }

    [SerializeField] bool generateCurveMesh = true;     // 곡선 도로를 생성하도록 지정
    [SerializeField] float roadWidth = 6.0f;
    [SerializeField] float offRoadWidth = 40.0f;
    [SerializeField] float offRoadHeight = 0.1f;
    [SerializeField] int pathTesselation = 30;          // 곡선 구성 요소의 섹션수 (한 구간 마다 곡선 구성 요소의 개수)
    [SerializeField] int waypointTesselation = 50;
    [SerializeField] int distanceCalculationPrecision = 20;
    [SerializeField] float driftAreaThreshold = 2.0f;
    [SerializeField] float buildingOffsetLow = 25.0f;
    [SerializeField] float buildingOffsetHigh = 25.0f;
    [SerializeField] float buildingWidthLow = 10.0f;
    [SerializeField] float buildingWidthHigh = 20.0f;
    [SerializeField] float buildingThickLow = 10.0f;
    [SerializeField] float buildingThickHigh = 26.0f;
    [SerializeField] float buildingHeightLow = 26.0f;
    [SerializeField] float buildingHeightHigh = 50.0f;
    [SerializeField] float buildingIntervalLow = 0.5f;
    [SerializeField] float buildingIntervalHigh = 3.0f;
    /// <summary>
    /// Only exchanged through slot 3 of the argument array and copied by Copy; no geometry in this
    /// class reads it.
    /// </summary>
    [SerializeField] float roadYBias = 0.1f;

    /// <summary>
    /// Private and without SerializeField, so Unity does not serialize it; it still travels through
    /// slot 4 of the argument array and through Copy.
    /// </summary>
    [System.Obsolete("This property is obsolete. Use TrackTheme.StartZoneDistance instead.")]
    float startZoneDistance = 95.2f;
    [SerializeField] float endDistance = 300.0f;
    [SerializeField] float roadUVScale = 20.0f;
    [SerializeField] float offroadUVScale = 20.0f;
    /// <summary>
    /// Default step size and angle handed to SmooothPoints by GenerateAllMidPoints and by the
    /// three-argument GenerateRangedMidPoints.
    /// </summary>
    [SerializeField] float curveTessellationStepSize = 0.001f;
    [SerializeField] float curveTessellationStepAngle = 0.05f;

    /// <summary>
    /// Kept sorted by index, with each index equal to its list position (see UpdateRootPoints);
    /// UpdatePoint and RemovePoint rely on that to find a point's neighbouring segments.
    /// </summary>
    [SerializeField] List<BezierRootPoint> points;    // 곡선을 구성하는 시작과 끝점
    [SerializeField] List<BezierSegment> segments;  // 곡선 세그먼트
    /// <summary>
    /// Start and End are distances from the track start; the longest-straight search reads them in
    /// list order, so it only measures true gaps when regions are in ascending order.
    /// </summary>
    [SerializeField] List<DriftArea> driftRegions;  // 드리프트 영역

    [SerializeField] float length = 0.0f;           // 트랙의 길이
    /// <summary>
    /// Longest stretch of track not covered by a drift region, including the parts before the first
    /// region and after the last.
    /// </summary>
    [SerializeField] float maxStraightLineLength = 0.0f;

    [SerializeField] bool looped = false;
    [SerializeField] bool closedTrack = false;      // 트랙을 닫힌 형태로 간주

    /// <summary>
    /// The lists start empty, so every method can count or clear them without null checks.
    /// </summary>
    public TrackData()
    {
        points = new List<BezierRootPoint>();       // 시작점 객체 리스트 초기화
        segments = new List<BezierSegment>();       // 곡선 구성 객체 리스트 초기화
        driftRegions = new List<DriftArea>();       // 드리프트 영역 리스트 초기화
    }

    /// <summary>
    /// 이전 값으로 생성
    /// </summary>
    public TrackData(TrackData prev)
    {
        // Field initializers have already run by this point; Copy then overwrites every copied
        // field with the values from prev.
        Copy(prev);
    }

    /// <summary>
    /// Deep-copies the three lists through the element copy constructors and copies every value
    /// field. It does not call UpdateInternalData, so the cached length, straight length and bounds
    /// are taken from prev as stored rather than recomputed.
    /// </summary>
    public void Copy(TrackData prev)
    {
        // New lists are allocated instead of clearing the old ones, so anyone still holding the
        // previous list references keeps their old contents.
        points = new List<BezierRootPoint>();
        for (int i = 0; i < prev.points.Count; i++)
            points.Add(new BezierRootPoint(prev.points[i]));

        segments = new List<BezierSegment>();
        for (int i = 0; i < prev.segments.Count; i++)
            segments.Add(new BezierSegment(prev.segments[i]));

        driftRegions = new List<DriftArea>();
        for (int i = 0; i < prev.driftRegions.Count; i++)
            driftRegions.Add(new DriftArea(prev.driftRegions[i]));

        length = prev.length;
        maxStraightLineLength = prev.maxStraightLineLength;
        looped = prev.looped;
        closedTrack = prev.closedTrack;

        generateCurveMesh = prev.generateCurveMesh;
        roadWidth = prev.roadWidth;
        offRoadWidth = prev.offRoadWidth;
        offRoadHeight = prev.offRoadHeight;
        pathTesselation = prev.pathTesselation;
        waypointTesselation = prev.waypointTesselation;
        distanceCalculationPrecision = prev.distanceCalculationPrecision;
        driftAreaThreshold = prev.driftAreaThreshold;
        buildingOffsetLow = prev.buildingOffsetLow;
        buildingOffsetHigh = prev.buildingOffsetHigh;
        buildingWidthLow = prev.buildingWidthLow;
        buildingWidthHigh = prev.buildingWidthHigh;
        buildingThickLow = prev.buildingThickLow;
        buildingThickHigh = prev.buildingThickHigh;
        buildingHeightLow = prev.buildingHeightLow;
        buildingHeightHigh = prev.buildingHeightHigh;
        buildingIntervalLow = prev.buildingIntervalLow;
        buildingIntervalHigh = prev.buildingIntervalHigh;
        roadYBias = prev.roadYBias;
        startZoneDistance = prev.startZoneDistance;
        endDistance = prev.endDistance;
        roadUVScale = prev.roadUVScale;
        offroadUVScale = prev.offroadUVScale;
        curveTessellationStepSize = prev.curveTessellationStepSize;
        curveTessellationStepAngle = prev.curveTessellationStepAngle;

        CanvasBounds = prev.CanvasBounds;
        WorldBounds = prev.WorldBounds;
    }

    /// <summary>
    /// Uniform scaling about the canvas origin, so positions move toward or away from (0,0):
    /// (100,50) at 0.5 becomes (50,25).
    /// </summary>
    Vector2 ScalePosition(Vector2 position, float scale)
    {
        return position * scale;
    }

    public float ScaleLength(float length, float scale)
    {
        return length * scale;
    }

    // -------------------------------------------------------------------
    public void Scale(float scaleRate)
    {
        // points
        for (int i = 0; i < points.Count; i++)
        {
            // Scales every position and distance in place by the same rate. Stored lengths are
            // multiplied directly rather than recomputed, and the bounds are left at their old
            // values because UpdateInternalData is not called here.
            BezierRootPoint p = points[i];

            p.Position = ScalePosition(p.Position, scaleRate);
        }

        // segments
        for (int i = 0; i < segments.Count; i++)
        {
            BezierSegment segment = segments[i];

            segment.Point0 = ScalePosition(segment.Point0, scaleRate);
            segment.Point1 = ScalePosition(segment.Point1, scaleRate);

            // Uniformly scaling all control points scales arc length by the same factor, so
            // multiplying the stored length matches the reshaped curve: 150 at rate 2 becomes 300.
            segment.Length = ScaleLength(segment.Length, scaleRate);

            // Tangent handles are scaled as well, so each curve keeps its shape relative to its
            // end points.
            segment.Tangent0.Position = ScalePosition(segment.Tangent0.Position, scaleRate);
            segment.Tangent1.Position = ScalePosition(segment.Tangent1.Position, scaleRate);
        }

        length = ScaleLength(length, scaleRate);
        endDistance = ScaleLength(endDistance, scaleRate);

        // drift regions
        for (int i = 0; i < driftRegions.Count; i++)
        {
            DriftArea driftArea = driftRegions[i];

            // Region distances must be scaled along with the track, otherwise a region from 400 to
            // 500 on a track doubled to 2000 would no longer sit on the same bend; at rate 2 it
            // becomes 800 to 1000.
            driftArea.Start = ScaleLength(driftArea.Start, scaleRate);
            driftArea.End = ScaleLength(driftArea.End, scaleRate);
            driftArea.Prepare = ScaleLength(driftArea.Prepare, scaleRate);
        }
    }
    // ---------

    public void Sort()
    {
        // Reorders nothing: it only points each segment's two tangents back at the segment that
        // owns them, the same owner link that Set and RemovePoint maintain.
        foreach (BezierSegment segment in segments)
        {
            segment.Tangent0.Segment = segment;
            segment.Tangent1.Segment = segment;
        }
    }

    /// <summary>
    /// Rebuilds the whole track from a TrackInfo in a fixed order: flags, arguments, points,
    /// segments, then tangent links. UpdateInternalData runs before the drift regions are built, so
    /// their lengths and curve are current when CalculateDriftType is handed this track, and it
    /// runs again afterwards for the straight-length cache.
    /// </summary>
    public void Set(TrackInfo trackInfo)
    {
        looped = trackInfo.Looped;          // 트랙 순환 설정
        closedTrack = trackInfo.ClosedTrack;// 트랙을 닫힌 형태로 설정

        // Arguments are applied only when some are present; otherwise the current widths, offsets
        // and distances stay as they are.
        if(trackInfo.ArgsCount > 0)
        {
            float[] args = new float[trackInfo.ArgsCount];
            trackInfo.ArgsList.CopyTo(args, 0);
            SetTrackArguments(args);
        }

        // 시작점 설정
        points.Clear();
        for (int i = 0; i < trackInfo.PointCount; i++)
        {
            var p = trackInfo.GetPoint(i);          // 캔바스 상의 시작점 위치
            // Index is set from the loop counter, which keeps index equal to list position without
            // calling UpdateRootPoints.
            points.Add(new BezierRootPoint { Position = new Vector2(p.X, p.Y), index = i });
        }

        // 세그먼트 설정
        segments.Clear();
        for (int i = 0; i < trackInfo.SegmentCount; i++)
        {
            var segment = trackInfo.GetSegment(i);
            BezierSegment newSegment = new BezierSegment
            {
                Point0 = new Vector2(segment.Pos0.X, segment.Pos0.Y),
                Point1 = new Vector2(segment.Pos1.X, segment.Pos1.Y),
            };
            // Each tangent is created with its owning segment already set, so the back reference
            // is valid before any pairing.
            newSegment.Tangent0 = new BezierTangent { Segment = newSegment, Position = new Vector2(segment.Tangent0.X, segment.Tangent0.Y) };
            newSegment.Tangent1 = new BezierTangent { Segment = newSegment, Position = new Vector2(segment.Tangent1.X, segment.Tangent1.Y) };
            segments.Add(newSegment);
        }
        // 이전 세그먼트와 다음 세그먼트를 연결하여 베시어 곡선 형성
        for (int i = 1; i < segments.Count; i++)
        {
            // The end tangent of segment i-1 and the start tangent of segment i become each
            // other's pair; the very first start tangent and the very last end tangent stay
            // unpaired.
            segments[i - 1].Tangent1.Pair = segments[i].Tangent0;
            segments[i].Tangent0.Pair = segments[i - 1].Tangent1;
        }
        // 세그먼트를 이용하여 베시어 곡선을 구성하고 길이를 구함
        UpdateInternalData();

        // 드리프트 구간 처리
        driftRegions.Clear();
        // DriftInfoList is a flat list of start/end pairs: [100,180,400,520] gives regions 100–180
        // and 400–520. Integer division drops a trailing odd value, so 5 entries still make 2
        // regions.
        int cnt = trackInfo.DriftInfoList.Count / 2;            // 드리프트 영역의 개수
        for(int i = 0; i < cnt; i++)
        {
            float start = trackInfo.DriftInfoList[i * 2];
            float end = trackInfo.DriftInfoList[i * 2 + 1];
            DRIFT_TYPE driftType = TrackAnalyzer.CalculateDriftType(this, start, end);  // 회전 방향으로 드리프트 타입을 결정
            driftRegions.Add(new DriftArea { Start = start, End = end, Type = driftType });
        }
        // Run again so the longest straight is taken from the new drift regions.
        UpdateInternalData();
    }

    /// <summary>
    /// Positional layout shared with SetTrackArguments: 0 road width, 1 off-road width, 2 off-road
    /// height, 3 road Y bias, 4 start zone distance, 5 end distance, 6 and 7 UV scales, 8 the
    /// SectionLength constant, 9 and 10 building offsets.
    /// </summary>
    public float[] GetTrackArguments()
    {
        float[] args = new float[] { roadWidth, offRoadWidth, offRoadHeight, roadYBias, startZoneDistance, endDistance, roadUVScale, offroadUVScale, SectionLength, buildingOffsetLow, buildingOffsetHigh };
        return args;
    }

    public void SetTrackArguments(float[] args)
    {
        // A null or empty array changes nothing and skips the recompute.
        if (args == null || args.Length == 0)
            return;

        // A non-empty array needs at least 11 entries; a shorter one throws
        // IndexOutOfRangeException partway through, after the earlier fields have already been
        // assigned.
        roadWidth = args[0];
        offRoadWidth = args[1];
        offRoadHeight = args[2];
        roadYBias = args[3];
        startZoneDistance = args[4];
        endDistance = args[5];
        roadUVScale = args[6];
        offroadUVScale = args[7];
        // Slot 8 holds SectionLength, which is a constant, so it is read past here.
        buildingOffsetLow = args[9];
        buildingOffsetHigh = args[10];

        UpdateInternalData();
    }

    /// <summary>
    /// The whole track as a single range from 0 to Length.
    /// </summary>
    public TrackRange GetRoadRanges()
    {
        return new TrackRange(0.0f, Length);
    }

    /// <summary>
    /// Adds each region as a start/end pair to one TrackRange; how overlapping pairs combine is
    /// left to TrackRange.
    /// </summary>
    public TrackRange GetDriftRanges()
    {
        TrackRange range = new TrackRange();
        for (int i = 0, cnt = DriftRegions.Count; i < cnt; i++)
        {
            DriftArea driftArea = DriftRegions[i];
            range.Add(driftArea.Start, driftArea.End);
        }

        return range;
    }

    /// <summary>
    /// Appends a point with the next free index and renumbers. From the third point on, it adds one
    /// segment from the previous last point to the new point, with both tangents starting on their
    /// own end point. With one or two points it rebuilds the segment list instead: one point gives
    /// no segment, two give one.
    /// </summary>
    public void AppendPoint(Vector2 p)
    {
        Points.Add(new BezierRootPoint { Position = p, index = Points.Count });
        UpdateRootPoints();

        if (Points.Count > 2)
        {
            var beforePoint = points[points.Count - 2];
            var lastPoint = points[points.Count - 1];

            var startPoint = beforePoint.Position;
            var endPoint = lastPoint.Position;

            var startTangent = startPoint;
            var endTangent = endPoint;

            var segment = new BezierSegment();
            segment.Point0 = startPoint;
            segment.Point1 = endPoint;
            segment.Tangent0.Position = startTangent;
            segment.Tangent1.Position = endTangent;

            segments.Add(segment);

            UpdateInternalData();
        }
        else
        {
            UpdateSegments();
        }
    }

    /// <summary>
    /// Moves the last point onto the first point's position through UpdatePoint, so the adjoining
    /// segment end moves with it; it needs at least one point and changes neither the looped nor
    /// the closed flag.
    /// </summary>
    public void CloseLoop()
    {
        var startPoint = points[0].Position;
        var endPoint = startPoint;

        UpdatePoint(points[points.Count - 1], endPoint);
    }

    /// <summary>
    /// Moves a root point and shifts the segment ends that touch it by the same delta. Segment
    /// p.index starts at the point and segment p.index-1 ends there, which holds only while index
    /// equals list position.
    /// </summary>
    public void UpdatePoint(BezierRootPoint p, Vector2 position)
    {
        // Tangents move by the same delta as their point, so handles keep their shape: moving
        // (10,0) to (12,3) gives delta (2,3), and a tangent at (15,0) goes to (17,3).
        var delta = position - p.Position;

        p.Position = position;

        // The last point has no outgoing segment, because there is one segment fewer than points.
        if (p.index < segments.Count)
        {
            var nextSegment = segments[p.index];

            nextSegment.Point0 += delta;
            nextSegment.Tangent0.Position += delta;
        }

        if (p.index > 0)
        {
            var prevSegment = segments[p.index - 1];

            prevSegment.Point1 += delta;
            prevSegment.Tangent1.Position += delta;
        }

        UpdateInternalData();
    }

    // 베지어 곡선을 작성하기 위한 시작점 제거
    public void RemovePoint(BezierRootPoint p)
    {
        // Removes the segment data tied to a point before removing the point itself. An end point
        // drops its single segment, and the new outer tangent is unpaired and collapsed onto its
        // end point. A middle point merges its two segments into one.
        if(segments.Count > 0)
        {
            if (p.index == 0)                               // 첫번째 점인 경우
            {
                segments.RemoveAt(0);                       // 첫번째 세그먼트 제거
                if (segments.Count > 0)
                {
                    BezierSegment firstSegment = segments[0];         // 첫번째 세그먼트를 가지고 옴
                    firstSegment.Tangent0.Pair = null;      // 이전에 연결된 탄젠트가 없은 상태로 변경
                    firstSegment.Tangent0.Position = firstSegment.Point0;
                }
            }
            else if (p.index == points.Count - 1)           // 시작점 리스트의 마지막인 경우
            {
                segments.RemoveAt(segments.Count - 1);      // 마지막 세그먼트를 삭제
                if (segments.Count > 0)
                {
                    BezierSegment lastSegment = segments[segments.Count - 1];
                    lastSegment.Tangent1.Pair = null;       
                    lastSegment.Tangent1.Position = lastSegment.Point1;
                }
            }
            else
            {
                // Example: with points 0–3 and segments 0–2, removing point 2 makes segment 1 run
                // from point 1 to point 3 using segment 2's end tangent, then removes segment 2.
                BezierSegment prevSegment = segments[p.index - 1];  // 점에 해당하는 이전 세그먼트
                BezierSegment nextSegment = segments[p.index];      // 점을 제거될 다음 세그먼트

                // 이전 세그먼트의 끝점을 다음 세그먼트의 끝점으로 설정
                prevSegment.Point1 = nextSegment.Point1;
                prevSegment.Tangent1 = nextSegment.Tangent1;
                // The moved tangent still names the removed segment as its owner until it is
                // reassigned here.
                prevSegment.Tangent1.Segment = prevSegment; // 연결된 탄젠트 세그먼트를 이전 세그먼트로 변경

                segments.RemoveAt(p.index);                 // 다음 세그먼트 삭제
            }
        }
        // UpdateInternalData re-pairs tangents across the new join before the point list shrinks.
        UpdateInternalData();

        // 시작점 리스트에서 제거
        Points.Remove(p);
        // Renumbering closes the index gap left by the removed point, such as 0,1,3 becoming
        // 0,1,2.
        UpdateRootPoints();
    }

    /// <summary>
    /// MaxStraightLineLength keeps its old value until UpdateInternalData next runs.
    /// </summary>
    public void RemoveDriftRegion(int index)
    {
        driftRegions.RemoveAt(index);
    }

    /// <summary>
    /// Replaces the list object itself, so references taken earlier through DriftRegions keep the
    /// old regions.
    /// </summary>
    public void RebuildDriftRegions()
    {
        driftRegions = TrackAnalyzer.CalculateDiftAreas(this);
    }

    public void SetClosedTrack(bool bClosed)
    {
        closedTrack = bClosed;
    }

    /// <summary>
    /// With no points, UpdateSegments leaves no segments, so length and the longest straight both
    /// become 0.
    /// </summary>
    public void ClearPoints()
    {
        Points.Clear();
        DriftRegions.Clear();

        UpdateSegments();
    }

    /// <summary>
    /// The net effect is a full UpdateSegments rebuild, which resets every segment's tangents onto
    /// its end points and discards any tangent edits.
    /// </summary>
    public void FixStartEndTangent()
    {
        if(points.Count >= 2)
        {
        }

        if(points.Count >= 4)
        {
        }

        UpdateSegments();
    }

    /// <summary>
    /// Only the region at index is updated; the list is not re-sorted and the longest-straight
    /// cache is not refreshed here.
    /// </summary>
    public void UpdateDriftRegion(int index, float start, float end)
    {
        DriftArea driftArea = driftRegions[index];

        driftArea.Start = start;
        driftArea.End = end;
        driftArea.Type = TrackAnalyzer.CalculateDriftType(this, start, end);
    }

    /// <summary>
    /// With a pair, the tangent moves and its pair is set to t.Position minus twice t.Vector, with
    /// Vector read after the move. A tangent with no pair is left where it is and only cached data
    /// is recomputed.
    /// </summary>
    public void UpdateTangent(BezierTangent t, Vector2 position)
    {
        if (t.Pair == null)
        {
            UpdateInternalData();
            return;
        }

        t.Position = position;

        t.Pair.Position = t.Position - t.Vector - t.Vector;

        UpdateInternalData();
    }


    /// <summary>
    /// Discards all segments and builds one per adjacent pair of points, so n points give n-1
    /// segments. Each tangent starts on its segment's end point, which replaces any earlier tangent
    /// edits.
    /// </summary>
    void UpdateSegments(bool doSmooth = true)
    {
        segments.Clear();                   // 직전에 설정된 베지어 곡선을 지우고
        for (var i = 0; i < points.Count - 1; i++)
        {
            var startPoint = points[i].Position;            // 시작점
            var endPoint = points[i + 1].Position;          // 종료점

            var startTangent = startPoint;
            var endTangent = endPoint;

            // The list was cleared above, so at step i it holds exactly i segments and this loop
            // adds exactly one.
            while (segments.Count <= i)
            {
                segments.Add(new BezierSegment());
            }

            var segment = segments[i];              // 곡선 구역
            segment.Point0 = startPoint;            // 시작점
            segment.Point1 = endPoint;              // 종료점
            
            segment.Tangent0.Position = startTangent;          // 시작 곡선 유지 점
            segment.Tangent1.Position = endTangent;            // 종결 곡선 유지 점
        }

        UpdateInternalData();
    }

    // 베져어 곡선으로 부터 합성 곡선을 구하고 구간 길이(Length)를 구함
    public void UpdateInternalData()    
    {
        // 이전, 다음 곡선의 종결 점과 시작 점을 연결
        for (int i = 1; i < segments.Count; i++)
        {
            // Pairs are relinked on every call, so joins stay linked after segments are inserted,
            // merged or removed.
            segments[i - 1].Tangent1.Pair = segments[i].Tangent0;
            segments[i].Tangent0.Pair = segments[i - 1].Tangent1;
        }

        // 세그먼트 구간별 시작점과 탄젠트를 이용하여 구간 정보를 업데이트
        for (int i = 0; i < segments.Count; i++)
        {
            BezierSegment segment = segments[i];

            // Each segment refreshes itself before its length is read below, because the total
            // length is summed from these values.
            segment.UpdatePoints();
            segment.UpdateTangents();
            segment.UpdateLength();                         // 각 구간 길이 업데이트
        }

        // Lengths are summed in segment order; the distance walks further down repeat the same
        // order, so their running total reaches exactly this value at the last segment.
        length = 0.0f;
        for (int i = 0; i < segments.Count; i++)            // 곡선의 길이 산정
        {
            length += segments[i].Length;
        }

        // Gaps are measured between consecutive regions in list order, starting from distance 0.
        // With length 1000 and regions 100–200 and 450–600, the gaps are 100 and 250 and the tail
        // is 400, so the result is 400; with no regions it is the whole 1000.
        float curStraightLength = 0.0f;
        float prevDriftEnd = 0.0f;
        for (int i = 0; i < driftRegions.Count; i++)
        {
            DriftArea driftArea = driftRegions[i];

            float straightLength = driftArea.Start - prevDriftEnd;
            if (curStraightLength < straightLength)
                curStraightLength = straightLength;

            prevDriftEnd = driftArea.End;
        }
        float lastStraightLength = length - prevDriftEnd;

        if (curStraightLength < lastStraightLength)
            curStraightLength = lastStraightLength;

        maxStraightLineLength = curStraightLength;

        // 캔버스 경계

        Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
        // Bounds cover only the root points, not the curve between them, so a bend that bows
        // outward can extend past them. With no points, min stays at float.MaxValue and max at
        // float.MinValue, so the bounds come from those extremes rather than from track data.
        Vector2 max = new Vector2(float.MinValue, float.MinValue);
        foreach(var p in points)
        {
            max = Vector2.Max(max, p.Position);
            min = Vector2.Min(min, p.Position);
        }

        Vector2 center = (min + max) * 0.5f;
        Vector2 size = (max - min);

        // Canvas x/y go into x/z with a height of 1; WorldBounds flips only the center through
        // CanvasToWorld, because negating y does not change the extent.
        CanvasBounds = new Bounds(new Vector3(center.x, 0.0f, center.y), new Vector3(size.x, 1.0f, size.y));
        WorldBounds = new Bounds(CanvasToWorld(center), new Vector3(size.x, 1.0f, size.y));
    }

    /// <summary>
    /// Unit vector halfway between two directions; for exactly opposite directions the sum is zero,
    /// and Unity's normalized then returns the zero vector.
    /// </summary>
    Vector2 Bisection(Vector2 v1, Vector2 v2)
    {
        var v1n = v1.normalized;
        var v2n = v2.normalized;

        return (v1n + v2n).normalized;
    }

    // 벡터의 법선 구하기
    Vector2 Perpendicular(Vector2 v)
    {
        var vn = v.normalized;

        // Rotates a quarter turn clockwise in canvas space: (1,0) becomes (0,-1).
        return new Vector2(vn.y, -vn.x);
    }

    /// <summary>
    /// Maps a distance to its segment and local fraction with the same walk as
    /// DirectionAtDistanceFromStart, then asks that segment for its second derivative.
    /// </summary>
    public Vector2 GetSecondDerivateAtDistanceFromStart(float distance)
    {
        float prevLength = 0.0f;

        float curLength = 0.0f;
        int i = 0;

        // Clamping to length, together with summing in the same order as UpdateInternalData, keeps
        // the walk from indexing past the last segment. At least one segment must exist.
        distance = Mathf.Min(distance, length);

        while(curLength < distance)
        {
            prevLength = curLength;
            curLength += segments[i++].Length;
        }

        BezierSegment segment = segments[(i == 0) ? 0 : (i - 1)];
        float n = (curLength > prevLength) ? (distance - prevLength) / (curLength - prevLength) : 0.0f;

        return segment.InterpolateSecondDerivate(n);
    }

    /// <summary>
    /// 시작점에서 부터 해당 거리에 대한 기울기 값
    /// 곡선 구간(베지어)상의 위치 지점에 대한 방향(정규화된 벡테)를 계산하여 반환
    /// </summary>
    public Vector2 DirectionAtDistanceFromStart(float distance)
    {
        float prevLength = 0.0f;
        float curLength = 0.0f;

        int i = 0;
        // A negative distance or 0 skips the walk, leaving i at 0 and curLength equal to
        // prevLength, so the result is the start of segment 0.
        distance = Mathf.Min(distance, length);

        // 시작점으로 부터 목표 거리까지 이동 시킴
        while (curLength < distance)            
        {
            prevLength = curLength;     // 바로 직전
            // Example: with lengths [100,200,150] and distance 250, the walk stops with prevLength
            // 100, curLength 300 and i 2, so segment 1 is used at fraction (250-100)/200 = 0.75.
            curLength += segments[i++].Length;  // 다음 세그먼트 구간의 길이를 추가하여 목표 거리에 도달 했는지 판단할 수 있도록 값을 변경
        }

        // 목표 거리를 세그먼트내 비율로 주고 방향을 구함
        BezierSegment segment = segments[(i == 0) ? 0 : (i - 1)];
        // The guard on equal lengths avoids dividing by zero when the walk did not run or the last
        // segment added has zero length.
        float n = (curLength > prevLength) ? (distance - prevLength) / (curLength - prevLength) : 0.0f;

        return segment.InterpolateTangent(n);
    }

    /// <summary>
    /// 주어진 비율의 곡선 지점에 대한 방향(기울기)를 산출함
    /// * 방향 값은 정규화 되어 있음
    /// </summary>
    public Vector2 DirectionAtPercentage(float percentage)
    {
        // There is no clamp here, but values below 0 act like 0 and values above 1 are cut to
        // Length inside the walk.
        return DirectionAtDistanceFromStart(percentage * Length);
    }

    /// <summary>
    /// 캔버스 상의 지점을 보정
    /// </summary>
    /// <param name="distance">시작점으로 부터 거리</param>
    /// <param name="offset">오프셋</param>
    public Vector2 SidePointAtDistanceFromStart(float distance, float offset)
    {
        // Finds a point offset sideways from the curve in world space, then converts back to
        // canvas coordinates.
        Vector3 verticalAxis = new Vector3(0.0f, 1.0f, 0.0f);

        Vector3 point = CanvasToWorld(PointAtDistanceFromStart(distance));      // 구간 위의 목표점을 월드 공간으로 변화
        if (Mathf.Abs(offset) < 0.0001f)
            return WorldToCanvas(point);

        // Samples half a unit ahead and behind, clamped to the track ends; at an end one sample
        // equals the point, so only the other side's direction counts.
        Vector3 pointIn = CanvasToWorld(PointAtDistanceFromStart(Mathf.Min(distance + 0.5f, length)));
        Vector3 pointOut = CanvasToWorld(PointAtDistanceFromStart(Mathf.Max(distance - 0.5f, 0.0f)));

        Vector3 side0 = (point - pointOut).normalized;
        Vector3 side1 = (pointIn - point).normalized;
        Vector3 side = (side1 + side0).normalized;
        // Cosine of the angle between the averaged direction and the incoming direction, which is
        // half the local turn.
        float angle = Mathf.Cos(Mathf.Deg2Rad * Mathf.Abs(Vector3.Angle(side, side0)));

        // Dividing by that cosine keeps the offset line at a constant distance at a corner: on a
        // 90 degree turn the half angle is 45 degrees, cos is about 0.707, and an offset of 2
        // becomes about 2.83.
        float realOffset = offset / angle;
        // Up crossed with the direction gives a horizontal normal; for world direction +x it is
        // -z, which is canvas +y.
        Vector3 normalPoint = Vector3.Cross(verticalAxis, side).normalized * realOffset;
        return WorldToCanvas(point + normalPoint);
    }

    /// <summary>
    /// 해당 비율의 캔버스 상의 위치점을 구함
    /// </summary>
    public Vector2 PointAtPercentage(float percentage)
    {
        // Out-of-range percentages are clamped, so -0.2 returns the start and 1.5 returns the end.
        percentage = Mathf.Clamp01(percentage);
        float distance = length * percentage;

        return PointAtDistanceFromStart(distance);
    }

    // 지정한 거리에 해당하는 베지어 곡선 상의 위치를 구함
    public Vector2 PointAtDistanceFromStart(float distance)
    {
        float prevLength = 0.0f;
        float curLength = 0.0f;

        int i = 0;
        distance = Mathf.Min(distance, length);

        // Distances inside the first segment are interpolated directly; later ones use the
        // cumulative walk.
        if (distance < segments[i].Length)
        {
            return segments[0].Interpolate((distance / segments[0].Length));
        }
        else
        {
            while (curLength < distance)   // 곡선 위를 이동 시킴
            {
                prevLength = curLength;
                curLength += segments[i++].Length;
            }

            BezierSegment segment = segments[(i == 0) ? 0 : (i - 1)];   // 구간 중  포인트가 포함된 곡선 구간
            // The walk stops at the first segment whose running end reaches the distance, so that
            // segment has a positive length and this division is defined.
            float n = (distance - prevLength) / (curLength - prevLength);   // 목표 거리위 곡선 구간에서의 비율을 구함

            return segment.Interpolate(n);              // 구간 위의 포인트를 구함
        }
    }

    /// <summary>
    /// Sets each interior tangent 50 units from its joint, perpendicular to the bisector of the
    /// directions to the neighbouring points. The two handles at a joint take opposite signs, so
    /// they lie on one line through the joint.
    /// </summary>
    void SmoothSegments()
    {
        // 처음
        for (int i = 0; i < segments.Count; i++)
        {
            if (i != 0)
            {
                var before = segments[i - 1].Point0; 
                var current = segments[i].Point0;    
                var after = segments[i].Point1;

                // If the neighbours are exactly opposite, as on a straight run, the bisector is
                // zero and the handle collapses onto the joint.
                var bisection = Bisection(before - current, after - current);
                var perpendicular = -Perpendicular(bisection);

                var tangentLength = 50;

                segments[i].Tangent0.Position = perpendicular * tangentLength + current;
            }

            if (i != segments.Count - 1)
            {
                var before = segments[i].Point0;
                var current = segments[i].Point1;
                var after = segments[i + 1].Point1;

                var bisection = Bisection(before - current, after - current);
                var perpendicular = Perpendicular(bisection);

                var tangentLength = 50;

                segments[i].Tangent1.Position = perpendicular * tangentLength + current;
            }
        }

        if (segments.Count > 0)
        {
            // The outer start and end tangents are placed one unit from their end point, toward
            // the other end of the same segment.
            segments[0].Tangent0.Position =
                (segments[0].Point1 - segments[0].Point0).normalized + segments[0].Point0;
        }

        if (segments.Count > 0)
        {
            int lastIndex = segments.Count - 1;

            segments[lastIndex].Tangent1.Position =
                (segments[lastIndex].Point0 - segments[lastIndex].Point1).normalized + segments[lastIndex].Point1;
        }
    }

    // 이차원에서 삼차원으로 변환
    public Vector3 CanvasToWorld(Vector2 p)
    {
        // Canvas y becomes negative world z at height 0: (3,4) maps to (3,0,-4), and WorldToCanvas
        // maps it back to (3,4), discarding world y.
        return new Vector3(p.x, 0.0f, -p.y);
    }

    // 삼차원에서 이차원으로 변환
    public Vector2 WorldToCanvas(Vector3 p)
    {
        return new Vector2(p.x, -p.z);
    }

    /// <summary>
    /// 주어진 Segment에 대한 중간 지점들에 대한 이차원 좌표들을 copy해서 반환
    /// * 중간 좌표 점들은 Bizier 곡선 상에 존재함
    /// </summary>
    public void GenerateMidPoints(out List<Vector3> points, int segmentIndex, int tesselation)
    {
        GenerateMidPoints(out points, segmentIndex, tesselation, 0.0f, 1.0f);
    }

    public void GenerateMidPoints(
        out List<Vector3> points, int segmentIndex, int tesselation, float start, float end)
    {
        // Produces tesselation+1 points at evenly spaced segment parameters from start to end
        // inclusive: with 4, 0 and 1 the parameters are 0, 0.25, 0.5, 0.75 and 1.
        points = new List<Vector3>();

        BezierSegment segment = segments[segmentIndex];
        Vector2 p0 = segment.Point0;
        Vector2 p1 = segment.Point1;

        for (int i = 0; i <= tesselation; i++)      // tesselation은 곡선 구성 요소를 의미 즉, 곡선에 대한 tesselation개를 구함
        {                                           // 곡선에 대해서 tesselation + 1 개의 점이 만들어짐, p0 ~ p1
            Vector2 midPoint = segment.Interpolate((start + (float)i / tesselation * (end - start)));
            points.Add(CanvasToWorld(midPoint));    // 동일 평면의 좌표를 3차원 공간의 평면 좌표로 변환
        }
    }

    public void GenerateAllMidPoints(out List<Vector3> points)
    {
        points = new List<Vector3>();
        for (int i = 0; i < segments.Count; i++)
        {
            BezierSegment segment = segments[i];

            // Each segment's SmooothPoints list is appended in segment order with no
            // de-duplication at the joins.
            List<Vector2> chunks = segment.SmooothPoints(0.0f, 1.0f, curveTessellationStepAngle, curveTessellationStepSize);
            for (int j = 0; j < chunks.Count; j++)
            {
                points.Add(CanvasToWorld(chunks[j]));
            }
        }
    }

    /// <summary>
    /// The endDistance parameter hides the endDistance field, so in this method the name always
    /// refers to the parameter.
    /// </summary>
    public void GenerateRangedMidPoints(out List<Vector3> points, float startDistance, float endDistance, float stepAngle, float stepSize)
    {
        points = new List<Vector3>();

        float endDistanceSeg = 0.0f;
        for (int i = 0; i < segments.Count; i++)
        {
            BezierSegment segment = segments[i];

            
            float startDistanceSeg = endDistanceSeg;
            endDistanceSeg += segment.Length;

            // Segments lying wholly outside the requested range are skipped; touching at an edge
            // also counts as outside.
            if (startDistanceSeg >= endDistance || endDistanceSeg <= startDistance)
                continue;

            // Partial overlaps are clipped and turned into fractions of the segment. With lengths
            // [100,200] and range 50–250, segment 0 gives 0.5–1 and segment 1 gives 0–0.75.
            float start = 0.0f, end = segment.Length;
            if (startDistanceSeg < startDistance && endDistanceSeg > startDistance)
                start = startDistance - startDistanceSeg;

            if (startDistanceSeg < endDistance && endDistanceSeg > endDistance)
                end = endDistance - startDistanceSeg;

            List<Vector2> chunks = segment.SmooothPoints(start / segment.Length, end / segment.Length, stepAngle, stepSize);
            for (int j = 0; j < chunks.Count; j++)
            {
                Vector3 p = CanvasToWorld(chunks[j]);

                // A point closer than 0.5 units to the last kept point (squared distance below
                // 0.25) is skipped, which also drops the repeated point where two segments join.
                if (points.Count > 0 && Vector3.SqrMagnitude(p - points[points.Count - 1]) < 0.25f)
                    continue;
                points.Add(p);
            }
        }
    }

    public void GenerateRangedMidPoints(out List<Vector3> points, float startDistance, float endDistance)
    {
        GenerateRangedMidPoints(out points, startDistance, endDistance, curveTessellationStepAngle, curveTessellationStepSize);
    }
    // 해당 구간의 곡선 상의 피봇
    public Vector3 GetMidPoint(int segmentIndex, float percentage)      // percentage : 0 ~ 1
    {
        BezierSegment segment = segments[segmentIndex];
        Vector2 midPoint = segment.Interpolate(percentage);
        return CanvasToWorld(midPoint);
    }


    /// <summary>
    /// Recursively halves the parameter interval [a,b] while the tangent at either end points away
    /// from the midpoint tangent by more than the threshold, adding a at each call. The left half
    /// is processed before the right, so values come out in non-decreasing order, and b itself is
    /// never added.
    /// </summary>
    void CaculateBezierTesselation(float a, float b, List<float> points, BezierSegment segment)
    {
        points.Add(a);                              // 추가됨

        float center = (a + b) * 0.5f;

        Vector2 tangentA = segment.InterpolateTangent(a);
        Vector2 tangentB = segment.InterpolateTangent(b);
        Vector2 tangentMid = segment.InterpolateTangent(center);

        float dotTangetA = Vector2.Dot(tangentA, tangentMid);
        float dotTangentB = Vector2.Dot(tangentB, tangentMid);

        if (dotTangetA < 0.99619469809f || dotTangentB < 0.99619469809f)
        {
            CaculateBezierTesselation(a, center, points, segment);
            CaculateBezierTesselation(center, b, points, segment);
        }
    }

    public List<Vector3> GenerateSidePointsRanged(float offset, float startDistance, float endDistance)
    {
        List<Vector3> midPoints;
        GenerateRangedMidPoints(out midPoints, startDistance, endDistance);

        return GenerateSidePoints(midPoints, offset);
    }

    public List<Vector3> GenerateSidePoints(float offset)
    {
        List<Vector3> points;
        GenerateAllMidPoints(out points);
        
        return GenerateSidePoints(points, offset);
    }

    // 곡선 위의 점들에 대해 양쪽으로 확장된 점에 대한 곡선의 값을 반환
    public List<Vector3> GenerateSidePoints(List<Vector3> midPoints, float offset, bool bGenerateEndPoints = true)
    {
        // Fewer than two mid points give null rather than an empty list, so callers must check for
        // it.
        if (midPoints.Count < 2)
            return null;

        List<Vector3> retPoints = new List<Vector3>();

        Vector3 verticalAxis = new Vector3(0.0f, 1.0f, 0.0f);

        // End points use the direction of the single adjoining chord, because they have only one
        // neighbour.
        if (bGenerateEndPoints)
        {
            Vector3 normalPoint = Vector3.Cross(verticalAxis, midPoints[1] - midPoints[0]).normalized * offset;  // 세로축 기준으로 곡선의 접선방향에 대한 법선 벡터(offset 곱함)
            retPoints.Add(midPoints[0] + normalPoint);
        }

        // 곡선 위의 나머지 점들에 대해 양쪽으로 확장된 나머지 점 계산
        for (int i = 1; i < midPoints.Count - 1; i++)
        {
            Vector3 side0ToMid = (midPoints[i] - midPoints[i - 1]).normalized;  // 정규화

            Vector3 midToSide1 = (midPoints[i + 1] - midPoints[i]).normalized;  // 정규화

            // Interior points use the average of the incoming and outgoing chord directions.
            // Unlike SidePointAtDistanceFromStart, the offset is not divided by a cosine, so each
            // side point sits exactly offset units from its mid point.
            Vector3 side = (midToSide1 + side0ToMid).normalized; 

            float angle = offset;

            // Positive offsets go to the side given by up crossed with the direction; for world +x
            // that is -z. Without end points the result has two entries fewer than the input.
            Vector3 normalPoint = Vector3.Cross(verticalAxis, side).normalized * angle;  // 세로축 기준으로 곡선의 접선방향에 대한 법선 벡터(offset 곱함)
            retPoints.Add(midPoints[i] + normalPoint);
        }
        if (bGenerateEndPoints)
        {
            Vector3 normalPointLast = Vector3.Cross(verticalAxis, midPoints[midPoints.Count-1] - midPoints[midPoints.Count - 2]).normalized * offset;
            retPoints.Add(midPoints[midPoints.Count - 1] + normalPointLast);
        }
        return retPoints;
    }

    /// <summary>
    /// Sorts by index and renumbers from 0, so a point appended with index Count sorts last and
    /// gaps left by removals close up. List.Sort is unstable, so duplicate indices have no
    /// guaranteed order.
    /// </summary>
    void UpdateRootPoints()
    {
        points.Sort(new System.Comparison<BezierRootPoint>((BezierRootPoint p0, BezierRootPoint p1) =>
        {
            return p0.index.CompareTo(p1.index);
        }));

        for (int i = 0; i < points.Count; i++)
        {
            points[i].index = i;
        }
    }

    /// <summary>
    /// Total drift length divided by GoalDistance. Regions of 100 and 150 on a track of 2000 with
    /// EndDistance 300 give 250/1700, about 0.147. A GoalDistance of 0 yields infinity or NaN from
    /// float division rather than an exception.
    /// </summary>
    public float CalculateDriftRate()
    {
        float driftLenght = 0.0f;
        for (int i = 0; i < driftRegions.Count; i++)        // 드리프트 영역 개수 만큼
        {
            driftLenght += driftRegions[i].End - driftRegions[i].Start;   // 시작과 끝의 차
        }

        return driftLenght / GoalDistance;
    }

    /// <summary>
    /// 새로운 구역을 구성시 곡률의 중심과 반경
    /// </summary>
    /// <param name="v1">기존 직선의 종결 지점</param>
    /// <param name="v2">이전 구역의 또다른 베지어 곡선 지점</param>
    /// <param name="v3">직선에서 이후 지점(첫 곡선)</param>
    /// <param name="c">곡률의 중심</param>
    /// <returns>곡률의 반지름(곡률)</returns>
    float GetCircle(Vector2 v1, Vector2 v2, Vector2 v3, out Vector2 c) // 원의 반지름
    {
        // Slopes of the chords v1–v2 and v2–v3. A vertical chord makes a slope infinite, and
        // collinear points make m1 equal to m2, so the center then becomes infinite or NaN.
        float m1 = (v2.y - v1.y) / (v2.x - v1.x);       // 직선의 기울기
        float m2 = (v3.y - v2.y) / (v3.x - v2.x);       // 기존 곡선의 다른 부분의 기울기

        // Intersects the perpendicular bisectors of the two chords. For v1 (0,1), v2 (1,0), v3
        // (0,-1): m1 is -1 and m2 is 1, which gives center (0,0) and radius 1.
        c.x = (m1 * m2 * (v3.y - v1.y) + m1 * (v2.x + v3.x) - m2 * (v1.x + v2.x)) / (2 * (m1 - m2));
        // The y value comes from v1–v2's bisector, which runs through that chord's midpoint with
        // slope -1/m1, so m1 equal to 0 also gives an infinite result.
        c.y = (v1.y + v2.y) / 2 - 1 / m1 * (c.x - (v1.x + v2.x) / 2);

        float dx = v1.x - c.x;
        float dy = v1.y - c.y;

        float r = Mathf.Sqrt(dx * dx + dy * dy);

        return r;
    }

    /// <summary>
    /// Samples three points one unit apart from Start while the second stays before End, and keeps
    /// the smallest circle radius and its center. A NaN radius never wins the comparison.
    /// </summary>
    public float GetCurveRadius(int regionIdx, out Vector2 center)
    {
        center = Vector2.zero;          // 2차원 벡터
        // An index at or past the end returns 0 with a zero center; a negative index throws from
        // the list.
        if (regionIdx >= driftRegions.Count)
            return 0.0f;

        DriftArea region = driftRegions[regionIdx];

        float minR = float.MaxValue;
        // Example: a region from 100 to 103.5 is sampled at 100, 101 and 102. A region shorter
        // than one unit samples nothing and returns float.MaxValue with a zero center.
        for (float iDist = region.Start; (iDist + 1.0f) < region.End; iDist++)
        {
            Vector2 p0 = PointAtDistanceFromStart(iDist);
            Vector2 p1 = PointAtDistanceFromStart(iDist + 1.0f);
            Vector2 p2 = PointAtDistanceFromStart(iDist + 2.0f);

            Vector2 c = new Vector2();
            float r = GetCircle(p0, p1, p2, out c);

            if (r < minR)
            {
                minR = r;
                center = c;
            }
        }

        return minR;
    }

    public float GetCurveRadius(int regionIdx)
    {
        Vector2 center = new Vector2();

        return GetCurveRadius(regionIdx, out center);
    }


    /// <summary>
    /// 트랙 전체 길이
    /// !! startZoneDistance is gone !!
    /// </summary>
    public float GoalDistance
    {
        get
        {
            // Counted from the start of the track, and negative when EndDistance exceeds Length.
            return Length - EndDistance;
        }
    }

    public Vector3 GoalPosition
    {
        get
        {
            float iDist = Length - EndDistance;

            Vector2 p = PointAtDistanceFromStart(iDist);
            return CanvasToWorld(p);
        }
    }

    /// <summary>
    /// 시작점에서 끝점까지 포인트를 기반으로 목표 거리를 이동하여 이동한 곳과 가작 인접한 점을 파악
    ///  * 현재 위치 지점과 시작점부터 목표 거리만큼 이동한 거리 상의 점과 제일 인근에 있는 점을 반환
    /// </summary>
    public void CalculateRangeIndex(List<Vector3> srcPoints, float srcStart, float srcEnd, float rangeStart, float rangeEnd, out int startIndex, out int endIndex)
    {
        // Each index stays at its default (0 or the last index) when the range edge matches the
        // source edge. Otherwise it becomes the source point nearest to the curve point at that
        // distance, with the first one winning on a tie.
        startIndex = 0;                 //  이동
        if (!Mathf.Approximately(rangeStart, srcStart))
        {
            Vector3 targetPoint = CanvasToWorld(PointAtDistanceFromStart(rangeStart));  // 캔버스 상의 거리위의 점을 구하여 월드 공간으로 변환

            int iStart = 0;
            float minDist = float.MaxValue;
            // The whole list is searched, so where the track passes close to itself the nearest
            // point can come from another part; endIndex is not forced to come after startIndex.
            for (int i = 0; i < srcPoints.Count; i++)       // 전체 트랙에 대해서 서치
            {                                               // 직전 위치와 비교하여 사이의 거리가 최소인 지점으로 이동 update
                var dist = (srcPoints[i] - targetPoint).sqrMagnitude;
                if (dist < minDist)
                {
                    iStart = i;
                    minDist = dist;
                }
            }

            startIndex = iStart;
        }

        endIndex = srcPoints.Count - 1;
        if (!Mathf.Approximately(rangeEnd, srcEnd))
        {
            Vector3 targetPoint = CanvasToWorld(PointAtDistanceFromStart(rangeEnd));

            int iEnd = startIndex + 1;
            float minDist = float.MaxValue;
            for (int i = 0; i < srcPoints.Count; i++)
            {
                var dist = (srcPoints[i] - targetPoint).sqrMagnitude;
                if (dist < minDist)
                {
                    iEnd = i;
                    minDist = dist;
                }
            }

            endIndex = iEnd;
        }
    }

    /// <summary>
    /// True when distance lies strictly inside any region widened by pre before Start and by post
    /// after End. For region 400–520 with pre 50 and post 20, 351 and 539 count but 350 and 540 do
    /// not.
    /// </summary>
    public bool WithinDriftArea(float distance, float pre, float post)
    {
        for (int i = 0, cnt = driftRegions.Count; i < cnt; i++)
        {
            DriftArea driftArea = driftRegions[i];

            if (driftArea.Start - pre < distance && (driftArea.End + post > distance))
                return true;

        }

        return false;
    }
}
