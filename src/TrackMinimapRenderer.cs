/*
 * Builds a flat minimap mesh of a track from TrackData and can render it into a texture. Each
 * SetTrackData variant works on a copy of the data and closes it if looped. It samples mid points,
 * swaps y and z to lay the ground plane on x/y, fits the outline into a padded width by height
 * canvas, extrudes side lines and writes the strips into trackMeshGO's shared mesh. SetTrackData
 * and SetTrackData3 then normalise by height, while SetTrackData2 only re-centres.
 * GetRenderTexture calls SetTrackData3 and renders renderCamera once into a new RenderTexture.
 */
using UnityEngine;
using System.Collections.Generic;
using Brivavel;

public partial class TrackMinimapRenderer : MonoBehaviour
{
    /// <summary>
    /// Holds the component whose Awake ran last; OnDestroy sets it back to null, so Instance is
    /// null once the renderer is destroyed, and a second renderer replaces the first.
    /// </summary>
    private static TrackMinimapRenderer _instance = null;
    public static TrackMinimapRenderer Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this;
    }

    private void OnDestroy()
    {
        _instance = null;
    }


    /// <summary>
    /// Camera that draws the track mesh; ShowOpponentCarWindow toggles it, and GetRenderTexture
    /// uses it for one off-screen render and leaves it disabled.
    /// </summary>
    public Camera renderCamera;
    /// <summary>
    /// Must carry a MeshFilter, because every SetTrackData variant writes its generated mesh into
    /// that filter's shared mesh.
    /// </summary>
    public GameObject trackMeshGO;

    public void ShowOpponentCarWindow(bool visible)
    {
        renderCamera.enabled = visible;
    }

    /// <summary>
    /// Private copy of the last track passed to a SetTrackData variant; WorldToCanvasPos reads this
    /// field when it is called, so the converter depends on whichever variant ran last.
    /// </summary>
    private TrackData trackData;

    /// <summary>
    /// Converts a world position to minimap canvas pixels; null until SetTrackData or SetTrackData2
    /// assigns it, and SetTrackData3 leaves any earlier converter in place.
    /// </summary>
    public delegate Vector2 WorldToCanvaselegate(Vector3 p);
    public WorldToCanvaselegate WorldToCanvasPos = null;

    /// <summary>
    /// Builds a white road strip with a centre row of vertices and a fixed width of 15 canvas
    /// units, and leaves the vertices in canvas pixels shifted so the canvas centre is the origin.
    /// The start and end outputs come from CalculateStartEndPoint on the caller's unmodified data.
    /// </summary>
    public void SetTrackData2(TrackData data, int width, int height, out Vector2 start, out Vector2 end)
    {
        CalculateStartEndPoint(data, width, height, out start, out end);

        trackData = new TrackData(data);

        // A fresh ScriptableObject copy is used, so closing the loop and scaling leave the
        // caller's TrackData unchanged.
        trackData = ScriptableObject.CreateInstance<TrackData>();
        trackData.Copy(data);

        if (trackData.Looped)
        {
            trackData.CloseLoop();
        }

        // Scales the copy by 2/height; for a height of 128 that factor is 0.015625.
        float widthScale = 2f / height;

        trackData.Scale(widthScale);

        float roadWidth = 15f; 

        List<Vector3> defaultTrackPoints;

        float samplingRate = 2.0f;
        float lengthThreshold = 0.01f;
        // A looped track is sampled over its full length; an open track stops EndDistance short of
        // its end.
        float finalTrackLength = trackData.Looped ? trackData.Length : trackData.Length - trackData.EndDistance;
        trackData.GenerateRangedMidPoints(out defaultTrackPoints, 0f, finalTrackLength, samplingRate, lengthThreshold);

        // Bounds start at the extreme float values so the first point sets both min and max; with
        // no sampled points they keep those extreme values.
        Vector3 trackPointBoundMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 trackPointBoundMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        for (int i = 0, iend = defaultTrackPoints.Count; i < iend; i++)
        {
            Vector3 p = defaultTrackPoints[i];
            // Swaps y and z, so the track's horizontal plane lands on the canvas x/y plane and its
            // height moves to z.
            p = new Vector3(p.x, p.z, p.y);
            defaultTrackPoints[i] = p;

            trackPointBoundMin = Vector3.Min(trackPointBoundMin, p);
            trackPointBoundMax = Vector3.Max(trackPointBoundMax, p);
        }

        // Only x and y are fitted; z is left at 0 so that subtracting the centre later does not
        // shift a point's height.
        Vector3 trackPointBoundSize = new Vector3((trackPointBoundMax.x - trackPointBoundMin.x), (trackPointBoundMax.y - trackPointBoundMin.y), 0);
        Vector3 trackPointBoundCenter = new Vector3((trackPointBoundMax.x + trackPointBoundMin.x) * 0.5f, (trackPointBoundMax.y + trackPointBoundMin.y) * 0.5f, 0);

        const float canvasPadding = 10.0f;
        // The usable area is the canvas less 10 pixels on each side; for 256x128 that is 236x108,
        // centred at (128,64).
        Vector3 canvasBoundSize = new Vector3(width - canvasPadding - canvasPadding, height - canvasPadding - canvasPadding, 0.0f);
        Vector3 canvasCenter = new Vector3(width * 0.5f, height * 0.5f, 0f);

        // The fit uses the limiting axis. If the track is relatively taller than the area, height
        // decides; otherwise width decides. Example: a 100x50 track has ratio 0.5, and a 236x108
        // area has ratio about 0.458. Since 0.5 > 0.458, scale = 108/50 = 2.16, and the track
        // spans 216x108 pixels.
        float scale = trackPointBoundSize.y / trackPointBoundSize.x > canvasBoundSize.y / canvasBoundSize.x ?
                      canvasBoundSize.y / trackPointBoundSize.y :
                      canvasBoundSize.x / trackPointBoundSize.x;


        List<Vector3> midPoints;
        // A second, unswapped sampling of the same range feeds GenerateSidePoints; its side lines
        // get the same axis swap below as the mid points.
        trackData.GenerateRangedMidPoints(out midPoints, 0f, finalTrackLength, samplingRate, lengthThreshold);

        // The offset is half the road width over twice the scale, in track units. After the later
        // multiply by scale, each side sits roadWidth/4 from the centre: 7.5/(2.16*2) ≈ 1.74 units
        // becomes 3.75 pixels. The positive offset gives the left line and the negative one the
        // right line.
        List<Vector3> currLinePoints = trackData.GenerateSidePoints(midPoints, roadWidth * 0.5f / (scale*2.0f), true);
        List<Vector3> prevLinePoints = trackData.GenerateSidePoints(midPoints, -roadWidth * 0.5f / (scale * 2.0f), true);

        for (int i = 0, iend = currLinePoints.Count; i < iend; i++)
        {
            Vector3 p = currLinePoints[i];
            currLinePoints[i] = new Vector3(p.x, p.z, p.y);
        }

        for (int i = 0, iend = prevLinePoints.Count; i < iend; i++)
        {
            Vector3 p = prevLinePoints[i];
            prevLinePoints[i] = new Vector3(p.x, p.z, p.y);
        }

        for (int i = 0, iend = currLinePoints.Count; i < iend; i++)
        {
            Vector3 p = currLinePoints[i];
            // Moves the track's bound centre onto the canvas centre and scales by the fit factor.
            p = (p - trackPointBoundCenter) * scale + canvasCenter;
            currLinePoints[i] = p;
        }

        for (int i = 0, iend = prevLinePoints.Count; i < iend; i++)
        {
            Vector3 p = prevLinePoints[i];
            p = (p - trackPointBoundCenter) * scale + canvasCenter;
            prevLinePoints[i] = p;
        }

        for (int i = 0, iend = defaultTrackPoints.Count; i < iend; i++)
        {
            Vector3 p = defaultTrackPoints[i];
            p = (p - trackPointBoundCenter) * scale + canvasCenter;
            defaultTrackPoints[i] = p;
        }

        // The 2D position from trackData.WorldToCanvas goes through the same centre-and-scale fit
        // as the mesh points, giving canvas pixels in the 0..width, 0..height space used before
        // the final shift. The bound centre and scale are captured when this method runs.
        WorldToCanvasPos = (Vector3 worldP)=>
        {
            Vector2 pos = trackData.WorldToCanvas(worldP);
            Vector3 pp = (new Vector3(pos.x, pos.y, 0)  - trackPointBoundCenter) * scale + canvasCenter;
            return new Vector2(pp.x, pp.y);
        };

        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> indices = new List<int>();
        List<Color> colors = new List<Color>();

        // Each pair of consecutive samples forms one segment of six unshared vertices (left, mid
        // and right for this sample and the next) and four triangles. With n samples that gives
        // 6(n-1) vertices and 12(n-1) indices, and fewer than two samples leave the mesh empty.
        // The side lists are indexed by the mid list's count, so they must hold at least as many
        // points.
        for (int i = 0; i < defaultTrackPoints.Count - 1; i++)
        {
            Vector3 currLeft = currLinePoints[i];
            Vector3 currMid = defaultTrackPoints[i];
            Vector3 currRight = prevLinePoints[i];

            Vector3 nextLeft = currLinePoints[i + 1];
            Vector3 nextMid = defaultTrackPoints[i + 1];
            Vector3 nextRight = prevLinePoints[i + 1];

            int baseIndex = vertices.Count;

            vertices.Add(currLeft);
            vertices.Add(currMid);
            vertices.Add(currRight);

            vertices.Add(nextLeft);
            vertices.Add(nextMid);
            vertices.Add(nextRight);

            // U is 0 on the centre line and 1 on both edges, and V runs 0 to 1 along the segment,
            // so a texture mirrors across the centre.
            uvs.Add(new Vector2(1f, 0f));
            uvs.Add(new Vector2(0f, 0f));
            uvs.Add(new Vector2(1f, 0f));
            uvs.Add(new Vector2(1f, 1f));
            uvs.Add(new Vector2(0f, 1f));
            uvs.Add(new Vector2(1f, 1f));

            // The first two triangles (left, mid, nextLeft and mid, nextMid, nextLeft) cover the
            // left half; the next two cover the right half in the same pattern.
            indices.Add(baseIndex);
            indices.Add(baseIndex + 1);
            indices.Add(baseIndex + 3);

            indices.Add(baseIndex + 1);
            indices.Add(baseIndex + 4);
            indices.Add(baseIndex + 3);

            indices.Add(baseIndex + 1);
            indices.Add(baseIndex + 2);
            indices.Add(baseIndex + 4);

            indices.Add(baseIndex + 2);
            indices.Add(baseIndex + 5);
            indices.Add(baseIndex + 4);

            colors.Add(Color.white);
            colors.Add(Color.white);
            colors.Add(Color.white);
            colors.Add(Color.white);
            colors.Add(Color.white);
            colors.Add(Color.white);
        }

        // With vertScale at 1, this only moves the canvas centre to the origin: on 256x128,
        // (128,64) becomes (0,0). Every vertex gets z = 1.
        float vertScale = 1f;
        CoordTransformDelegate centerTransform = (float f) =>
        {
            return (f - 0.5f * width) * vertScale;
        };

        CoordTransformDelegate middleTransform = (float f) =>
        {
            return (f - 0.5f * height) * vertScale;
        };


        for (int i = 0; i < vertices.Count; i++)
        {
            Vector3 v = vertices[i];
            vertices[i] = new Vector3(centerTransform(v.x), middleTransform(v.y), 1.0f);
        }

        // Reuses the filter's shared mesh when one exists, so repeated calls overwrite a single
        // Mesh. Clear runs before the new arrays are assigned, so the new triangles are never
        // checked against an older vertex array.
        MeshFilter mesh_filter = trackMeshGO.GetComponent<MeshFilter>();
        if (mesh_filter.sharedMesh == null)
        {
            mesh_filter.sharedMesh = new Mesh();
        }
        Mesh mesh = mesh_filter.sharedMesh;

        mesh.Clear();
        mesh.vertices = vertices.ToArray();
        mesh.triangles = indices.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.colors = colors.ToArray();

        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
    }

    /// <summary>
    /// A stretch of track between two distances along it; isDrift marks drift stretches, which
    /// SetTrackData3 colours differently from neutral ones.
    /// </summary>
    struct RangeData
    {
        public float start, end;
        public bool isDrift;
    }

    /// <summary>
    /// Builds a coloured strip mesh without centre vertices. It splits the track into neutral and
    /// drift ranges, draws each range in its colour, then appends short overtime-coloured strips
    /// centred on each drift range's start and end. Vertices are normalised by height. It neither
    /// scales trackData nor sets WorldToCanvasPos.
    /// </summary>
    public void SetTrackData3(TrackData data, int width, int height, out Vector2 start, out Vector2 end)
    {
        CalculateStartEndPoint(data, width, height, out start, out end);

        trackData = new TrackData(data);

        trackData = ScriptableObject.CreateInstance<TrackData>();
        trackData.Copy(data);

        if (trackData.Looped)
        {
            trackData.CloseLoop();
        }

        //--- Colored Track
        float samplingRate = 2.0f;
        float lengthThreshold = 0.01f;
        float finalTrackLength = trackData.Looped ? trackData.Length : trackData.Length - trackData.EndDistance;


        List<RangeData> rangeDatas = new List<RangeData>();

        TrackRange driftRanges = trackData.GetDriftRanges();
        // With drift ranges present, a neutral range from 0 to the first drift start is added
        // first. Then each drift range is added, followed by the neutral gap to the next start, or
        // to finalTrackLength after the last. Example: drifts 10-20 and 30-40 on a length of 50
        // give 0-10, 10-20 drift, 20-30, 30-40 drift and 40-50. Drift and gap ranges no longer
        // than 0.1 are dropped, while the leading range is added even when empty.
        if (driftRanges != null && driftRanges.Ranges.Count > 0)
        {
            float rangeStart = 0;
            rangeDatas.Add(new RangeData()
            {
                start = rangeStart, end = driftRanges.Ranges[0].Start
            });

            for (int i = 0, iend = driftRanges.Ranges.Count; i < iend; i++)
            {
                float s = driftRanges.Ranges[i].Start;
                float e = driftRanges.Ranges[i].End;
                if (Mathf.Abs(s - e) > 0.1f)
                {
                    rangeDatas.Add(new RangeData() {start = s, end = e, isDrift = true});
                }

                //in between neutral range
                float ccs = driftRanges.Ranges[i].End;
                float cce = i < iend - 1 ? driftRanges.Ranges[i + 1].Start : finalTrackLength;
                if (Mathf.Abs(ccs - cce) > 0.1f)
                {
                    rangeDatas.Add(new RangeData() { start = ccs, end = cce});
                }
            }
        }
        else
        {
            // Without drift ranges, the whole drawable length is a single neutral range.
            rangeDatas.Add(new RangeData() {start = 0, end = finalTrackLength});
        }

        //--- get 2d bound
        Vector3 trackPointBoundMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 trackPointBoundMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        // The bound comes from the whole track rather than any single range, so all ranges share
        // one centre and scale and their pieces line up on the canvas.
        List<Vector3> minmaxPoints;
        trackData.GenerateRangedMidPoints(out minmaxPoints, 0, finalTrackLength, samplingRate, lengthThreshold);
        for (int i = 0, iend = minmaxPoints.Count; i < iend; i++)
        {
            Vector3 p = minmaxPoints[i];
            p = new Vector3(p.x, p.z, p.y);
            minmaxPoints[i] = p;

            trackPointBoundMin = Vector3.Min(trackPointBoundMin, p);
            trackPointBoundMax = Vector3.Max(trackPointBoundMax, p);
        }

        Vector3 trackPointBoundSize = new Vector3((trackPointBoundMax.x - trackPointBoundMin.x), (trackPointBoundMax.y - trackPointBoundMin.y), 0);
        Vector3 trackPointBoundCenter = new Vector3((trackPointBoundMax.x + trackPointBoundMin.x) * 0.5f, (trackPointBoundMax.y + trackPointBoundMin.y) * 0.5f, 0);
        //---- set vertices, indices, uv, colors
        Color driftColor = new Color(1f, 200f / 255f, 66f / 255f);
        Color neutralColor = new Color(1f, 1f, 1f);
        Color overTimeColor = new Color(240f / 255f, 140f / 255f, 0f);

        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> indices = new List<int>();
        List<Color> colors = new List<Color>();

        // Road width is a tenth of the canvas height: 12.8 for a height of 128, which puts each
        // side 3.2 pixels from the centre after scaling.
        float roadWidth = 0.1f * height;

        //draw drfit, neutral colored track skip overtime
        for (int rangeToDraw = 0; rangeToDraw < rangeDatas.Count; rangeToDraw++)
        {
            float rangeStart = rangeDatas[rangeToDraw].start;
            float rangeEnd = rangeDatas[rangeToDraw].end;
            bool draftRange = rangeDatas[rangeToDraw].isDrift;

            List<Vector3> pp;
            trackData.GenerateRangedMidPoints(out pp, rangeStart, rangeEnd, samplingRate, lengthThreshold);

            //----------- second canvas generate--------------
            const float canvasPadding = 10.0f;
            Vector3 canvasBoundSize = new Vector3(width - canvasPadding - canvasPadding, height - canvasPadding - canvasPadding, 0.0f);
            Vector3 canvasCenter = new Vector3(width * 0.5f, height * 0.5f, 0f);

            // Recomputed for each range, but it depends only on the whole-track bound and the
            // canvas, so every range gets the same value.
            float scale = trackPointBoundSize.y / trackPointBoundSize.x > canvasBoundSize.y / canvasBoundSize.x ?
                canvasBoundSize.y / trackPointBoundSize.y :
                canvasBoundSize.x / trackPointBoundSize.x;

            List<Vector3> midPoints;
            trackData.GenerateRangedMidPoints(out midPoints, rangeStart, rangeEnd, samplingRate, lengthThreshold);
            List<Vector3> currLinePoints = trackData.GenerateSidePoints(midPoints, roadWidth * 0.5f / (scale * 2.0f), true);
            List<Vector3> prevLinePoints = trackData.GenerateSidePoints(midPoints, -roadWidth * 0.5f / (scale * 2.0f), true);

            for (int i = 0, iend = currLinePoints.Count; i < iend; i++)
            {
                Vector3 p = currLinePoints[i];
                currLinePoints[i] = new Vector3(p.x, p.z, p.y);
            }

            for (int i = 0, iend = prevLinePoints.Count; i < iend; i++)
            {
                Vector3 p = prevLinePoints[i];
                prevLinePoints[i] = new Vector3(p.x, p.z, p.y);
            }

            for (int i = 0, iend = currLinePoints.Count; i < iend; i++)
            {
                Vector3 p = currLinePoints[i];
                p = (p - trackPointBoundCenter) * scale + canvasCenter;
                currLinePoints[i] = p;
            }

            for (int i = 0, iend = prevLinePoints.Count; i < iend; i++)
            {
                Vector3 p = prevLinePoints[i];
                p = (p - trackPointBoundCenter) * scale + canvasCenter;
                prevLinePoints[i] = p;
            }

            for (int i = 0, iend = pp.Count; i < iend; i++)
            {
                Vector3 p = pp[i];
                p = (p - trackPointBoundCenter) * scale + canvasCenter;
                pp[i] = p;
            }

            //---- mesh generate
            for (int i = 0; i < pp.Count - 1; i++)
            {
                Vector3 currLeft = currLinePoints[i];
                Vector3 currRight = prevLinePoints[i];

                Vector3 nextLeft = currLinePoints[i + 1];
                Vector3 nextRight = prevLinePoints[i + 1];

                int baseIndex = vertices.Count;

                vertices.Add(currLeft);
                vertices.Add(currRight);

                vertices.Add(nextLeft);
                vertices.Add(nextRight);

                uvs.Add(new Vector2(1f, 0f));
                uvs.Add(new Vector2(0f, 0f));
                uvs.Add(new Vector2(1f, 1f));
                uvs.Add(new Vector2(0f, 1f));

                // Triangles left, right, nextRight and left, nextRight, nextLeft split the quad
                // along one diagonal.
                indices.Add(baseIndex);
                indices.Add(baseIndex + 1);
                indices.Add(baseIndex + 3);

                indices.Add(baseIndex);
                indices.Add(baseIndex + 3);
                indices.Add(baseIndex + 2);

                for (int t = 0; t < 4; t++)
                {
                    colors.Add(draftRange ? driftColor : neutralColor);
                }
            }
        }

        //--------------ovetime------
        float overTimeWidth = roadWidth * 0.33333f;

        //over time
        List<float> overtimePoints = new List<float>();

        // Collects the start and end of every drift range at least 0.1 long. Each of these
        // distances becomes the centre of one overtime strip, so two such drifts give four strips.
        for (int i = 0; driftRanges != null && i < driftRanges.Ranges.Count; i++)
        {
            TrackRange.Range range = driftRanges.Ranges[i];
            float rangeStart = range.Start;
            float rangeEnd = range.End;

            //skip not have overtime range
            if (Mathf.Abs(rangeStart - rangeEnd) < 0.1f)
            {
                continue;
            }

            overtimePoints.Add(rangeStart);
            overtimePoints.Add(rangeEnd);
        }

        // Each strip spans a third of roadWidth, centred on its boundary distance. For a height of
        // 128, a width of 4.27 covers a boundary at 20 from about 17.87 to 22.13. The strips use
        // the same fit and side offsets as the range strips and are appended after them in the
        // vertex and index lists.
        for (int point = 0; point < overtimePoints.Count; point++)
        {
            float cpoint = overtimePoints[point];
            float rangeStart = cpoint - overTimeWidth * 0.5f;
            float rangeEnd = cpoint + overTimeWidth * 0.5f;

            List<Vector3> pp;
            trackData.GenerateRangedMidPoints(out pp, rangeStart, rangeEnd, samplingRate, lengthThreshold);

            //----------- second canvas generate--------------
            const float canvasPadding = 10.0f;
            Vector3 canvasBoundSize = new Vector3(width - canvasPadding - canvasPadding, height - canvasPadding - canvasPadding, 0.0f);
            Vector3 canvasCenter = new Vector3(width * 0.5f, height * 0.5f, 0f);

            float scale = trackPointBoundSize.y / trackPointBoundSize.x > canvasBoundSize.y / canvasBoundSize.x ?
                canvasBoundSize.y / trackPointBoundSize.y :
                canvasBoundSize.x / trackPointBoundSize.x;

            List<Vector3> midPoints;
            trackData.GenerateRangedMidPoints(out midPoints, rangeStart, rangeEnd, samplingRate, lengthThreshold);
            List<Vector3> currLinePoints = trackData.GenerateSidePoints(midPoints, roadWidth * 0.5f / (scale * 2.0f), true);
            List<Vector3> prevLinePoints = trackData.GenerateSidePoints(midPoints, -roadWidth * 0.5f / (scale * 2.0f), true);

            // The axis swap and the fit are done in one pass here, which gives the same points as
            // the separate loops above.
            for (int i = 0, iend = currLinePoints.Count; i < iend; i++)
            {
                Vector3 p = currLinePoints[i];
                p = new Vector3(p.x, p.z, p.y);
                p = (p - trackPointBoundCenter) * scale + canvasCenter;
                currLinePoints[i] = p;
            }

            for (int i = 0, iend = prevLinePoints.Count; i < iend; i++)
            {
                Vector3 p = prevLinePoints[i];
                p = new Vector3(p.x, p.z, p.y);
                p = (p - trackPointBoundCenter) * scale + canvasCenter;
                prevLinePoints[i] = p;
            }

            //---- mesh generate
            for (int i = 0; i < currLinePoints.Count - 1; i++)
            {
                Vector3 currLeft = currLinePoints[i];
                Vector3 currRight = prevLinePoints[i];

                Vector3 nextLeft = currLinePoints[i + 1];
                Vector3 nextRight = prevLinePoints[i + 1];

                int baseIndex = vertices.Count;

                vertices.Add(currLeft);
                vertices.Add(currRight);

                vertices.Add(nextLeft);
                vertices.Add(nextRight);

                uvs.Add(new Vector2(1f, 0f));
                uvs.Add(new Vector2(0f, 0f));
                uvs.Add(new Vector2(1f, 1f));
                uvs.Add(new Vector2(0f, 1f));

                indices.Add(baseIndex);
                indices.Add(baseIndex + 1);
                indices.Add(baseIndex + 3);

                indices.Add(baseIndex);
                indices.Add(baseIndex + 3);
                indices.Add(baseIndex + 2);

                for (int t = 0; t < 4; t++)
                {
                    colors.Add(overTimeColor);
                }
            }
        }

        //---- first canvas
        float heightScale = 2f / height;
        // Both axes are divided by half the height, so y maps 0..height to -1..1 and x maps
        // 0..width to -width/height..width/height. On 256x128, x = 256 becomes 2 and y = 0 becomes
        // -1.
        float widthScale = 2f / height;

        //---- first canvas generate

        CoordTransformDelegate centerTransform = (float f) =>
        {
            return (f - 0.5f * width) * widthScale;
        };

        CoordTransformDelegate middleTransform = (float f) =>
        {
            return (f - 0.5f * height) * heightScale;
        };

        for (int i = 0; i < vertices.Count; i++)
        {
            Vector3 v = vertices[i];
            vertices[i] = new Vector3(centerTransform(v.x), middleTransform(v.y), 1.0f);
        }

        // Same shared-mesh reuse and Clear-first order as in the other builders.
        MeshFilter mesh_filter = trackMeshGO.GetComponent<MeshFilter>();
        if (mesh_filter.sharedMesh == null)
        {
            mesh_filter.sharedMesh = new Mesh();
        }
        Mesh mesh = mesh_filter.sharedMesh;

        mesh.Clear();
        mesh.vertices = vertices.ToArray();
        mesh.triangles = indices.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.colors = colors.ToArray();

        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
    }

    /// <summary>
    /// Builds the same white strip with a centre row as SetTrackData2, but leaves the copy unscaled
    /// and uses a road width of 0.075 of the height. Like SetTrackData3, it normalises vertices by
    /// height, and it also replaces WorldToCanvasPos.
    /// </summary>
    public void SetTrackData(TrackData data, int width, int height, out Vector2 start, out Vector2 end)
    {
        CalculateStartEndPoint(data, width, height, out start, out end);

        trackData = new TrackData(data);

        trackData = ScriptableObject.CreateInstance<TrackData>();
        trackData.Copy(data);

        if (trackData.Looped)
        {
            trackData.CloseLoop();
        }


        //----------- find max,min extents ------------
        List<Vector3> defaultTrackPoints;

        float samplingRate = 2.0f;
        float lengthThreshold = 0.01f;
        float finalTrackLength = trackData.Looped ? trackData.Length : trackData.Length - trackData.EndDistance;
        trackData.GenerateRangedMidPoints(out defaultTrackPoints, 0f, finalTrackLength, samplingRate, lengthThreshold);

        Vector3 trackPointBoundMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 trackPointBoundMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        for (int i = 0, iend = defaultTrackPoints.Count; i < iend; i++)
        {
            Vector3 p = defaultTrackPoints[i];
            p = new Vector3(p.x, p.z, p.y);
            defaultTrackPoints[i] = p;

            trackPointBoundMin = Vector3.Min(trackPointBoundMin, p);
            trackPointBoundMax = Vector3.Max(trackPointBoundMax, p);
        }

        Vector3 trackPointBoundSize = new Vector3((trackPointBoundMax.x - trackPointBoundMin.x), (trackPointBoundMax.y - trackPointBoundMin.y), 0);
        Vector3 trackPointBoundCenter = new Vector3((trackPointBoundMax.x + trackPointBoundMin.x) * 0.5f, (trackPointBoundMax.y + trackPointBoundMin.y) * 0.5f, 0);


        //--- second canvas
        float roadWidth = 0.075f * height;
        const float canvasPadding = 10.0f;
        Vector3 canvasBoundSize = new Vector3(width - canvasPadding - canvasPadding, height - canvasPadding - canvasPadding, 0.0f);
        Vector3 canvasCenter = new Vector3(width * 0.5f, height * 0.5f, 0f);

        // With roadWidth at 0.075 of the height (9.6 for 128), each side ends 2.4 pixels from the
        // centre line after scaling.
        float scale = trackPointBoundSize.y / trackPointBoundSize.x > canvasBoundSize.y / canvasBoundSize.x ?
                      canvasBoundSize.y / trackPointBoundSize.y :
                      canvasBoundSize.x / trackPointBoundSize.x;


        List<Vector3> midPoints;
        trackData.GenerateRangedMidPoints(out midPoints, 0f, finalTrackLength, samplingRate, lengthThreshold);

        List<Vector3> currLinePoints = trackData.GenerateSidePoints(midPoints, roadWidth * 0.5f / (scale*2.0f), true);
        List<Vector3> prevLinePoints = trackData.GenerateSidePoints(midPoints, -roadWidth * 0.5f / (scale * 2.0f), true);

        for (int i = 0, iend = currLinePoints.Count; i < iend; i++)
        {
            Vector3 p = currLinePoints[i];
            currLinePoints[i] = new Vector3(p.x, p.z, p.y);
        }

        for (int i = 0, iend = prevLinePoints.Count; i < iend; i++)
        {
            Vector3 p = prevLinePoints[i];
            prevLinePoints[i] = new Vector3(p.x, p.z, p.y);
        }

        for (int i = 0, iend = currLinePoints.Count; i < iend; i++)
        {
            Vector3 p = currLinePoints[i];
            p = (p - trackPointBoundCenter) * scale + canvasCenter;
            currLinePoints[i] = p;
        }

        for (int i = 0, iend = prevLinePoints.Count; i < iend; i++)
        {
            Vector3 p = prevLinePoints[i];
            p = (p - trackPointBoundCenter) * scale + canvasCenter;
            prevLinePoints[i] = p;
        }

        for (int i = 0, iend = defaultTrackPoints.Count; i < iend; i++)
        {
            Vector3 p = defaultTrackPoints[i];
            p = (p - trackPointBoundCenter) * scale + canvasCenter;
            defaultTrackPoints[i] = p;
        }

        // Returns pixels in the fitted canvas space, before the height normalisation applied to
        // the mesh vertices below.
        WorldToCanvasPos = (Vector3 worldP) =>
        {
            Vector2 pos = trackData.WorldToCanvas(worldP);
            Vector3 pp = (new Vector3(pos.x, pos.y, 0)  - trackPointBoundCenter) * scale + canvasCenter;
            return new Vector2(pp.x, pp.y);
        };

        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> indices = new List<int>();
        List<Color> colors = new List<Color>();

        // Same six-vertex, four-triangle segment layout as SetTrackData2.
        for (int i = 0; i < defaultTrackPoints.Count - 1; i++)
        {
            Vector3 currLeft = currLinePoints[i];
            Vector3 currMid = defaultTrackPoints[i];
            Vector3 currRight = prevLinePoints[i];

            Vector3 nextLeft = currLinePoints[i + 1];
            Vector3 nextMid = defaultTrackPoints[i + 1];
            Vector3 nextRight = prevLinePoints[i + 1];

            int baseIndex = vertices.Count;

            vertices.Add(currLeft);
            vertices.Add(currMid);
            vertices.Add(currRight);

            vertices.Add(nextLeft);
            vertices.Add(nextMid);
            vertices.Add(nextRight);

            uvs.Add(new Vector2(1f, 0f));
            uvs.Add(new Vector2(0f, 0f));
            uvs.Add(new Vector2(1f, 0f));
            uvs.Add(new Vector2(1f, 1f));
            uvs.Add(new Vector2(0f, 1f));
            uvs.Add(new Vector2(1f, 1f));

            indices.Add(baseIndex);
            indices.Add(baseIndex + 1);
            indices.Add(baseIndex + 3);

            indices.Add(baseIndex + 1);
            indices.Add(baseIndex + 4);
            indices.Add(baseIndex + 3);

            indices.Add(baseIndex + 1);
            indices.Add(baseIndex + 2);
            indices.Add(baseIndex + 4);

            indices.Add(baseIndex + 2);
            indices.Add(baseIndex + 5);
            indices.Add(baseIndex + 4);

            colors.Add(Color.white);
            colors.Add(Color.white);
            colors.Add(Color.white);
            colors.Add(Color.white);
            colors.Add(Color.white);
            colors.Add(Color.white);
        }


        //----- first canvas
        float heightScale = 2f / height;
        // The same height-based normalisation as in SetTrackData3: y spans -1..1 and x spans
        // ±width/height.
        float widthScale = 2f / height;

        CoordTransformDelegate centerTransform = (float f) =>
        {
            return (f - 0.5f * width) * widthScale;
        };

        CoordTransformDelegate middleTransform = (float f) =>
        {
            return (f - 0.5f * height) * heightScale;
        };

        for (int i = 0; i < vertices.Count; i++)
        {
            Vector3 v = vertices[i];
            vertices[i] = new Vector3(centerTransform(v.x), middleTransform(v.y), 1.0f);
        }

        MeshFilter mesh_filter = trackMeshGO.GetComponent<MeshFilter>();
        if (mesh_filter.sharedMesh == null)
        {
            mesh_filter.sharedMesh = new Mesh();
        }
        Mesh mesh = mesh_filter.sharedMesh;

        mesh.Clear();
        mesh.vertices = vertices.ToArray();
        mesh.triangles = indices.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.colors = colors.ToArray();

        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
    }

    /// <summary>
    /// Maps one canvas coordinate into mesh space; the builders use one instance per axis for the
    /// final shift and scale.
    /// </summary>
    private delegate float CoordTransformDelegate(float f);

    /// <summary>
    /// Builds the coloured mesh with SetTrackData3, then renders it once into a new ARGB32 texture
    /// of the given size with a 24-bit depth buffer and 4x antialiasing. The returned texture
    /// belongs to the caller.
    /// </summary>
    public RenderTexture GetRenderTexture(TrackData data, int width, int height, Color bgColor, out Vector2 start, out Vector2 end)
    {
        SetTrackData3(data, width, height, out start, out end);


        RenderTexture renderTexture = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);
        renderTexture.filterMode = FilterMode.Bilinear;
        renderTexture.useMipMap = false;
        renderTexture.antiAliasing = 4;

        // backup cameras
        Color backupbgColor = renderCamera.backgroundColor;
        renderCamera.backgroundColor = bgColor;

        Rect bReg = renderCamera.rect;
        // A full viewport rect makes the render fill the whole texture, whatever the camera's
        // usual on-screen rect is.
        renderCamera.rect = new Rect(0f, 0f, 1f, 1f);


        // The camera is enabled only around the synchronous Render call. Clearing targetTexture
        // afterwards stops it drawing into the returned texture, and the camera ends disabled.
        renderCamera.enabled = true;
        renderCamera.targetTexture = renderTexture;
        renderCamera.Render();
        renderCamera.targetTexture = null;
        renderCamera.enabled = false;

        renderCamera.backgroundColor = backupbgColor;
        renderCamera.rect = bReg;

        return renderTexture;
    }
}
