/*
 * Builds guard-rail meshes along a track. CalculateData turns theme and parameter widths into
 * lateral offsets for a right guard, a middle guard and, on double-lane roads, a left guard. For
 * each ITrackGeometryInfo it samples point lists at those offsets into one
 * TrackRoadGuardMeshRange, and ApplyWeldingPoint then snaps range ends that meet the theme's start
 * or end zone welding points. The base class drives the rest through the overrides: GetMeshCount
 * fills the range cache on first use, and CreateMesh parents a GameObject under the track node at
 * the range's middle distance. OnMeshCreated gives that object a renderer and an empty mesh, and
 * Generate fills the mesh with the guard's box faces and optional flat extend strips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brivavel
{

/// <summary>
/// One guard strip over the track distance Start to End. Each list is sampled from one geometry
/// info at the lateral offset stored in Left, Right, LeftExtend or RightExtend, and the extend
/// lists stay null when their offset is 0.
/// </summary>
public class TrackRoadGuardMeshRange
{
    public float Start;
    public float End;

    /// <summary>
    /// Sampled at lateral offset 0; its count sets how many segments Generate builds.
    /// </summary>
    public List<Vector3> MidPoints;
    public List<Vector3> LeftPoints;
    public List<Vector3> LeftUpperPoints;
    public List<Vector3> LeftExtendPoints;
    public List<Vector3> RightPoints;
    public List<Vector3> RightUpperPoints;
    public List<Vector3> RightExtendPoints;
    /// <summary>
    /// u coordinates that Generate reads in pairs: entry i*2 for the near row of segment i and
    /// entry i*2+1 for its far row.
    /// </summary>
    public List<float> UV;
    public float Left; // the zero base left position
    public float LeftExtend; // the zero base left extend road
    public float Right; // the zero base right position
    public float RightExtend; // the zero base right extend road

    /// <summary>
    /// Which of the three guards made by CalculateData this range belongs to.
    /// </summary>
    public PositionType Type;

    public enum PositionType
    {
        Left,
        Right,
        Middle
    };
}

/// <summary>
/// Offset pushes the outer guards further from the road, and Width and Height size the guard's
/// cross-section. The three UV pairs give the v range for the extend strips, the guard's side faces
/// and its top face.
/// </summary>
public class TrackRoadGuardParameter
{
    public float Offset;
    public float Width;
    public float Height;
    public string Material;
    public Vector2 ExtendRoadUV;
    public Vector2 GuardVerticalUV;
    public Vector2 GuardHorizontalUV;
    public TrackThemeBase theme;
    /// <summary>
    /// Passed to GetUVList when each range's u coordinates are sampled.
    /// </summary>
    public float UVScaling;
}

public class TrackRoadGuardBuilder : TrackMeshBuilderBase
{
    protected TrackRoadGuardParameter parameter;
    protected ITrackNodeAccess nodeAccess;
    /// <summary>
    /// Cache filled by CalculateData and rebuilt only when null or empty, so index i in CreateMesh
    /// and Generate names the same range for the life of the cache.
    /// </summary>
    protected List<TrackRoadGuardMeshRange> rangeData;
    /// <summary>
    /// Each guard gets one range per entry, so the range count is 2 or 3 times this length.
    /// </summary>
    protected ITrackGeometryInfo[] geometryInfos;

    public TrackRoadGuardBuilder(TrackRoadGuardParameter param, ITrackGeometryInfo[] geomInfos, ITrackNodeAccess na)
    {
        parameter = param;
        nodeAccess = na;
        geometryInfos = geomInfos;
    }

    protected override string GetMeshName(int index)
    {
        return "RoadGuard " + index;
    }

    /// <summary>
    /// Returns 0 without touching the cache when the track has fewer than two points. Otherwise the
    /// count is the number of ranges: 4 geometry infos give 12 meshes on a double-lane road and 8
    /// on any other road type.
    /// </summary>
    protected override int GetMeshCount()
    {
        if (data.Points.Count < 2)
        {
            return 0;
        }

        if (rangeData == null || rangeData.Count == 0)
        {
            CalculateData();
        }

        return rangeData.Count;
    }

	/// <summary>
	/// Names the object through GetMeshName so that ClearMeshes can later find it by prefix. It is
	/// parented to the node at the middle of the range, e.g. Start 10 and End 30 ask for the node
	/// at 20.
	/// </summary>
	protected override GameObject CreateMesh(GameObject parent, int index)
    {
        GameObject GO = new GameObject(GetMeshName(index));
        TrackRoadGuardMeshRange range = rangeData[index];
        GameObject nodeGO = nodeAccess.GetNode((range.End + range.Start) * 0.5f);
        GO.transform.parent = nodeGO.transform;
        OnMeshCreated(GO, index);
        return GO;
    }

    /// <summary>
    /// Adds the MeshRenderer and a MeshFilter holding a new empty mesh. Generate later fetches that
    /// same sharedMesh through GetComponent, so this must have run first.
    /// </summary>
    protected override void OnMeshCreated(GameObject meshGO, int index)
    {
        string material = parameter.Material;
        MeshRenderer renderer = meshGO.AddComponent<MeshRenderer>();
        Material mat = ResourceManager.Instance.Load(material, null) as Material;
		Utility.ReassignShader(mat);
        renderer.material = mat;
        renderer.castShadows = false;
        renderer.receiveShadows = true;

        Mesh mesh = new Mesh();
        MeshFilter filter = meshGO.AddComponent<MeshFilter>();
        filter.sharedMesh = mesh;

        // 为遮挡剔除做的处理
        meshGO.layer = LayerMask.NameToLayer("OcclusionCullee");
        meshGO.isStatic = true;
    }

    /// <summary>
    /// Removes every direct child whose name starts with RoadGuard, the prefix GetMeshName
    /// produces.
    /// </summary>
    protected override void ClearMeshes(GameObject parent)
    {
        List<GameObject> toBeDeleted = new List<GameObject>();

        Transform trans = parent.transform;
        int childCount = trans.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform child = trans.GetChild(i);
            if (child.gameObject.name.StartsWith("RoadGuard"))
            {
                toBeDeleted.Add(child.gameObject);
            }
        }

        // Destruction waits until the scan is done because DestroyImmediate removes a child at
        // once, which would shift indices and childCount while the loop still walks them.
        foreach (GameObject go in toBeDeleted)
        {
            GameObject.DestroyImmediate(go);
        }
    }

    /// <summary>
    /// Replaces the cache and fills it in a fixed order: right guard ranges first, then the left
    /// guard (double lane only), then the middle guard, each with one range per geometry info.
    /// Welding comes last so it sees every range.
    /// </summary>
    protected void CalculateData()
    {
        rangeData = new List<TrackRoadGuardMeshRange>();

        float roadWidth = parameter.theme.RoadWidth;
        float extendWidth = parameter.theme.ExtendRoadWidth;
        float width = parameter.Width;
        float height = parameter.Height;
        float offset = parameter.Offset;
        TrackRoadMeshType roadType = parameter.theme.RoadType;

        // Example with road width 4, extend width 1, guard width 0.4 and offset 0.2: rightPosition
        // is 4 + 1 + 0.2 + 0.2 = 5.4, so the guard spans 5.2 to 5.6 and its inner extend strip
        // reaches back to 5.2 - 1 = 4.2. An extend width of 0 passes 0, which CalculateRoadGuard
        // takes as no strip.
        float rightPosition = roadWidth + extendWidth + width * 0.5f + offset;
        CalculateRoadGuard(
            rightPosition - width * 0.5f,
            rightPosition + width * 0.5f,
            height,
            (extendWidth == 0 ? 0f : rightPosition - width * 0.5f - extendWidth),
            0,
            TrackRoadGuardMeshRange.PositionType.Right);

        if (roadType == TrackRoadMeshType.DoubleLane)
        {
            // With the same numbers leftPosition is -12 - 3 - 0.4 - 0.2 - 0.2 = -15.8, giving a
            // guard from -16.0 to -15.6 with an extend strip on its right side out to -14.6.
            float leftPosition = -roadWidth * 3.0f - extendWidth * 3.0f - width - width * 0.5f - offset;
            CalculateRoadGuard(
                leftPosition - width * 0.5f,
                leftPosition + width * 0.5f,
                height,
                0f,
                (extendWidth == 0 ? 0f : leftPosition + width * 0.5f + extendWidth),
                TrackRoadGuardMeshRange.PositionType.Left);
        }

        if (roadType == TrackRoadMeshType.DoubleLane)
        {
            // On a double-lane road the middle guard has no offset term and carries extend strips
            // on both sides. With the same numbers it spans -5.4 to -5.0, with strips out to -6.4
            // and -4.0.
            float middlePosition = -roadWidth - extendWidth - width * 0.5f;
            CalculateRoadGuard(
                middlePosition - width * 0.5f,
                middlePosition + width * 0.5f,
                height,
                (extendWidth == 0 ? 0f : middlePosition - width * 0.5f - extendWidth),
                (extendWidth == 0 ? 0f : middlePosition + width * 0.5f + extendWidth),
                TrackRoadGuardMeshRange.PositionType.Middle);
        }
        else
        {
            // Otherwise the middle guard mirrors the right one: centred on -5.4, spanning -5.6 to
            // -5.2, with one extend strip on its road side out to -4.2.
            float middlePosition = -roadWidth - extendWidth - width * 0.5f - offset;
            CalculateRoadGuard(
                middlePosition - width * 0.5f,
                middlePosition + width * 0.5f,
                height,
                0f,
                (extendWidth == 0 ? 0f : middlePosition + width * 0.5f + extendWidth),
                TrackRoadGuardMeshRange.PositionType.Middle);
        }

        ApplyWeldingPoint();
    }

    /// <summary>
    /// Handles each range whose Start or End lies within 0.5 of the theme's start or end zone
    /// welding distance. It passes the first or last point of every list to Weld, together with
    /// that list's lateral offset, and stores the result back; e.g. a range starting at 99.7
    /// against a welding distance of 100 differs by 0.3 and is welded.
    /// </summary>
    private void ApplyWeldingPoint()
    {
        TrackThemeBase theme = parameter.theme;

        bool haveStartWelding = theme.StartZoneWeldingPoint != null;
        bool haveEndWelding = theme.EndZoneWeldingPoint != null;

        if (!haveEndWelding && !haveStartWelding)
        {
            return;
        }

        for (int i = 0, count = rangeData.Count; i < count; i++)
        {
            TrackRoadGuardMeshRange range = rangeData[i];

            if (haveStartWelding && Mathf.Abs(range.Start - theme.StartZoneWeldingPoint.Distance) < 0.5f)
            {
                // The mid line is welded with offset 0, the offset it was sampled at.
                range.MidPoints[0] = theme.StartZoneWeldingPoint.Weld(range.MidPoints[0], 0);
                range.LeftPoints[0] = theme.StartZoneWeldingPoint.Weld(range.LeftPoints[0], range.Left);
                range.LeftUpperPoints[0] = theme.StartZoneWeldingPoint.Weld(range.LeftUpperPoints[0], range.Left);
                range.RightPoints[0] = theme.StartZoneWeldingPoint.Weld(range.RightPoints[0], range.Right);
                range.RightUpperPoints[0] = theme.StartZoneWeldingPoint.Weld(range.RightUpperPoints[0], range.Right);
                // Extend lists are null when their offset was 0, so they are welded only when
                // present.
                if (range.LeftExtendPoints != null)
                {
                    range.LeftExtendPoints[0] = theme.StartZoneWeldingPoint.Weld(range.LeftExtendPoints[0], range.LeftExtend);
                }
                if (range.RightExtendPoints != null)
                {
                    range.RightExtendPoints[0] = theme.StartZoneWeldingPoint.Weld(range.RightExtendPoints[0], range.RightExtend);
                }
            }

            if (haveEndWelding && Mathf.Abs(range.End - theme.EndZoneWeldingPoint.Distance) < 0.5f)
            {
                range.MidPoints[range.MidPoints.Count - 1] = theme.EndZoneWeldingPoint.Weld(range.MidPoints[range.MidPoints.Count - 1], 0);
                range.LeftPoints[range.LeftPoints.Count - 1] = theme.EndZoneWeldingPoint.Weld(range.LeftPoints[range.LeftPoints.Count - 1], range.Left);
                range.LeftUpperPoints[range.LeftUpperPoints.Count - 1] = theme.EndZoneWeldingPoint.Weld(range.LeftUpperPoints[range.LeftUpperPoints.Count - 1], range.Left);
                range.RightPoints[range.RightPoints.Count - 1] = theme.EndZoneWeldingPoint.Weld(range.RightPoints[range.RightPoints.Count - 1], range.Right);
                range.RightUpperPoints[range.RightUpperPoints.Count - 1] = theme.EndZoneWeldingPoint.Weld(range.RightUpperPoints[range.RightUpperPoints.Count - 1], range.Right);
                if (range.LeftExtendPoints != null)
                {
                    range.LeftExtendPoints[range.LeftExtendPoints.Count - 1] = theme.EndZoneWeldingPoint.Weld(range.LeftExtendPoints[range.LeftExtendPoints.Count - 1], range.LeftExtend);
                }
                if (range.RightExtendPoints != null)
                {
                    range.RightExtendPoints[range.RightExtendPoints.Count - 1] = theme.EndZoneWeldingPoint.Weld(range.RightExtendPoints[range.RightExtendPoints.Count - 1], range.RightExtend);
                }
            }
        }
    }

    /// <summary>
    /// Adds one range per geometry info, sampling point lists at lateral offsets 0, left, right and
    /// the two extend offsets. An extend offset of exactly 0 leaves its list null, which is how
    /// Generate and ApplyWeldingPoint know to skip that strip.
    /// </summary>
    private void CalculateRoadGuard(float left, float right, float height, float leftExtend, float rightExtend, TrackRoadGuardMeshRange.PositionType type)
    {
        float roadWidth = parameter.theme.RoadWidth;
        float bias = parameter.theme.RoadBias;

        float uvScaling = parameter.UVScaling;

        for (int i = 0; i < geometryInfos.Length; i++)
        {
            ITrackGeometryInfo info = geometryInfos[i];

            TrackRoadGuardMeshRange range = new TrackRoadGuardMeshRange();
            range.Type = type;
            range.Start = info.Start;
            range.End = info.End;
            range.Left = left;
            range.LeftExtend = leftExtend;
            range.Right = right;
            range.RightExtend = rightExtend;

            // Each sampled bottom list is passed through YBias with the theme's RoadBias before
            // anything else uses it.
            range.MidPoints = info.GetPointList(0);
            YBias(range.MidPoints, bias);

            range.LeftPoints = info.GetPointList(left);
            YBias(range.LeftPoints, bias);
            // YOffset is given the list after YBias has run, so the guard height is added on top
            // of the biased line.
            range.LeftUpperPoints = YOffset(height, range.LeftPoints);
            if (leftExtend != 0)
            {
                range.LeftExtendPoints = info.GetPointList(leftExtend);
                YBias(range.LeftExtendPoints, bias);
            }

            range.RightPoints = info.GetPointList(right);
            YBias(range.RightPoints, bias);
            range.RightUpperPoints = YOffset(height, range.RightPoints);
            if (rightExtend != 0)
            {
                range.RightExtendPoints = info.GetPointList(rightExtend);
                YBias(range.RightExtendPoints, bias);
            }

            range.UV = info.GetUVList(uvScaling);
            rangeData.Add(range);
        }
    }

    /// <summary>
    /// Builds one range's mesh. For each pair of neighbouring samples it adds a three-face box
    /// section (left side, top, right side) and, where extend lists exist, a flat quad per strip;
    /// the vertices are then recentred on the GameObject.
    /// </summary>
    protected override void Generate(GameObject GO, int index)
    {
        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<int> triangles = new List<int>();
        List<Color> color = new List<Color>();
        List<Vector3> normal = new List<Vector3>();


        TrackRoadGuardMeshRange range = rangeData[index];
        // Segment count comes from MidPoints, e.g. 10 samples give 9 segments, and the left, right
        // and UV lists are read with the same i and i + 1.
        for (int i = 0, length = range.MidPoints.Count - 1; i < length; i++)
        {
            Vector3 A = range.LeftUpperPoints[i];
            Vector3 B = range.LeftPoints[i];
            Vector3 C = range.LeftUpperPoints[i + 1];
            Vector3 D = range.LeftPoints[i + 1];

            Vector3 E = range.RightUpperPoints[i];
            Vector3 F = range.RightPoints[i];
            Vector3 G = range.RightUpperPoints[i + 1];
            Vector3 H = range.RightPoints[i + 1];

            // Each segment adds 12 vertices: indices 0 to 5 on the near row (B, A, A, E, E, F) and
            // 6 to 11 on the far row in the same order. Corners A and E are added twice so the
            // side and top faces each get their own normal and UV, which keeps the box edges hard.
            int start = vertices.Count;

            //A-----|
            //B-----____
            vertices.Add(B);
            vertices.Add(A);
            vertices.Add(A);
            vertices.Add(E);
            vertices.Add(E);
            vertices.Add(F);

            vertices.Add(D);
            vertices.Add(C);
            vertices.Add(C);
            vertices.Add(G);
            vertices.Add(G);
            vertices.Add(H);

            // The side normal points from the right upper edge to the left upper edge. The left
            // face uses it, the right face its negation and the top straight up, and each row has
            // its own so normals follow curves.
            Vector3 vNormal1 = (A - E).normalized;
            Vector3 vNormal2 = (C - G).normalized;

            normal.Add(vNormal1);
            normal.Add(vNormal1);
            normal.Add(new Vector3(0, 1, 0));
            normal.Add(new Vector3(0, 1, 0));
            normal.Add(-vNormal1);
            normal.Add(-vNormal1);

            normal.Add(vNormal2);
            normal.Add(vNormal2);
            normal.Add(new Vector3(0, 1, 0));
            normal.Add(new Vector3(0, 1, 0));
            normal.Add(-vNormal2);
            normal.Add(-vNormal2);

            //____
            float uvTop = range.UV[i * 2];
            float uvBottom = range.UV[i * 2 + 1];

            // u runs along the track from the UV list and v comes from the parameter ranges; the
            // right face takes the vertical range in reverse order.
            uv.Add(new Vector2(uvTop, parameter.GuardVerticalUV.x));
            uv.Add(new Vector2(uvTop, parameter.GuardVerticalUV.y));
            uv.Add(new Vector2(uvTop, parameter.GuardHorizontalUV.x));
            uv.Add(new Vector2(uvTop, parameter.GuardHorizontalUV.y));
            uv.Add(new Vector2(uvTop, parameter.GuardVerticalUV.y));// I hate this, but truth is the defalut uv is not aligned that well.
            uv.Add(new Vector2(uvTop, parameter.GuardVerticalUV.x));// I hate this, but truth is the defalut uv is not aligned that well.
            uv.Add(new Vector2(uvBottom, parameter.GuardVerticalUV.x));
            uv.Add(new Vector2(uvBottom, parameter.GuardVerticalUV.y));
            uv.Add(new Vector2(uvBottom, parameter.GuardHorizontalUV.x));
            uv.Add(new Vector2(uvBottom, parameter.GuardHorizontalUV.y));
            uv.Add(new Vector2(uvBottom, parameter.GuardVerticalUV.y));// I hate this, but truth is the defalut uv is not aligned that well.
            uv.Add(new Vector2(uvBottom, parameter.GuardVerticalUV.x));// I hate this, but truth is the defalut uv is not aligned that well.

            //_
            // |
            triangles.Add(start + 1);
            // Each face is two triangles over its near pair k, k + 1 and far pair k + 6, k + 7:
            // the left face uses 0, 1, 6, 7, the top uses 2, 3, 8, 9 and the right face uses 4, 5,
            // 10, 11, all with the same winding pattern.
            triangles.Add(start + 0);
            triangles.Add(start + 6);
            triangles.Add(start + 7);
            triangles.Add(start + 1);
            triangles.Add(start + 6);

            //|
            //_
            triangles.Add(start + 3);
            triangles.Add(start + 2);
            triangles.Add(start + 8);
            triangles.Add(start + 9);
            triangles.Add(start + 3);
            triangles.Add(start + 8);

            // _
            //  |
            triangles.Add(start + 5);
            triangles.Add(start + 4);
            triangles.Add(start + 10);
            triangles.Add(start + 11);
            triangles.Add(start + 5);
            triangles.Add(start + 10);

            // One colour per vertex keeps the colour list as long as the vertex list.
            for (int j = 0; j < 12; j++)
            {
                color.Add(Color.white);
            }
        }

        // extend road
        if (range.LeftExtendPoints != null && range.LeftExtendPoints.Count > 0)
        {
            // A and C lie on the guard's left edge and B and D on the extend line; each segment
            // gets 4 vertices with upward normals.
            for (int i = 0, length = range.LeftExtendPoints.Count - 1; i < length; i++)
            {
                Vector3 A = range.LeftPoints[i];
                Vector3 B = range.LeftExtendPoints[i];
                Vector3 C = range.LeftPoints[i + 1];
                Vector3 D = range.LeftExtendPoints[i + 1];

                int start = vertices.Count;

                vertices.Add(A);
                vertices.Add(B);
                vertices.Add(C);
                vertices.Add(D);

                for (int j = 0; j < 4; j++)
                {
                    normal.Add(Vector3.up);
                    color.Add(Color.white);
                }

                float uvTop = range.UV[i * 2];
                float uvBottom = range.UV[i * 2 + 1];

                uv.Add(new Vector2(uvTop, parameter.ExtendRoadUV.x));
                uv.Add(new Vector2(uvTop, parameter.ExtendRoadUV.y));
                uv.Add(new Vector2(uvBottom, parameter.ExtendRoadUV.x));
                uv.Add(new Vector2(uvBottom, parameter.ExtendRoadUV.y));

                // The right strip below has its extend line on the other side of its edge, so it
                // uses the mirrored order 0, 2, 1 / 1, 2, 3 to face the same way as this one.
                triangles.Add(start + 0);
                triangles.Add(start + 1);
                triangles.Add(start + 2);
                triangles.Add(start + 1);
                triangles.Add(start + 3);
                triangles.Add(start + 2);
            }
        }

        if (range.RightExtendPoints != null && range.RightExtendPoints.Count > 0)
        {
            for (int i = 0, length = range.RightExtendPoints.Count - 1; i < length; i++)
            {
                Vector3 A = range.RightPoints[i];
                Vector3 B = range.RightExtendPoints[i];
                Vector3 C = range.RightPoints[i + 1];
                Vector3 D = range.RightExtendPoints[i + 1];

                int start = vertices.Count;

                vertices.Add(A);
                vertices.Add(B);
                vertices.Add(C);
                vertices.Add(D);

                for (int j = 0; j < 4; j++)
                {
                    normal.Add(Vector3.up);
                    color.Add(Color.white);
                }

                float uvTop = range.UV[i * 2];
                float uvBottom = range.UV[i * 2 + 1];

                uv.Add(new Vector2(uvTop, parameter.ExtendRoadUV.x));
                uv.Add(new Vector2(uvTop, parameter.ExtendRoadUV.y));
                uv.Add(new Vector2(uvBottom, parameter.ExtendRoadUV.x));
                uv.Add(new Vector2(uvBottom, parameter.ExtendRoadUV.y));

                triangles.Add(start + 0);
                triangles.Add(start + 2);
                triangles.Add(start + 1);
                triangles.Add(start + 1);
                triangles.Add(start + 2);
                triangles.Add(start + 3);
            }
        }

        // Moves the GameObject to the bounds centre and shifts every vertex back by the same
        // amount, so the mesh sits around the object's own origin.
        Transform t = GO.transform;
        Bounds newBounds = CalclulateBounds(vertices);
        Vector3 correction = newBounds.center;
        t.localPosition = newBounds.center;
        for (int i = 0; i < vertices.Count; i++)
        {
            vertices[i] -= correction;
        }

        Mesh mesh = GO.GetComponent<MeshFilter>().sharedMesh;
        // Clearing before assigning the new arrays keeps old triangles from indexing past a
        // shorter vertex array.
        mesh.Clear(false);
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uv.ToArray();
        mesh.normals = normal.ToArray();
        mesh.bounds = new Bounds() { center = Vector3.zero, size = newBounds.size };
        mesh.RecalculateBounds();
    }
}
}
