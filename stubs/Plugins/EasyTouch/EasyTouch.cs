// Stand-in for the EasyTouch touch-gesture library: the EasyTouch component with its static swipe
// and drag events, SetEnableAutoSelect, and the Gesture it passes. It reads one finger from
// UnityEngine.Input (mouse button 0 / the touch) each frame. When the finger first moves, a drag
// starts if auto-select is on, the press was over a collider (ray from Camera.main, through
// pickableLayers) and something listens to the drag events; otherwise a swipe starts. Start and one
// update are raised on that frame, an update on each later frame the finger moves, and the end
// when it lifts. The component is created (a "~EasyTouch" object kept across scene loads) as soon
// as an event gets a handler, so scenes need not hold one; only one instance raises events.
using UnityEngine;

public class EasyTouch : MonoBehaviour
{
    public enum SwipeType { None, Left, Right, Up, Down }

    public delegate void GestureHandler(Gesture gesture);

    static EasyTouch instance;
    static bool autoSelect = true;
    static GestureHandler swipeStart, swipe, swipeEnd, dragStart, drag, dragEnd;

    /// <summary>Layers whose colliders can be picked to start a drag.</summary>
    const int pickableLayers = -1;
    // How far (pixels) the finger must move from the press before a swipe or drag starts.
    const float moveThreshold = 2f;

    bool pressed, moving, dragging;
    Vector2 startPosition, lastPosition;
    GameObject pickObject;

    public static event GestureHandler On_SwipeStart { add { Ensure(); swipeStart += value; } remove { swipeStart -= value; } }
    public static event GestureHandler On_Swipe { add { Ensure(); swipe += value; } remove { swipe -= value; } }
    public static event GestureHandler On_SwipeEnd { add { Ensure(); swipeEnd += value; } remove { swipeEnd -= value; } }
    public static event GestureHandler On_DragStart { add { Ensure(); dragStart += value; } remove { dragStart -= value; } }
    public static event GestureHandler On_Drag { add { Ensure(); drag += value; } remove { drag -= value; } }
    public static event GestureHandler On_DragEnd { add { Ensure(); dragEnd += value; } remove { dragEnd -= value; } }

    /// <summary>Whether a press picks the object under the finger (needed for drags).</summary>
    public static void SetEnableAutoSelect(bool enable) { autoSelect = enable; }

    static void Ensure()
    {
        if (instance != null) return;
        GameObject go = new GameObject("~EasyTouch");
        go.hideFlags = HideFlags.HideInHierarchy;
        DontDestroyOnLoad(go);
        instance = go.AddComponent<EasyTouch>();
    }

    void Awake()
    {
        if (instance != null && instance != this) { enabled = false; return; }
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    void Update()
    {
        if (instance != this) return;
        Vector2 pos = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            pressed = true;
            moving = false;
            startPosition = lastPosition = pos;
            pickObject = autoSelect && (dragStart != null || drag != null || dragEnd != null) ? Pick(pos) : null;
            return;
        }
        if (!pressed) return;
        bool lifted = !Input.GetMouseButton(0);
        if (!moving && (pos - startPosition).magnitude >= moveThreshold)
        {
            moving = true;
            dragging = pickObject != null;
            Raise(dragging ? dragStart : swipeStart, pos);
            Raise(dragging ? drag : swipe, pos);
        }
        else if (moving && pos != lastPosition)
        {
            Raise(dragging ? drag : swipe, pos);
        }
        lastPosition = pos;
        if (lifted)
        {
            pressed = false;
            if (moving) Raise(dragging ? dragEnd : swipeEnd, pos);
            moving = dragging = false;
            pickObject = null;
        }
    }

    GameObject Pick(Vector2 pos)
    {
        Camera cam = Camera.main;
        if (cam == null) return null;
        RaycastHit hit;
        if (Physics.Raycast(cam.ScreenPointToRay(pos), out hit, float.PositiveInfinity, pickableLayers))
            return hit.collider.gameObject;
        return null;
    }

    void Raise(GestureHandler handler, Vector2 pos)
    {
        if (handler == null) return;
        Gesture g = new Gesture();
        g.startPosition = startPosition;
        g.deltaPosition = pos - lastPosition;
        g.swipeVector = pos - startPosition;
        g.swipe = Direction(g.swipeVector);
        handler(g);
    }

    static SwipeType Direction(Vector2 v)
    {
        if (v.sqrMagnitude < 1e-6f) return SwipeType.None;
        if (Mathf.Abs(v.x) >= Mathf.Abs(v.y)) return v.x > 0 ? SwipeType.Right : SwipeType.Left;
        return v.y > 0 ? SwipeType.Up : SwipeType.Down;
    }
}

/// <summary>What EasyTouch tells about a finger's gesture; positions are in screen pixels.</summary>
public class Gesture
{
    public Vector2 startPosition;
    /// <summary>Movement since the previous event.</summary>
    public Vector2 deltaPosition;
    /// <summary>Main direction from the press to the current position.</summary>
    public EasyTouch.SwipeType swipe;

    // From the press to the current position.
    internal Vector2 swipeVector;

    /// <summary>Angle from the press to the current position in degrees, from -180 to 180; 0 is right, 90 is up.</summary>
    public float GetSwipeOrDragAngle()
    {
        return Mathf.Atan2(swipeVector.y, swipeVector.x) * Mathf.Rad2Deg;
    }
}
