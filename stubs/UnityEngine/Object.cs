// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId = 1;
        private readonly int instanceId = nextId++;
        internal bool destroyed;
        public virtual string name { get; set; }

        public int GetInstanceID() { return instanceId; }
        public override int GetHashCode() { return instanceId; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (t > 0f) Engine.After(t, () => Engine.QueueDestroy(obj));
            else Engine.QueueDestroy(obj);
        }
        public static void DestroyObject(Object obj, float t = 0f) { Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            // The root of the object's hierarchy is marked even when the object is a child. Unity
            // keeps only root objects (or components on them) this way and warns for a child.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            Object o = Instantiate(original, parent);
            Transform t = (o as GameObject)?.transform ?? (o as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return o;
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Instantiate(original, position, rotation, null);
        }
        public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            Object o = Instantiate(original);
            Transform t = (o as GameObject)?.transform ?? (o as Component)?.transform;
            if (t != null && parent != null) t.SetParent(parent, worldPositionStays);
            return o;
        }

        /// <summary>Clones a GameObject (or a component's GameObject) with its children and components.</summary>
        public static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.CloneAsset();
            var map = new Dictionary<Object, Object>();
            GameObject clone = source.CloneTree(map, null);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(pair.Key is Transform)) Cloner.CopyFields(c, (Component)pair.Value, map);
                else if (pair.Key is Transform t) Cloner.CopyFields(t, (Component)pair.Value, map);
            }
            clone.Awaken();
            return original is Component comp ? map[comp] : clone;
        }

        /// <summary>Assets (clips, sprites) are shared, not copied, except for their own copy.</summary>
        internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
    }


    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        private bool selfActive = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            // Every new object gets a RectTransform as its transform here. In Unity an ordinary
            // GameObject gets a plain Transform.
            var t = new RectTransform();
            t.Attach(this);
            components.Add(t);
            Engine.Register(this);
            foreach (Type type in types) AddComponent(type);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            bool now = activeInHierarchy;
            if (!was && now) Awaken();
            else if (was && !now) Sleep();
        }

        /// <summary>Awake and OnEnable for every component that now sits in an active hierarchy.</summary>
        internal void Awaken()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components.ToArray()) c.WakeUp();
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Awaken();
        }

        internal void Sleep()
        {
            foreach (Transform child in transform.children.ToArray()) if (child.gameObject.selfActive) child.gameObject.Sleep();
            foreach (Component c in components.ToArray()) c.GoToSleep();
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map, Transform parent)
        {
            var clone = new GameObject(name);
            clone.selfActive = selfActive;
            map[this] = clone;
            map[transform] = clone.transform;
            clone.transform.AttachParent(parent);
            foreach (Component c in components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(clone);
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in transform.children) child.gameObject.CloneTree(map, clone.transform);
            return clone;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return GetComponent(type);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            if (activeInHierarchy) c.WakeUp();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInChildren(Type type) { return (Component)GetComponentsInChildren(type, false).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            Collect(type, includeInactive, list, false);
            return list.ToArray();
        }
        internal void Collect(Type type, bool includeInactive, List<Component> list, bool parentsOnly)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(GetComponents(type));
            foreach (Transform child in transform.children) child.gameObject.Collect(type, includeInactive, list, parentsOnly);
        }



        /// <summary>
        /// A method name that no component defines is skipped silently here, while Unity's
        /// SendMessage by default logs an error when there is no receiver. The value is passed only
        /// to a method that takes a parameter.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
            {
                MethodInfo m = Engine.FindMethod(c.GetType(), methodName);
                if (m != null) m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
        /// <summary>Finds an active object by name, or by a path of names from a root object.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
                foreach (GameObject go in Engine.AllObjects())
                {
                    if (go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy)
                    {
                        Transform t = go.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                }
                return null;
            }
            return Engine.AllObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        private GameObject owner;
        internal bool awoken;

        internal void Attach(GameObject go) { owner = go; }
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }

        internal virtual void WakeUp() { awoken = true; }
        internal virtual void GoToSleep() { }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return owner.GetComponentsInChildren(type, includeInactive); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Only the object's active state counts here, since behaviours in this stub have no
        /// enabled flag. In Unity the behaviour itself must also be enabled.
        /// </summary>
        public bool isActiveAndEnabled { get { return gameObject != null && gameObject.activeInHierarchy; } }
    }

    /// <summary>
    /// Script base: the engine calls Awake, OnEnable, Start, Update, LateUpdate, OnDisable and
    /// OnDestroy by name, and runs its coroutines on the frame loop.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal readonly List<Engine.Routine> routines = new List<Engine.Routine>();

        internal override void WakeUp()
        {
            if (!awoken)
            {
                awoken = true;
                Engine.Call(this, "Awake");
                if (destroyed) return;
                Engine.Track(this);
            }
            Engine.Call(this, "OnEnable");
        }
        internal override void GoToSleep()
        {
            StopAllCoroutines();
            if (awoken) Engine.Call(this, "OnDisable");
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.Start(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var r in routines.ToArray()) if (r.Root == routine) r.Stop();
        }
        public void StopAllCoroutines() { foreach (var r in routines.ToArray()) r.Stop(); }

        public void Invoke(string methodName, float time)
        {
            Engine.After(time, () => { if (this != null) Engine.Call(this, methodName); }, this, methodName);
        }
        public void CancelInvoke() { Engine.CancelTimers(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelTimers(this, methodName); }

    }

    /// <summary>Copies serialized fields into a clone, pointing references inside the original at the clone.</summary>
    internal static class Cloner
    {
        public static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                bool engineFields = engineType || t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t == typeof(MonoBehaviour) || t == typeof(Component)) continue;
                    bool serialized = engineFields || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!serialized || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    object value = f.GetValue(from);
                    if (!engineFields && !Serializable(f.FieldType)) continue;
                    f.SetValue(to, Copy(value, map, engineFields));
                }
            }
        }

        /// <summary>Script fields the engine would serialize: plain values, objects, arrays and lists of them, events.</summary>
        private static bool Serializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return Serializable(type.GetElementType());
            if (type.IsGenericType) return type.GetGenericTypeDefinition() == typeof(List<>) && Serializable(type.GetGenericArguments()[0]);
            if (typeof(UnityEventBase).IsAssignableFrom(type)) return true;
            return type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object Copy(object value, Dictionary<Object, Object> map, bool engineType)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array a)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), map, engineType), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && !engineType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Copy(item, map, engineType));
                return copy;
            }
            if (value is UnityEventBase ev) return ev.CloneEvent(map);
            // Instances of Serializable classes and other non-engine reference values reach the
            // clone as the same shared reference. Unity's serialization gives the clone its own
            // copy of such fields.
            return value;
        }
    }
}
