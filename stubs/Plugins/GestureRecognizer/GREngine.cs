// Stand-in for the gesture (shape) recognition library: GREngine, GREGesture and the TouchPad
// component. GREngine records the strokes drawn on screen and compares them with a gesture library
// as point clouds: all strokes are resampled to 32 points, scaled so the larger side of their box
// is 1 and centred; each point is paired greedily with the nearest free point of a template, and
// the template with the smallest mean pair distance wins if that distance is at most MaxDistance.
// Stroke order and direction do not matter.
//
// Library file format (our own, plain text), one template a line:
//   NAME: x,y x,y x,y | x,y x,y
// points are separated by spaces, strokes by '|', numbers use '.' for decimals, any scale, y up
// (as screen coordinates). Several lines may share a name. Blank lines and lines starting with '#'
// are ignored.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class GREGesture
{
    readonly List<Vector2[]> templates = new List<Vector2[]>();

    public GREGesture(string name) { Name = name; }

    public string Name { get; private set; }

    internal List<Vector2[]> Templates { get { return templates; } }
}

public class GREngine
{
    const int PointCount = 32;

    /// <summary>Largest mean distance (in units of the drawing's size) that still counts as a match.</summary>
    const float MaxDistance = 0.12f;

    readonly List<GREGesture> gestures = new List<GREGesture>();
    readonly List<List<Vector2>> strokes = new List<List<Vector2>>();
    List<Vector2> current;

    /// <summary>Replaces the library with the templates in the text (see the format above).</summary>
    public void LoadLibraryFromString(string text)
    {
        gestures.Clear();
        foreach (string rawLine in (text ?? "").Split('\n'))
        {
            string line = rawLine.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            int colon = line.IndexOf(':');
            if (colon <= 0) continue;
            string name = line.Substring(0, colon).Trim();
            List<List<Vector2>> shape = new List<List<Vector2>>();
            foreach (string strokeText in line.Substring(colon + 1).Split('|'))
            {
                List<Vector2> stroke = new List<Vector2>();
                foreach (string p in strokeText.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] xy = p.Split(',');
                    stroke.Add(new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
                }
                if (stroke.Count > 0) shape.Add(stroke);
            }
            Vector2[] cloud = Normalize(shape);
            if (cloud == null) continue;
            GREGesture g = gestures.Find(x => x.Name == name);
            if (g == null) { g = new GREGesture(name); gestures.Add(g); }
            g.Templates.Add(cloud);
        }
    }

    public void BeginStroke(float x, float y)
    {
        current = new List<Vector2> { new Vector2(x, y) };
        strokes.Add(current);
    }

    public void MoveStroke(float x, float y)
    {
        if (current != null) current.Add(new Vector2(x, y));
    }

    public void EndStroke()
    {
        current = null;
    }

    /// <summary>Forgets the strokes drawn so far.</summary>
    public void ResetEngine()
    {
        strokes.Clear();
        current = null;
    }

    /// <summary>The library gesture closest to the strokes drawn so far, or null when none is close enough.</summary>
    public GREGesture MatchCurrentStrokesToGesture()
    {
        Vector2[] cloud = Normalize(strokes);
        if (cloud == null) return null;
        GREGesture best = null;
        float bestDistance = float.MaxValue;
        foreach (GREGesture g in gestures)
            foreach (Vector2[] t in g.Templates)
            {
                float d = Mathf.Min(Match(cloud, t), Match(t, cloud));
                if (d < bestDistance) { bestDistance = d; best = g; }
            }
        return bestDistance <= MaxDistance ? best : null;
    }

    // Mean distance when each point of a takes the nearest still-free point of b.
    static float Match(Vector2[] a, Vector2[] b)
    {
        float best = float.MaxValue;
        int step = Mathf.Max(1, Mathf.FloorToInt(Mathf.Sqrt(a.Length)));
        for (int start = 0; start < a.Length; start += step)
        {
            bool[] used = new bool[b.Length];
            float sum = 0f;
            for (int k = 0; k < a.Length; k++)
            {
                Vector2 p = a[(start + k) % a.Length];
                int nearest = -1;
                float nd = float.MaxValue;
                for (int j = 0; j < b.Length; j++)
                {
                    if (used[j]) continue;
                    float d = (p - b[j]).sqrMagnitude;
                    if (d < nd) { nd = d; nearest = j; }
                }
                used[nearest] = true;
                sum += Mathf.Sqrt(nd);
            }
            best = Mathf.Min(best, sum / a.Length);
        }
        return best;
    }

    // Resampled, scaled and centred point cloud; null when nothing was drawn.
    static Vector2[] Normalize(List<List<Vector2>> shape)
    {
        float length = 0f;
        int pointTotal = 0;
        foreach (List<Vector2> s in shape)
        {
            pointTotal += s.Count;
            for (int i = 1; i < s.Count; i++) length += (s[i] - s[i - 1]).magnitude;
        }
        if (pointTotal == 0) return null;

        List<Vector2> points = new List<Vector2>();
        if (length <= 1e-5f)
        {
            Vector2 only = shape.Find(s => s.Count > 0)[0];
            for (int i = 0; i < PointCount; i++) points.Add(only);
        }
        else
        {
            float interval = length / (PointCount - 1), carried = 0f;
            foreach (List<Vector2> s in shape)
            {
                if (s.Count == 0) continue;
                if (points.Count == 0) points.Add(s[0]);
                for (int i = 1; i < s.Count; i++)
                {
                    Vector2 a = s[i - 1], b = s[i];
                    float d = (b - a).magnitude;
                    while (d > 0f && carried + d >= interval && points.Count < PointCount)
                    {
                        float t = (interval - carried) / d;
                        a = a + (b - a) * t;
                        points.Add(a);
                        d = (b - a).magnitude;
                        carried = 0f;
                    }
                    carried += d;
                }
            }
            List<Vector2> last = shape.FindLast(s => s.Count > 0);
            while (points.Count < PointCount) points.Add(last[last.Count - 1]);
        }

        Vector2 min = points[0], max = points[0], centre = Vector2.zero;
        foreach (Vector2 p in points)
        {
            min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
            max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
            centre += p;
        }
        centre = centre / points.Count;
        float size = Mathf.Max(max.x - min.x, max.y - min.y);
        if (size < 1e-5f) size = 1f;
        Vector2[] cloud = new Vector2[points.Count];
        for (int i = 0; i < cloud.Length; i++) cloud[i] = (points[i] - centre) / size;
        return cloud;
    }
}
