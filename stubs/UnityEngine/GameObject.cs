// Plain stand-in for the Unity engine (UnityEngine.GameObject), not the engine: components, activation, lookups and messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each GameObject keeps its components in a list whose first entry is the transform added at
    /// construction. Objects not built as assets go on a static root list, which the name and tag
    /// lookups walk. Active in hierarchy means not destroyed, not an asset, and active along with
    /// every parent.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        bool active = true;
        static readonly List<GameObject> roots = new List<GameObject>();

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asAsset)
        {
            this.name = name;
            isAsset = asAsset || Serialization.BuildingAsset;
            // Every object gets a RectTransform here, whereas Unity gives a plain Transform.
            var rt = new RectTransform();
            rt.Attach(this);
            components.Add(rt);
            if (!isAsset) roots.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is taken as a tag, and a tag search with an unknown tag gives null or an
        /// empty array, whereas Unity throws for a tag that is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && !isAsset && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal static void SetRoot(GameObject go, bool isRoot)
        {
            roots.Remove(go);
            if (isRoot && !go.isAsset && !go.destroyed) roots.Add(go);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (var r in roots.ToArray())
                foreach (var go in r.SelfAndDescendants()) yield return go;
        }
        internal static IEnumerable<GameObject> Roots() => roots.ToArray();

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in transform.children.ToArray())
                foreach (var go in child.gameObject.SelfAndDescendants()) yield return go;
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (was != now) PlayerLoop.ActivationChanged(this, now);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            Serialization.FillDefaults(c, this, 0);
            if (activeInHierarchy) PlayerLoop.Awaken(c);
            return c;
        }
        internal void AddLoaded(Component c) { c.Attach(this); components.Add(c); }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            Collect(this, type, includeInactive, list);
            return list.ToArray();
        }
        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list)
        {
            // Only the starting object's own flag is checked, not its parents', so a search from
            // under an inactive parent still finds components, which Unity would skip.
            if (!includeInactive && !go.active) return;
            list.AddRange(go.GetComponents(type));
            foreach (var child in go.transform.children.ToArray()) Collect(child.gameObject, type, includeInactive, list);
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.Trim('/').Split(new[] { '/' }, 2);
                var root = roots.FirstOrDefault(r => r.name == parts[0] && r.activeInHierarchy);
                var t = root == null ? null : root.transform.Find(parts[1]);
                return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
            }
            return SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindGameObjectWithTag(string tag) => SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, object value) => SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            for (var t = transform; t != null; t = t.parent) any |= Messages.Send(t.gameObject, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            bool wasActive = activeInHierarchy;
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyNow();
            if (wasActive) PlayerLoop.ActivationChanged(this, false, childrenToo: false);
            foreach (var c in components.ToArray()) PlayerLoop.Destroyed(c, wasActive);
            foreach (var c in components) c.destroyed = true;
            transform.SetParent(null);
            roots.Remove(this);
            destroyed = true;
        }
    }
}
