// Stand-in for UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.SceneManagement: a Text holds its string, an Image its sprite and colour, a Button its listeners.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase CloneEvent(Dictionary<Object, Object> map);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
        internal override UnityEventBase CloneEvent(Dictionary<Object, Object> map) { return Retarget(this, new UnityEvent(), listeners, map); }

        /// <summary>Listeners wired to an object inside the cloned tree are wired to its clone.</summary>
        internal static TEvent Retarget<TEvent, TAction>(UnityEventBase _, TEvent copy, List<TAction> from, Dictionary<Object, Object> map) where TEvent : UnityEventBase where TAction : Delegate
        {
            List<TAction> to = (List<TAction>)copy.GetType().GetField("listeners", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(copy);
            foreach (TAction a in from)
            {
                if (a.Target is Object o && map.TryGetValue(o, out Object target)) to.Add((TAction)Delegate.CreateDelegate(typeof(TAction), target, a.Method));
                else to.Add(a);
            }
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class MaskableGraphic : Graphic { }


    /// <summary>Holds its string; nothing is drawn.</summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;
        public int fontSize = 14;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }


    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }


    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        /// <summary>
        /// Unlike Unity, this stub requires the component to be active and enabled and ignores
        /// CanvasGroups. Unity's Selectable.IsInteractable checks only the interactable flag and
        /// parent CanvasGroups, and Button does its own active check when pressed.
        /// </summary>
        public bool IsInteractable() { return interactable && isActiveAndEnabled; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>What the engine does when the player taps the button.</summary>
        public void Press() { if (IsInteractable()) onClick.Invoke(); }
    }


    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1f;
        private float current;
        public float value
        {
            get { return current; }
            // The value is clamped only when it is set. Unlike Unity's Slider, changing minValue
            // or maxValue afterwards doesn't re-clamp the current value.
            set { current = Mathf.Clamp(value, minValue, maxValue); }
        }
    }

}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public class Font : Object { public Material material = new Material(); }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }


    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Application.loadedLevelName }; }
    }
}
