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
}
