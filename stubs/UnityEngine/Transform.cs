// Stand-in for the Unity engine's Transform and RectTransform: a hierarchy where position is the parent's position plus the local one.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        private Vector3 local;
        private Quaternion localRot = Quaternion.identity;
        private Vector3 scale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        internal void AttachParent(Transform p)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = p;
            if (p != null) p.children.Add(this);
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 world = position;
            AttachParent(p);
            if (worldPositionStays) position = world;
            bool isActive = gameObject.activeInHierarchy;
            if (!wasActive && isActive) gameObject.Awaken();
            else if (wasActive && !isActive) gameObject.Sleep();
        }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
        public void SetAsFirstSibling()
        {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(0, this);
        }

        /// <summary>Finds a descendant by a path of names ("a/b/c"), inactive ones included.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in current.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public Transform FindChild(string path) { return Find(path); }

        public Vector3 localPosition { get { return local; } set { local = value; } }
        public Vector3 position
        {
            // World position is the sum of the local positions up the chain, leaving out parent
            // rotation and scale, unlike Unity.
            get { return parentTransform == null ? local : parentTransform.position + local; }
            set { local = parentTransform == null ? value : value - parentTransform.position; }
        }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        /// <summary>
        /// World rotation is just the local one and ignores the parents, unlike Unity, which
        /// combines them.
        /// </summary>
        public Quaternion rotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } }
        public Vector3 eulerAngles { get { return localEulerAngles; } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }

        public void Rotate(Vector3 axis, float angle) { localRot = localRot * Quaternion.AngleAxis(angle, axis); }
        public Vector3 TransformPoint(Vector3 p) { return position + p; }
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 offsetMin;
        public Vector2 offsetMax;

        public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }

    }
}
