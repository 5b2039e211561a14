using Brivavel;
using ClipperLib;
using System.Collections.Generic;
using UnityEngine;

public class ClipperUtility
{
    /// <summary>
    /// Maps world XZ to Clipper integer space at millimetre precision, e.g. x=1.2345 becomes 1234.
    /// Y is dropped and the cast truncates toward zero.
    /// </summary>
    public static IntPoint TranslatePoint(Vector3 v)
    {
        return new IntPoint((long)(v.x * 1000f), (long)(v.z * 1000f));
    }
    public static Vector3 TranslatePoint(IntPoint p)
    {
        return new Vector3(p.X * 0.001f, 0f, p.Y * 0.001f);
    }
    public static bool Contains(IList<IntPoint> points, IntPoint test)
    {
        var result = false;
        var j = 0;
        var n = points.Count - 1;
        while (j < points.Count)
        {
            // Even-odd ray crossing test. Each edge whose Y span straddles test.Y and lies right
            // of the point flips the result. Horizontal edges never pass the first check, so the
            // division cannot be by zero.
            if (((points[j].Y > test.Y) != (points[n].Y > test.Y)) && (test.X < (points[n].X - points[j].X) * (test.Y - points[j].Y) / (points[n].Y - points[j].Y) + points[j].X))
            {
                result = !result;
            }
            n = j++;
        }
        return result;
    }

    /// <summary>
    /// Joins the holes of an outline into it, each by a cut from its rightmost point to the
    /// nearest outline point on its right that the cut reaches without crossing an edge; the cut
    /// is walked both ways, so the one outline can be triangulated as a simple polygon. Holes
    /// wind against the outline, as Clipper gives them.
    /// </summary>
    public static List<IntPoint> JoinHoles(List<IntPoint> outline, List<List<IntPoint>> holes)
    {
        List<IntPoint> result = new List<IntPoint>(outline);
        holes.Sort((a, b) => MaxX(b).CompareTo(MaxX(a)));
        foreach (List<IntPoint> hole in holes)
        {
            long maxX = MaxX(hole);
            int m = hole.FindIndex(p => p.X == maxX);
            IntPoint pm = hole[m];
            int bridge = -1;
            double best = double.MaxValue;
            for (int i = 0; i < result.Count; i++)
            {
                IntPoint v = result[i];
                double d = (double)(v.X - pm.X) * (v.X - pm.X) + (double)(v.Y - pm.Y) * (v.Y - pm.Y);
                if (v.X < pm.X || d >= best || CutCrosses(result, pm, v))
                    continue;
                best = d;
                bridge = i;
            }
            if (bridge < 0)
                continue;
            List<IntPoint> joined = result.GetRange(0, bridge + 1);
            joined.AddRange(hole.GetRange(m, hole.Count - m));
            joined.AddRange(hole.GetRange(0, m + 1));
            joined.AddRange(result.GetRange(bridge, result.Count - bridge));
            result = joined;
        }
        return result;
    }

    static long MaxX(List<IntPoint> path)
    {
        long x = long.MinValue;
        foreach (IntPoint p in path)
            x = System.Math.Max(x, p.X);
        return x;
    }

    static long Side(IntPoint a, IntPoint b, IntPoint c)
    {
        return System.Math.Sign((double)(b.X - a.X) * (c.Y - a.Y) - (double)(b.Y - a.Y) * (c.X - a.X));
    }

    // Whether the cut a-b crosses an edge of the path that does not end at b.
    static bool CutCrosses(List<IntPoint> path, IntPoint a, IntPoint b)
    {
        for (int i = 0, n = path.Count; i < n; i++)
        {
            IntPoint c = path[i], d = path[(i + 1) % n];
            bool atB = (c.X == b.X && c.Y == b.Y) || (d.X == b.X && d.Y == b.Y);
            if (!atB && Side(a, b, c) * Side(a, b, d) < 0 && Side(c, d, a) * Side(c, d, b) < 0)
                return true;
        }
        return false;
    }
}
