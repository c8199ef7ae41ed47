// Stand-in for the engine's UI (UnityEngine.UI), TextMesh Pro (TMPro) and pointer events
// (UnityEngine.EventSystems). Widgets keep their state; the host feeds a press, drag and release at a
// screen position to the handler under it, found through the UI's rectangles.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition;
        /// <summary>This rectangle on the screen, from its anchors in its parent's rectangle (a root canvas fills the screen).</summary>
        public Rect screenRect
        {
            get
            {
                if (!(parent is RectTransform p) || GetComponent<Canvas>() != null && p.GetComponentInParent<Canvas>() == null)
                    return new Rect(0, 0, Screen.width, Screen.height);
                Rect pr = p.screenRect;
                Vector2 size = new Vector2(pr.width * (anchorMax.x - anchorMin.x), pr.height * (anchorMax.y - anchorMin.y)) + sizeDelta;
                Vector2 anchor = new Vector2(pr.x + pr.width * Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x), pr.y + pr.height * Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
                Vector2 pos = anchor + anchoredPosition;
                return new Rect(pos.x - size.x * pivot.x, pos.y - size.y * pivot.y, size.x, size.y);
            }
        }
        public Rect rect { get { Rect r = screenRect; return new Rect(-r.width * pivot.x, -r.height * pivot.y, r.width, r.height); } }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Material material;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : Behaviour
    {
        public bool interactable = true;
        /// <summary>
        /// Only this flag and the enabled state count here; Unity also returns false when a parent
        /// CanvasGroup has interactable off.
        /// </summary>
        public bool IsInteractable() => interactable && isActiveAndEnabled;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// Any pointer button clicks here; Unity's Button reacts only to the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_isOn;
        public bool isOn { get => m_isOn; set { if (m_isOn == value) return; m_isOn = value; onValueChanged.Invoke(value); } }
        /// <summary>
        /// Flips on any pointer button, whereas Unity's Toggle reacts only to the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) isOn = !isOn; }
    }

    /// <summary>
    /// Has no pointer handlers, so fed presses and drags never move it; Unity's Slider follows the
    /// pointer.
    /// </summary>
    public class Slider : Selectable
    {
        [System.Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1f;
        float m_value;
        public float value
        {
            get => m_value;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_value) return;
                m_value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true, vertical = true;
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.UI;
    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public float fontSize = 36f;
        public float alpha { get => color.a; set => color = new Color(color.r, color.g, color.b, value); }
    }

    public class TextMeshPro : TMP_Text { }
    public class TextMeshProUGUI : TMP_Text { }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
        public bool used { get; private set; }
        public void Use() => used = true;
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public Vector2 screenPosition { get; set; }
        public bool isValid => gameObject != null;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
    }

    public class EventSystem : Behaviour
    {
        static readonly Dictionary<int, PointerEventData> s_pointers = new Dictionary<int, PointerEventData>();
        public static EventSystem current => Object.FindObjectOfType<EventSystem>();
        /// <summary>
        /// Nothing here ever sets this, so it stays null, whereas Unity's input module selects the
        /// pressed object.
        /// </summary>
        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>
        /// True only while a fed press rests on a press or click handler; Unity asks whether the
        /// pointer is over any UI raycast target, pressed or not.
        /// </summary>
        public bool IsPointerOverGameObject() => s_pointers.Count > 0 && s_pointers.Values.Any(p => p.pointerPress != null);
        public bool IsPointerOverGameObject(int pointerId) => s_pointers.TryGetValue(pointerId, out var p) && p.pointerPress != null;

        /// <summary>The topmost raycast-target graphic of a canvas under a screen position: a later
        /// sibling or a higher canvas sorting order lies on top.</summary>
        internal static GameObject Hit(Vector2 position) =>
            Object.FindObjectsOfType<UI.Graphic>()
                .Select((g, order) => (g, order, canvas: g.GetComponentInParent<Canvas>()))
                .Where(x => x.canvas != null && x.g.enabled && x.g.raycastTarget && x.g.transform is RectTransform rt && rt.screenRect.Contains(position))
                .OrderBy(x => x.canvas.sortingOrder).ThenBy(x => x.order).Select(x => x.g.gameObject).LastOrDefault();

        static T Handler<T>(GameObject go) where T : class =>
            go?.GetComponentsInParent<Component>().OfType<T>().FirstOrDefault(h => !(h is Behaviour b) || b.isActiveAndEnabled);

        internal static void Down(int id, Vector2 position)
        {
            GameObject hit = Hit(position);
            var data = new PointerEventData(current)
            {
                pointerId = id, position = position, pressPosition = position, eligibleForClick = true, clickCount = 1, clickTime = Time.unscaledTime,
                pointerCurrentRaycast = new RaycastResult { gameObject = hit, screenPosition = position },
            };
            data.pointerPressRaycast = data.pointerCurrentRaycast;
            s_pointers[id] = data;
            IPointerDownHandler down = Handler<IPointerDownHandler>(hit);
            data.pointerPress = (down as Component)?.gameObject ?? (Handler<IPointerClickHandler>(hit) as Component)?.gameObject;
            data.pointerDrag = (Handler<IDragHandler>(hit) as Component)?.gameObject;
            down?.OnPointerDown(data);
        }

        internal static void Drag(int id, Vector2 position)
        {
            if (!s_pointers.TryGetValue(id, out PointerEventData data)) return;
            data.delta = position - data.position;
            data.position = position;
            data.pointerCurrentRaycast = new RaycastResult { gameObject = Hit(position), screenPosition = position };
            if (data.pointerDrag == null) return;
            // Dragging starts on the first move of any size; Unity waits until the pointer has
            // moved past the event system's drag threshold.
            if (!data.dragging)
            {
                data.dragging = true;
                data.eligibleForClick = false;
                Handler<IBeginDragHandler>(data.pointerDrag)?.OnBeginDrag(data);
            }
            Handler<IDragHandler>(data.pointerDrag)?.OnDrag(data);
        }

        internal static void Up(int id, Vector2 position)
        {
            if (!s_pointers.TryGetValue(id, out PointerEventData data)) return;
            s_pointers.Remove(id);
            data.delta = position - data.position;
            data.position = position;
            GameObject hit = Hit(position);
            data.pointerCurrentRaycast = new RaycastResult { gameObject = hit, screenPosition = position };
            if (data.pointerPress != null) Handler<IPointerUpHandler>(data.pointerPress)?.OnPointerUp(data);
            IPointerClickHandler click = Handler<IPointerClickHandler>(hit);
            if (data.eligibleForClick && click != null && (click as Component)?.gameObject == data.pointerPress) click.OnPointerClick(data);
            if (data.dragging && data.pointerDrag != null) Handler<IEndDragHandler>(data.pointerDrag)?.OnEndDrag(data);
        }

        internal static void Reset() => s_pointers.Clear();
    }
}
