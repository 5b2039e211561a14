using UnityEngine;
using System.Collections.Generic;

public partial class TrackMinimapRenderer
{
    /// <summary>
    /// Canvas positions of the track's first and last sampled points, placed the way the minimap
    /// meshes place the track: the ground plane scaled by 2/height, centred and fitted inside the
    /// canvas less a 10 px border. The caller's data is left untouched.
    /// </summary>
    void CalculateStartEndPoint(TrackData data, int width, int height, out Vector2 start, out Vector2 end)
    {
        TrackData copy = ScriptableObject.CreateInstance<TrackData>();
        copy.Copy(data);
        if (copy.Looped)
        {
            copy.CloseLoop();
        }
        copy.Scale(2f / height);

        float length = copy.Looped ? copy.Length : copy.Length - copy.EndDistance;
        List<Vector3> points;
        copy.GenerateRangedMidPoints(out points, 0f, length, 2.0f, 0.01f);
        if (points == null || points.Count == 0)
        {
            start = end = new Vector2(width * 0.5f, height * 0.5f);
            return;
        }

        Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 max = new Vector2(float.MinValue, float.MinValue);
        foreach (Vector3 p in points)
        {
            min = Vector2.Min(min, new Vector2(p.x, p.z));
            max = Vector2.Max(max, new Vector2(p.x, p.z));
        }
        Vector2 size = max - min;
        Vector2 center = (min + max) * 0.5f;

        const float canvasPadding = 10.0f;
        Vector2 canvasSize = new Vector2(width - canvasPadding * 2f, height - canvasPadding * 2f);
        Vector2 canvasCenter = new Vector2(width * 0.5f, height * 0.5f);
        float scale;
        if (size.x <= 0f && size.y <= 0f)
            scale = 1f;
        else if (size.x <= 0f || size.y / size.x > canvasSize.y / canvasSize.x)
            scale = canvasSize.y / size.y;
        else
            scale = canvasSize.x / size.x;

        Vector3 first = points[0];
        Vector3 last = points[points.Count - 1];
        start = (new Vector2(first.x, first.z) - center) * scale + canvasCenter;
        end = (new Vector2(last.x, last.z) - center) * scale + canvasCenter;
    }
}
