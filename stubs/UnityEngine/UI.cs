// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems) and the
// immediate-mode GUI: components that hold what the game sets; a Button's onClick and GUI.Button
// answer the host's clicks. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    /// <summary>Immediate-mode GUI: GUI.Button answers true for the label the host clicked.</summary>
    public static class GUI
    {
        static string clicked;
        /// <summary>The host clicks a GUI.Button by its label; it answers true during the next OnGUI.</summary>
        public static void Click(string label) { clicked = label; }
        public static bool Button(Rect r, string label) { return label == clicked; }
        internal static void RunOnGUI(List<MonoBehaviour> live)
        {
            Engine.CallRunning(live, "OnGUI");
            clicked = null;
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        internal readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction a) { listeners.Add(a); }
        public void Invoke() { foreach (UnityAction a in listeners.ToList()) a(); }
    }
    public delegate void UnityAction();
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public GameObject pointerPress;
    }
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Layout }

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Material material;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic { }

    public struct ColorBlock { }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public ColorBlock colors;
        // A button's graphic, as the editor adds one with every button.
        public Image image
        {
            get { return (targetGraphic = targetGraphic as Image ?? GetComponent<Image>() ?? gameObject.AddComponent<Image>()) as Image; }
            set { targetGraphic = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        // A copy made by Instantiate gets its own click event, with the listeners it had.
        internal override void ResetCopy() { ButtonClickedEvent e = new ButtonClickedEvent(); e.listeners.AddRange(onClick.listeners); onClick = e; }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true;
        public Vector2 normalizedPosition;
        public float horizontalNormalizedPosition { get { return normalizedPosition.x; } set { normalizedPosition.x = value; } }
        public float verticalNormalizedPosition { get { return normalizedPosition.y; } set { normalizedPosition.y = value; } }
        public void Rebuild(CanvasUpdate executing) { }
    }
}
