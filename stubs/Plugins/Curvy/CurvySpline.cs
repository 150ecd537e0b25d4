// Stand-in for the Curvy spline library: CurvySpline, CurvySplineSegment (a control point) and
// CurvyConnection. A spline is a Catmull-Rom curve, in world space, through the control points
// that are its children (in child order); TF, the 0..1 position, runs along the length, so
// TF 0.5 is half way by distance. The curve is sampled again whenever a control point moves.
using System.Collections.Generic;
using UnityEngine;

public class CurvySpline : MonoBehaviour
{
    const int SamplesPerSegment = 16;

    bool initialized;
    readonly List<Vector3> cachedPoints = new List<Vector3>();
    readonly List<Vector3> samples = new List<Vector3>();
    readonly List<float> distances = new List<float>();

    void Awake()
    {
        initialized = true;
    }

    /// <summary>True once the spline has woken up.</summary>
    public bool IsInitialized { get { return initialized; } }

    /// <summary>Length of the curve in world units.</summary>
    public float Length { get { Refresh(); return distances.Count > 0 ? distances[distances.Count - 1] : 0f; } }

    // The control points, in child order.
    List<CurvySplineSegment> ControlPoints()
    {
        List<CurvySplineSegment> list = new List<CurvySplineSegment>();
        foreach (Transform child in transform)
        {
            CurvySplineSegment s = child.GetComponent<CurvySplineSegment>();
            if (s != null) list.Add(s);
        }
        return list;
    }

    /// <summary>The last control point.</summary>
    public CurvySplineSegment LastVisibleControlPoint
    {
        get
        {
            List<CurvySplineSegment> cps = ControlPoints();
            return cps.Count > 0 ? cps[cps.Count - 1] : null;
        }
    }

    /// <summary>World position at TF.</summary>
    public Vector3 Interpolate(float tf)
    {
        Refresh();
        if (samples.Count == 0) return transform.position;
        if (samples.Count == 1) return samples[0];
        float d = Mathf.Clamp01(tf) * distances[distances.Count - 1];
        int i = SampleIndex(d);
        float span = distances[i + 1] - distances[i];
        float t = span > 1e-6f ? (d - distances[i]) / span : 0f;
        return samples[i] + (samples[i + 1] - samples[i]) * t;
    }

    /// <summary>Unit direction of travel at TF.</summary>
    public Vector3 GetTangent(float tf)
    {
        Refresh();
        if (samples.Count < 2) return transform.forward;
        float d = Mathf.Clamp01(tf) * distances[distances.Count - 1];
        int i = SampleIndex(d);
        Vector3 t = (samples[i + 1] - samples[i]).normalized;
        return t.sqrMagnitude > 0f ? t : transform.forward;
    }

    /// <summary>Rotation looking along the tangent at TF, with the spline's up.</summary>
    public Quaternion GetOrientationFast(float tf)
    {
        return Quaternion.LookRotation(GetTangent(tf), transform.up);
    }

    /// <summary>
    /// Moves TF by a distance in world units, forward when direction is 1 and backward when -1.
    /// At an end, Clamp stops there, Loop wraps round and PingPong turns back and flips direction.
    /// Returns the new position.
    /// </summary>
    public Vector3 MoveBy(ref float tf, ref int direction, float distance, CurvyClamping clamping)
    {
        float length = Length;
        if (length <= 1e-6f) return Interpolate(tf);
        float d = tf * length + distance * (direction >= 0 ? 1 : -1);
        switch (clamping)
        {
            case CurvyClamping.Loop:
                d = Mathf.Repeat(d, length);
                break;
            case CurvyClamping.PingPong:
                while (d > length || d < 0f)
                {
                    if (d > length) d = 2f * length - d;
                    else d = -d;
                    direction = direction >= 0 ? -1 : 1;
                }
                break;
            default:
                d = Mathf.Clamp(d, 0f, length);
                break;
        }
        tf = d / length;
        return Interpolate(tf);
    }

    /// <summary>TF of the curve's point nearest to a world position.</summary>
    public float GetNearestPointTF(Vector3 p)
    {
        Refresh();
        if (samples.Count < 2) return 0f;
        float bestSq = float.MaxValue, bestD = 0f;
        for (int i = 0; i + 1 < samples.Count; i++)
        {
            Vector3 a = samples[i], ab = samples[i + 1] - samples[i];
            float lsq = ab.sqrMagnitude;
            float t = lsq > 1e-10f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / lsq) : 0f;
            float sq = (a + ab * t - p).sqrMagnitude;
            if (sq < bestSq)
            {
                bestSq = sq;
                bestD = distances[i] + (distances[i + 1] - distances[i]) * t;
            }
        }
        float length = distances[distances.Count - 1];
        return length > 1e-6f ? bestD / length : 0f;
    }

    int SampleIndex(float d)
    {
        int lo = 0, hi = distances.Count - 2;
        while (lo < hi)
        {
            int mid = (lo + hi + 1) / 2;
            if (distances[mid] <= d) lo = mid; else hi = mid - 1;
        }
        return lo;
    }

    // Samples the curve again when a control point was added, removed or moved.
    void Refresh()
    {
        List<Vector3> points = new List<Vector3>();
        foreach (CurvySplineSegment cp in ControlPoints()) points.Add(cp.transform.position);
        bool same = points.Count == cachedPoints.Count;
        for (int i = 0; same && i < points.Count; i++) same = points[i] == cachedPoints[i];
        if (same) return;

        cachedPoints.Clear();
        cachedPoints.AddRange(points);
        samples.Clear();
        distances.Clear();
        if (points.Count == 0) return;
        samples.Add(points[0]);
        for (int i = 0; i + 1 < points.Count; i++)
        {
            Vector3 p0 = points[Mathf.Max(i - 1, 0)], p1 = points[i], p2 = points[i + 1], p3 = points[Mathf.Min(i + 2, points.Count - 1)];
            for (int s = 1; s <= SamplesPerSegment; s++)
                samples.Add(CatmullRom(p0, p1, p2, p3, s / (float)SamplesPerSegment));
        }
        distances.Add(0f);
        for (int i = 1; i < samples.Count; i++) distances.Add(distances[i - 1] + (samples[i] - samples[i - 1]).magnitude);
    }

    static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float t2 = t * t, t3 = t2 * t;
        return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
    }
}

/// <summary>A control point of a spline; it can be joined to a control point of another spline.</summary>
public class CurvySplineSegment : MonoBehaviour
{
    public CurvyConnection ConnectTo(CurvySplineSegment target, CurvyConnection.HeadingMode heading)
    {
        if (target == null) return null;
        return new CurvyConnection();
    }
}

/// <summary>A join between two control points; it changes no curve.</summary>
public class CurvyConnection
{
    public enum HeadingMode { Sharp }

    internal CurvyConnection() { }
}
