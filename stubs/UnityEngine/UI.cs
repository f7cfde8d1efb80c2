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
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
        public int GetPersistentEventCount() { return listeners.Count; }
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

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg); }
        internal override UnityEventBase CloneEvent(Dictionary<Object, Object> map)
        {
            var copy = (UnityEvent<T0>)Activator.CreateInstance(GetType());
            return UnityEvent.Retarget(this, copy, listeners, map);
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
        public Material material;
        public bool raycastTarget = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public virtual void SetNativeSize() { }
        public void SetAllDirty() { }
    }

    public class MaskableGraphic : Graphic
    {
        public bool maskable = true;
    }


    /// <summary>Holds its string; nothing is drawn.</summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;
        public int fontSize = 14;
        public TextAnchor alignment;
        public Font font;
        public bool supportRichText = true;
        public bool resizeTextForBestFit;
        public float lineSpacing = 1f;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public float preferredWidth { get { return m_Text.Length * fontSize * 0.5f; } }
        public float preferredHeight { get { return fontSize; } }
    }


    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Sprite overrideSprite;
        public Type type;
        public float fillAmount = 1f;
        public bool preserveAspect;
        public override void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }


    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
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
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue;
        public float maxValue = 1f;
        public bool wholeNumbers;
        private float current;
        public float value
        {
            get { return current; }
            set { float v = Mathf.Clamp(value, minValue, maxValue); if (v != current) { current = v; onValueChanged.Invoke(v); } }
        }
        public float normalizedValue { get { return maxValue == minValue ? 0 : (current - minValue) / (maxValue - minValue); } set { this.value = minValue + value * (maxValue - minValue); } }
    }


    public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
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
        public bool isLoaded { get { return true; } }
    }


    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Application.loadedLevelName }; }
        public static void LoadScene(string name) { Application.LoadLevel(name); }
        public static AsyncOperation LoadSceneAsync(string name) { return Application.LoadLevelAsync(name); }
    }
}
