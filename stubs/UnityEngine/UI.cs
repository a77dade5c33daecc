/*
 * Stand-in for Unity's UI, event and drag modules (not the Unity engine; see README):
 * UnityEngine.UI (Image, Text, Button, InputField, ScrollRect), UnityEngine.Events and
 * UnityEngine.EventSystems, with the members that src/ calls.
 */
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Each event keeps its listeners in a list and calls a copy of that list, so a listener may
    /// add or clear listeners while Invoke runs. InputField and ScrollRect fire onValueChanged only
    /// when their setter gets a value different from the stored one.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 delta { get; set; }
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Image : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Text : Component
    {
        public string text = "";
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Button : Component
    {
        public readonly UnityEvent onClick = new UnityEvent();
    }

    public class InputField : Component
    {
        [SerializeField] string textValue = "";
        public readonly UnityEvent<string> onValueChanged = new UnityEvent<string>();

        /// <summary>Setting a different value fires onValueChanged.</summary>
        public string text
        {
            get { return textValue; }
            set
            {
                value = value ?? "";
                if (value == textValue) return;
                textValue = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : Component
    {
        [SerializeField] float vertical = 1;
        public readonly UnityEvent<Vector2> onValueChanged = new UnityEvent<Vector2>();

        /// <summary>Moving the content fires onValueChanged with the new position.</summary>
        public float verticalNormalizedPosition
        {
            get { return vertical; }
            set
            {
                if (value == vertical) return;
                vertical = value;
                onValueChanged.Invoke(new Vector2(0, value));
            }
        }
    }
}
