// The host's commands (see ../shared/DESIGN.md): what a player's taps, the inspector and the
// editor would do to the running game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Commands
{
    /// <summary>
    /// Screen centre in pixels, read once when the class is first used, so a later change of screen
    /// size does not move it; clicks and swipes aim here.
    /// </summary>
    static readonly Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);

    public void Run(string line)
    {
        line = line.Trim();
        // A blank line or one starting with # does nothing, so scripts may hold comments and
        // spacing.
        if (line.Length == 0 || line.StartsWith("#")) return;
        // Only the first space splits the command from the rest: click keeps the rest whole, so
        // names with spaces work, while the other commands use args, split on runs of spaces.
        string[] words = line.Split(new[] { ' ' }, 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        string[] args = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            // Seconds to frames, rounded and at least one: if Engine.FrameTime were 0.02, wait 0.5
            // runs 25 frames and wait 0.001 still runs one.
            case "wait": Frames(Mathf.Max(1, Mathf.RoundToInt(Num(args[0]) / Engine.FrameTime))); break;
            case "call": Call(args[0], args.Skip(1).ToArray()); break;
            case "click": Click(rest.Trim('"')); break;
            // The key name is matched to KeyCode ignoring case, so key space and key Space are the
            // same.
            case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), args[0], true)); Frames(2); break;
            case "swipe": Swipe(args[0]); break;
            // drag X Y DX DY strokes from (X, Y) to (X+DX, Y+DY): drag 100 200 50 0 goes from
            // (100, 200) to (150, 200).
            case "drag": Stroke(new Vector2(Num(args[0]), Num(args[1])), new Vector2(Num(args[0]) + Num(args[2]), Num(args[1]) + Num(args[3]))); break;
            // draw takes X,Y pairs with no spaces inside, as in draw 0,0 100,0 100,100; a draw
            // with no points throws in Stroke.
            case "draw": Stroke(args.Select(a => a.Split(',')).Select(p => new Vector2(Num(p[0]), Num(p[1]))).ToArray()); break;
            case "pause": Engine.Broadcast("OnApplicationPause", bool.Parse(args[0])); Frames(1); break;
            // The value is rejoined with single spaces, so a run of spaces inside it shrinks to
            // one.
            case "set": Set(args[0], string.Join(" ", args.Skip(1))); break;
            case "get": Console.WriteLine(args[0] + " = " + Show(Get(args[0]))); break;
            case "show": ShowScreen(); break;
            default: throw new ArgumentException("unknown command " + words[0]);
        }
    }

    /// <summary>
    /// Invariant culture, so 0.5 parses the same on machines whose locale writes a decimal comma.
    /// </summary>
    static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>
    /// Stops early once Engine.QuitRequested is set, so a long wait ends with the game.
    /// </summary>
    static void Frames(int n) { for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Frame(); }

    /// <summary>
    /// Resolves the name through Resources.FindType and takes the one object FindObjectOfType
    /// returns, active objects only; with none it throws rather than return null.
    /// </summary>
    static Component Find(string type)
    {
        Type t = Resources.FindType(type);
        Component c = (Component)UnityEngine.Object.FindObjectOfType(t);
        if (c == null) throw new ArgumentException("no active " + type);
        return c;
    }

    void Call(string target, string[] args)
    {
        // The last dot splits type from method, so Player.Jump calls Jump on the active Player; a
        // target with no dot fails in Substring.
        int dot = target.LastIndexOf('.');
        Component c = Find(target.Substring(0, dot));
        string name = target.Substring(dot + 1);
        // Keeps the public methods of that name that accept this many arguments, counting optional
        // ones, and takes the one with fewest parameters: with Hit(int) and Hit(int, bool =
        // false), call X.Hit 3 picks Hit(int) and call X.Hit 3 true picks the second.
        MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public)
            .Where(x => x.Name == name && x.GetParameters().Length >= args.Length && x.GetParameters().Count(p => !p.IsOptional) <= args.Length)
            .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
        if (m == null) throw new ArgumentException("no method " + target + " with " + args.Length + " arguments");
        // Optional parameters left out take their default values, as a C# call that omits them.
        object[] values = m.GetParameters().Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        // A static method is invoked with no instance.
        object r = m.Invoke(m.IsStatic ? null : c, values);
        // A returned IEnumerator on a MonoBehaviour is started as a coroutine instead of printed,
        // so its steps run over later frames; any other non-void result is printed.
        if (r is IEnumerator && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine((IEnumerator)r);
        else if (m.ReturnType != typeof(void)) Console.WriteLine(target + " -> " + Show(r));
        Frames(1);
    }

    static object Parse(string s, Type t)
    {
        // The word null gives null for every parameter type, ahead of the type rules below.
        if (s == "null") return null;
        // Surrounding quotes are dropped; call arguments were already split on spaces, so a quoted
        // one cannot hold a space, while set passes its whole value here.
        if (t == typeof(string)) return s.Trim('"');
        // Enum names must match case here, unlike the key command.
        if (t.IsEnum) return Enum.Parse(t, s);
        // "@PATH" is an asset, as in the content: what the inspector would drag in.
        if (s.StartsWith("@") && typeof(UnityEngine.Object).IsAssignableFrom(t)) return Resources.Load(s.Substring(1), t);
        if (t == typeof(GameObject)) return Named(s);
        if (typeof(Component).IsAssignableFrom(t))
        {
            GameObject go = Named(s);
            return go != null ? go.GetComponent(t) : null;
        }
        // Anything else, such as int, float or bool, goes through Convert with the invariant
        // culture, so 1.5 and true parse the same everywhere.
        return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }

    /// <summary>An active object by name; "NAME#N" is the Nth (from 0) of the active objects of that name, as copies of one prefab are.</summary>
    static GameObject Named(string s)
    {
        // Coin#2 is the third active Coin, and an index past the last gives null; h > 0 keeps a
        // name starting with # whole, and a suffix that is not a number, as in Door#A, falls
        // through to GameObject.Find of the whole name.
        int h = s.LastIndexOf('#');
        if (h > 0 && int.TryParse(s.Substring(h + 1), out int n))
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == s.Substring(0, h)).ElementAtOrDefault(n);
        return GameObject.Find(s);
    }

    void Click(string name)
    {
        GameObject go = Named(name);
        // With no scene object of that name the click goes to GUI.Click instead.
        if (go == null) { GUI.Click(name); Frames(1); return; }
        Button b = go.GetComponent<Button>();
        // A disabled or non-interactable Button does not fire onClick.
        if (b != null && b.enabled && b.interactable) b.onClick.Invoke();
        // Every click handler on the object then gets a press at the screen centre, and scripts
        // get OnMouseUpAsButton; DontRequireReceiver keeps an object without that method from
        // logging an error.
        foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>())
            h.OnPointerClick(new PointerEventData { position = centre, pointerPress = go });
        go.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
        Frames(1);
    }

    void Swipe(string dir)
    {
        // Any word other than up, down or left swipes right; the stroke is 400 pixels through the
        // centre, so up runs from 200 below the centre to 200 above it.
        Vector2 d = dir == "up" ? new Vector2(0, 400) : dir == "down" ? new Vector2(0, -400) : dir == "left" ? new Vector2(-400, 0) : new Vector2(400, 0);
        Stroke(centre - d / 2, centre + d / 2);
    }

    /// <summary>One finger presses at the first point, moves through the others a frame each, and lifts.</summary>
    static void Stroke(params Vector2[] points)
    {
        // Each segment adds three evenly spaced points, its end included: two points give the
        // start plus 1/3, 2/3 and the end, so four frames pass with the finger down.
        List<Vector2> path = new List<Vector2> { points[0] };
        for (int i = 1; i < points.Length; i++)
            for (int k = 1; k <= 3; k++) path.Add(Vector2.Lerp(points[i - 1], points[i], k / 3f));
        foreach (Vector2 p in path) { Input.SetFinger(true, p); Frames(1); }
        // The finger lifts where it last was, then two more frames pass before the next command.
        Input.SetFinger(false, path[path.Count - 1]);
        Frames(2);
    }

    static object Get(string path)
    {
        // The first part names a type; for a scene object type the walk starts at its first active
        // instance, otherwise at no object, so the next part must be a static member.
        string[] parts = path.Split('.');
        Type t = Resources.FindType(parts[0]);
        object o = null;
        if (typeof(UnityEngine.Object).IsAssignableFrom(t))
        {
            o = UnityEngine.Object.FindObjectOfType(t);
            if (o == null) throw new ArgumentException("no active " + parts[0]);
        }
        // Each step's runtime type, not its declared one, chooses the next member; once a step is
        // null, any further part throws.
        foreach (string p in parts.Skip(1)) { o = Member(o, t, p); t = o != null ? o.GetType() : null; }
        return o;
    }

    /// <summary>A field or property (any visibility, as the inspector shows it) or public parameterless method of an object (or, with no object, a static one of the type).</summary>
    static object Member(object o, Type t, string name)
    {
        // A numeric part indexes a list or array, as in Squad.members.2, before any member lookup.
        if (o is IList && int.TryParse(name, out int i)) return ((IList)o)[i];
        if (t == null) throw new ArgumentException("null has no member " + name);
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        // Walks up the base types with DeclaredOnly, so private fields of base classes, which a
        // plain lookup skips, are found; at each level a field wins over a property and a property
        // over a method.
        for (Type k = t; k != null; k = k.BaseType)
        {
            FieldInfo f = k.GetField(name, all | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(o);
            PropertyInfo p = k.GetProperty(name, all | BindingFlags.DeclaredOnly);
            if (p != null) return p.GetValue(o);
            // Only public methods with no parameters.
            MethodInfo m = k.GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m != null) return m.Invoke(o, null);
        }
        throw new ArgumentException("no member " + name + " on " + t.Name);
    }

    /// <summary>What the inspector would set: a serialized field of an object in the scene.</summary>
    static void Set(string path, string value)
    {
        int dot = path.LastIndexOf('.');
        object o = Get(path.Substring(0, dot));
        string name = path.Substring(dot + 1);
        // Unlike Get, this looks only on the object's own type without walking its bases, so a
        // private serialized field declared in a base class is not found.
        FieldInfo f = o == null ? null : o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        // Only public fields or those marked SerializeField, the ones the inspector edits, can be
        // set; a property or any other field throws.
        if (f == null || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) throw new ArgumentException("no inspector field " + path);
        f.SetValue(o, Parse(value, f.FieldType));
    }

    static string Show(object o)
    {
        if (o == null) return "null";
        if (o is string) return (string)o;
        // Strings are checked before IEnumerable because a string enumerates its characters;
        // nested lists print as nested brackets.
        if (o is IEnumerable) return "[" + string.Join(", ", ((IEnumerable)o).Cast<object>().Select(Show)) + "]";
        // IFormattable values print with the invariant culture, so floats use a dot.
        if (o is IFormattable) return ((IFormattable)o).ToString(null, CultureInfo.InvariantCulture);
        return o.ToString();
    }

    static void ShowScreen()
    {
        // Lists enabled UI Text with text, then every TextMesh with text, each as name: text.
        Console.WriteLine("scene " + Application.loadedLevelName);
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>().Where(x => x.enabled && x.text.Length > 0))
            Console.WriteLine("  " + t.name + ": " + t.text);
        foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(x => x.text.Length > 0))
            Console.WriteLine("  " + t.name + ": " + t.text);
    }
}
