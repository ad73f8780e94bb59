// Plain stand-in for the Unity engine's serialization, not the engine: the defaults Unity gives unset
// fields, blank placeholders for unset engine references (in place of scene and prefab content), and
// Instantiate as a real clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// In this stub every unset engine reference on a scene component gets a blank placeholder
    /// object (a new child GameObject, a clone of a Views prefab, or a fresh asset) so the game can
    /// run without scene content, whereas Unity leaves an unassigned reference null; nested
    /// [Serializable] classes are filled only below depth 8.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    public static class Serialization
    {
        public const int MaxPlaceholderDepth = 3;
        [ThreadStatic] static int buildingAsset;
        static readonly HashSet<Type> filling = new HashSet<Type>();
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        internal static readonly HashSet<(object, FieldInfo)> explicitlySet = new HashSet<(object, FieldInfo)>();

        internal static bool BuildingAsset => buildingAsset > 0;
        internal static void BeginAsset() => buildingAsset++;
        internal static void EndAsset() => buildingAsset--;

        static bool IsStubType(Type t) => t.Assembly == typeof(Object).Assembly;

        /// <summary>The fields Unity would serialize: public or [SerializeField], not static, readonly or [NonSerialized].
        /// For the stand-in's own types every instance field counts, so their state survives a clone.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    bool own = IsStubType(t) && t.Namespace != null;
                    if (own && (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform))) continue;
                    if (!own && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }

        static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
            && t.GetCustomAttribute<SerializableAttribute>() != null && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            && !typeof(IDictionary).IsAssignableFrom(t);

        /// <summary>Gives unset fields what Unity gives them, and unset engine references a blank placeholder.</summary>
        public static void FillDefaults(object target, GameObject owner, int depth)
        {
            var type = target.GetType();
            bool added = filling.Add(type);
            try
            {
                foreach (var f in Fields(type))
                {
                    var ft = f.FieldType;
                    var value = f.GetValue(target);
                    if (value != null && !(value is Object o && !o)) { if (IsSerializableClass(ft) && !ft.IsValueType) FillDefaults(value, owner, depth + 1); continue; }
                    if (explicitlySet.Contains((target, f))) continue;
                    if (ft == typeof(string)) f.SetValue(target, "");
                    else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                    else if (typeof(Object).IsAssignableFrom(ft)) { if (!IsStubType(type) || target is ScriptableObject) f.SetValue(target, Placeholder(ft, f.Name, owner, depth)); }
                    else if (IsSerializableClass(ft) && depth < 8)
                    {
                        var inner = Activator.CreateInstance(ft, true);
                        FillDefaults(inner, owner, depth + 1);
                        f.SetValue(target, inner);
                    }
                }
            }
            finally { if (added) filling.Remove(type); }
        }

        static Object Placeholder(Type ft, string fieldName, GameObject owner, int depth)
        {
            if (ft.IsAbstract || ft == typeof(Object) || depth >= MaxPlaceholderDepth || filling.Contains(ft)) return null;
            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
            {
                if (owner == null) return null;
                GameObject go = null;
                if (ft != typeof(GameObject) && ft != typeof(Transform) && ft != typeof(RectTransform) && Resources.HasView("Views/" + ft.Name))
                {
                    var prefab = Resources.Load<GameObject>("Views/" + ft.Name);
                    if (prefab != null && prefab.GetComponent(ft) != null) { go = (GameObject)Cloner.Clone(prefab, owner.transform, false, null); go.name = fieldName; }
                }
                if (go == null)
                {
                    go = new GameObject(fieldName, owner.isAsset);
                    go.transform.SetParent(owner.transform, false);
                    if (ft != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(ft))
                    {
                        filling.Add(ft);
                        try
                        {
                            var c = (Component)Activator.CreateInstance(ft, true);
                            go.AddLoaded(c);
                            FillDefaults(c, go, depth + 1);
                            if (go.activeInHierarchy) PlayerLoop.Awaken(c);
                        }
                        finally { filling.Remove(ft); }
                    }
                }
                return ft == typeof(GameObject) ? (Object)go : go.GetComponent(ft);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(ft))
            {
                filling.Add(ft);
                try { var so = ScriptableObject.CreateInstance(ft); so.name = fieldName; return so; }
                finally { filling.Remove(ft); }
            }
            var asset = (Object)Activator.CreateInstance(ft, true);
            asset.name = fieldName;
            return asset;
        }

        /// <summary>Moves a hierarchy between the asset side (prefabs: no messages) and the scene.</summary>
        internal static void MarkAsset(GameObject go, bool asset)
        {
            foreach (var g in go.SelfAndDescendants()) g.isAsset = asset;
            if (go.transform.parent == null) GameObject.SetRoot(go, true);
            if (!asset && go.activeInHierarchy) PlayerLoop.ActivationChanged(go, true);
        }

        internal static object CopyValue(object value, Dictionary<Object, Object> map, Type declared)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, null), i);
                    return na;
            }
            var t = value.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value) nl.Add(CopyValue(item, map, null));
                return nl;
            }
            if ((t.IsClass && IsSerializableClass(t)) || (t.IsValueType && !t.IsPrimitive && !t.IsEnum && IsStubType(t) == false && t.GetCustomAttribute<SerializableAttribute>() != null))
            {
                var copy = t.IsValueType ? value : Activator.CreateInstance(t, true);
                foreach (var f in Fields(t)) f.SetValue(copy, CopyValue(f.GetValue(value), map, f.FieldType));
                return copy;
            }
            return value;
        }
    }

    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneHierarchy(go, parent, worldStays, position);
            if (original is Component c)
            {
                var root = CloneHierarchy(c.gameObject, parent, worldStays, position);
                int index = c.gameObject.components.IndexOf(c);
                return root.components[index];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            var map = new Dictionary<Object, Object> { [original] = copy };
            foreach (var f in Serialization.Fields(original.GetType())) f.SetValue(copy, Serialization.CopyValue(f.GetValue(original), map, f.FieldType));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneHierarchy(GameObject original, Transform parent, bool worldStays, Vector3? position)
        {
            var map = new Dictionary<Object, Object>();
            GameObject root;
            Serialization.BeginAsset();
            try { root = Build(original, map); }
            finally { Serialization.EndAsset(); }
            root.name = original.name + "(Clone)";
            foreach (var pair in map)
            {
                if (!(pair.Key is Component src) || src is Transform) continue;
                var dst = pair.Value;
                foreach (var f in Serialization.Fields(src.GetType())) f.SetValue(dst, Serialization.CopyValue(f.GetValue(src), map, f.FieldType));
            }
            if (parent != null)
            {
                root.transform.SetParent(parent, false);
                // With worldStays and no explicit position only the original's world position is
                // restored here; Unity's Instantiate with a parent in world space also keeps the
                // world rotation.
                if (worldStays && !position.HasValue) root.transform.position = original.transform.position;
            }
            if (position.HasValue) root.transform.position = position.Value;
            bool asset = parent != null && parent.gameObject.isAsset;
            Serialization.MarkAsset(root, asset);
            return root;
        }

        static GameObject Build(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true) { tag = src.tag, layer = src.layer };
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            var st = (RectTransform)src.transform; var dt = (RectTransform)go.transform;
            map[st] = dt;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            dt.sizeDelta = st.sizeDelta; dt.pivot = st.pivot; dt.anchorMin = st.anchorMin; dt.anchorMax = st.anchorMax;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AddLoaded(nc);
                if (c is Behaviour b) ((Behaviour)nc).SetEnabledSilently(b.enabled);
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
            {
                var nchild = Build(child.gameObject, map);
                nchild.transform.SetParent(dt, false);
            }
            return go;
        }
    }
}
