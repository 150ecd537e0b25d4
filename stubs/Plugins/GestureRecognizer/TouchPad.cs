// Stand-in for the gesture library's TouchPad component: while enabled it reads one finger from
// UnityEngine.Input (mouse button 0 / the touch) and tells its delegate TouchDown, TouchMove (each
// frame the finger moves) and TouchUp, with the finger's world position (through Camera.main, on
// the camera's plane) and its screen position in pixels.
using UnityEngine;

public class TouchPad : MonoBehaviour
{
    public enum TOUCH_EVENT { TouchDown, TouchMove, TouchUp }

    public delegate void TouchPadEventHandler(TOUCH_EVENT touchEvent, Vector3 touchPosition, Vector3 touchPositionOnScreen);

    TouchPadEventHandler handler;
    bool pressed;
    Vector3 lastScreen;

    public void SetTouchPadDelegate(TouchPadEventHandler touchPadDelegate)
    {
        handler = touchPadDelegate;
    }

    void OnDisable()
    {
        pressed = false;
    }

    void Update()
    {
        Vector3 screen = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            pressed = true;
            lastScreen = screen;
            Tell(TOUCH_EVENT.TouchDown, screen);
            return;
        }
        if (!pressed) return;
        if (screen != lastScreen)
        {
            lastScreen = screen;
            Tell(TOUCH_EVENT.TouchMove, screen);
        }
        if (!Input.GetMouseButton(0))
        {
            pressed = false;
            Tell(TOUCH_EVENT.TouchUp, screen);
        }
    }

    void Tell(TOUCH_EVENT e, Vector3 screen)
    {
        if (handler == null) return;
        Camera cam = Camera.main;
        Vector3 world = cam != null ? cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f)) : screen;
        handler(e, world, screen);
    }
}
