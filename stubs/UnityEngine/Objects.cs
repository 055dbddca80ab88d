// Stand-in for part of the Unity engine, written for this project so its scripts run on Mono:
// Object, GameObject, the component classes, Transform/RectTransform, camera, colliders and raycasts.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal int id = ++lastId;
        internal bool destroyed;
        string m_name = "";

        public virtual string name { get => m_name; set => m_name = value; }

        static bool Dead(Object o) => (object)o == null || o.destroyed;
        /// <summary>False for null and for a destroyed object, as in Unity.</summary>
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && destroyed);
        public override int GetHashCode() => id;

        /// <summary>Queues the object for destruction at the end of the frame (after t seconds).</summary>
        public static void Destroy(Object obj, float t = 0f) => Engine.QueueDestroy(obj, t);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Engine.Clone(original, parent, true, position, rotation);

        /// <summary>Copy of a non-scene object (a texture, a sprite).</summary>
        internal virtual Object CloneAsset()
        {
            var o = (Object)MemberwiseClone();
            o.id = ++lastId;
            return o;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly RectTransform rt = new RectTransform();
        internal bool m_active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool root)
        {
            this.name = name;
            rt.gameObject = this;
            components.Add(rt);
            if (root) Engine.roots.Add(rt);
        }

        public Transform transform => rt;
        /// <summary>
        /// Any string is accepted as a tag, whereas Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && !destroyed && (rt.m_parent == null || rt.m_parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_active == value || destroyed) return;
            bool was = activeInHierarchy;
            m_active = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return rt;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: " + type + " is not a component that can be added");
                return null;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.Added(c);
            return c;
        }

        internal Component Get(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        /// <summary>Unity's lookup; while AUTO-CREATE is on, a missing engine component is added.</summary>
        public Component GetComponent(Type type) => Get(type) ?? (Engine.AutoCreate > 0 ? Engine.AutoAdd(this, type) : null);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var found = Collect<T>(includeInactive, true, false);
            return found.Length > 0 ? found[0] : default;
        }
        /// <summary>Depth first, this object included; objects inactive in the hierarchy are skipped unless asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Collect<T>(includeInactive, false, false);

        T[] Collect<T>(bool inactive, bool first, bool selfOnly)
        {
            var list = new List<T>();
            if (selfOnly || inactive || activeInHierarchy) Walk(this, list, inactive, first, selfOnly);
            return list.ToArray();
        }
        static bool Walk<T>(GameObject g, List<T> into, bool inactive, bool first, bool selfOnly)
        {
            foreach (var c in g.components)
                if (c is T t) { into.Add(t); if (first) return true; }
            if (selfOnly) return false;
            foreach (var ch in g.rt.children)
                if ((inactive || ch.gameObject.m_active) && Walk(ch.gameObject, into, inactive, first, false)) return true;
            return false;
        }

        /// <summary>An active object by name at any depth, or by path when the name has a '/'.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int cut = path.IndexOf('/');
                string first = cut < 0 ? path : path.Substring(0, cut);
                foreach (var r in Engine.roots.ToArray())
                {
                    if (r.name != first || !r.gameObject.m_active) continue;
                    var t = cut < 0 ? r : Engine.Find(r, path.Substring(cut + 1), false);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var r in Engine.roots.ToArray())
            {
                var g = FindActive(r, x => x.name == name);
                if (g != null) return g;
            }
            return null;
        }

        static GameObject FindActive(Transform t, Func<GameObject, bool> match)
        {
            if (!t.gameObject.m_active) return null;
            if (match(t.gameObject)) return t.gameObject;
            foreach (var c in t.children)
            {
                var g = FindActive(c, match);
                if (g != null) return g;
            }
            return null;
        }

        /// <summary>The active object with this tag; while AUTO-CREATE is on, a missing one is made as a root.</summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var r in Engine.roots.ToArray())
            {
                var g = FindActive(r, x => x.tag == tag);
                if (g != null) return g;
            }
            // Any tag string that matches no active object gives null here (or a new root under
            // AUTO-CREATE), whereas Unity throws for a tag that is not defined.
            return Engine.AutoCreate > 0 ? new GameObject(tag) { tag = tag } : null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        /// <summary>Called on a copy made by Instantiate once its fields are set.</summary>
        internal virtual void OnCloned() { }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                Engine.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled => m_enabled && !destroyed && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        /// <summary>Stops the running coroutine that was started with this same enumerator, if any.</summary>
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => ReferenceEquals(c.root, routine));
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);
        /// <summary>Calls the named method (any visibility, no arguments) after time seconds.</summary>
        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform() { }

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent || destroyed) return;
            for (var a = p; a != null; a = a.m_parent)
                if (a == this) { Debug.LogError("SetParent: " + name + " can't be its own descendant's child"); return; }
            bool was = gameObject.activeInHierarchy;
            Vector3 world = position;
            Siblings.Remove(this);
            m_parent = p;
            Siblings.Add(this);
            // Only the world position is kept across the reparent, whereas Unity's SetParent with
            // worldPositionStays also keeps the world rotation and scale.
            if (worldPositionStays) position = world;
            Engine.ActiveChanged(gameObject, was);
        }

        internal List<Transform> Siblings => m_parent == null ? Engine.roots : m_parent.children;

        /// <summary>Direct children by name along a '/' path, inactive ones too. In AUTO-CREATE mode missing
        /// segments are created as empty active objects.</summary>
        public Transform Find(string path) => Engine.Find(this, path, Engine.AutoCreate > 0);
        public Transform GetChild(int index) => children[index];
        public int childCount => children.Count;
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            s.Remove(this);
            s.Insert(Mathf.Clamp(index, 0, s.Count), this);
        }
        public int GetSiblingIndex() => Siblings.IndexOf(this);

        public virtual Vector3 localPosition { get; set; }
        /// <summary>World position: the sum of local positions up the chain (scale and rotation ignored).</summary>
        public Vector3 position
        {
            get => m_parent == null ? localPosition : m_parent.position + localPosition;
            set => localPosition = m_parent == null ? value : value - m_parent.position;
        }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        /// <summary>
        /// The world rotation here is just the local rotation, with the parents' rotations not
        /// combined as they are in Unity.
        /// </summary>
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
    }

    /// <summary>Unity's anchor model: size = sizeDelta + (anchorMax - anchorMin) * parent size.</summary>
    public sealed class RectTransform : Transform
    {
        public enum Edge { Left, Right, Top, Bottom }

        internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_pivot = new Vector2(0.5f, 0.5f), m_sizeDelta = new Vector2(100, 100);
        internal Vector3 m_pos;
        internal RectTransform() { }

        public Vector2 anchoredPosition { get => m_pos; set => m_pos = new Vector3(value.x, value.y, m_pos.z); }
        public Vector3 anchoredPosition3D { get => m_pos; set => m_pos = value; }
        public Vector2 sizeDelta { get => m_sizeDelta; set => m_sizeDelta = value; }
        public Vector2 anchorMin { get => m_anchorMin; set => m_anchorMin = value; }
        public Vector2 pivot { get => m_pivot; set => m_pivot = value; }

        Rect ParentRect => m_parent is RectTransform p ? p.rect : default;
        public Rect rect
        {
            get
            {
                var ps = ParentRect.size;
                var s = new Vector2(m_sizeDelta.x + (m_anchorMax.x - m_anchorMin.x) * ps.x, m_sizeDelta.y + (m_anchorMax.y - m_anchorMin.y) * ps.y);
                return new Rect(-m_pivot.x * s.x, -m_pivot.y * s.y, s.x, s.y);
            }
        }

        /// <summary>Where anchoredPosition is measured from, in the parent's local space.</summary>
        Vector3 AnchorReference()
        {
            var pr = ParentRect;
            float ax = m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x;
            float ay = m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y;
            return new Vector3(pr.x + ax * pr.width, pr.y + ay * pr.height, 0);
        }
        public override Vector3 localPosition { get => AnchorReference() + m_pos; set => m_pos = value - AnchorReference(); }

        /// <summary>Anchors the axis to the parent's edge and places the rect inset from it, size long.</summary>
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool far = edge == Edge.Top || edge == Edge.Right;
            float a = far ? 1 : 0;
            m_anchorMin[axis] = a;
            m_anchorMax[axis] = a;
            m_sizeDelta[axis] = size;
            var p = anchoredPosition;
            p[axis] = far ? -inset - size * (1 - m_pivot[axis]) : inset + size * m_pivot[axis];
            anchoredPosition = p;
        }

        internal void CopyFrom(RectTransform o)
        {
            m_anchorMin = o.m_anchorMin; m_anchorMax = o.m_anchorMax; m_pivot = o.m_pivot; m_sizeDelta = o.m_sizeDelta;
            m_pos = o.m_pos; localScale = o.localScale; localRotation = o.localRotation;
        }
    }

    public class Collider : Component { }
    public class BoxCollider : Collider { }

    public class Camera : Behaviour
    {
        static Camera cached;
        /// <summary>Made on first use (again after a Reset).</summary>
        public static Camera main
        {
            get
            {
                // With no camera yet, one is created and tagged MainCamera, whereas Unity returns
                // null when no enabled camera has that tag.
                if (cached == null) cached = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                return cached;
            }
        }
        /// <summary>
        /// The ray starts at the screen point itself and points along +z, whatever this camera's
        /// position or projection, whereas Unity casts it from the camera through that pixel.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(pos, Vector3.forward);
    }

    public static class Physics
    {
        /// <summary>Hits the first Collider on Engine.PointerTarget or its ancestors, at Engine.MousePosition.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            // The ray argument is never read, so the hit comes from Engine.PointerTarget alone and
            // not from casting the ray against colliders as Unity does.
            var target = Engine.PointerTarget;
            if (target == null || !target.activeInHierarchy) return false;
            for (var t = target.transform; t != null; t = t.parent)
                if (t.gameObject.Get(typeof(Collider)) is Collider c)
                {
                    hitInfo.collider = c;
                    hitInfo.point = Engine.MousePosition;
                    return true;
                }
            return false;
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>The screen's origin is the root canvas's lower-left corner; the result is relative to the
        /// rect's pivot, as in Unity.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The cam argument is ignored and the answer is always true, whereas Unity uses the
            // camera to project the point and returns false when it misses the rect's plane.
            Transform root = rect;
            while (root.parent != null) root = root.parent;
            Vector3 origin = root.position + (Vector3)((RectTransform)root).rect.position;
            localPoint = origin + (Vector3)screenPoint - rect.position;
            return true;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
}
