// Plain stand-in for the Unity engine (Component, Behaviour, MonoBehaviour), not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Components reach their GameObject through the owner that Attach sets, and hand lookups, tags
    /// and messages on to it. Enabling, destruction and coroutines are reported to PlayerLoop.
    /// Messages finds a method by name on the type and its base types, and caches misses as well as
    /// hits. It converts a string argument to the parameter's type, which is how the string
    /// arguments of PersistentCall reach typed parameters.
    /// </summary>
    public class Component : Object
    {
        GameObject owner;
        internal void Attach(GameObject go) => owner = go;

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public override string name { get => owner != null ? owner.name : base.name; set { if (owner != null) owner.name = value; else base.name = value; } }
        public string tag { get => owner.tag; set => owner.tag = value; }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

        public void SendMessageUpwards(string methodName) => owner.SendMessageUpwards(methodName);
        public void SendMessageUpwards(string methodName, object value) => owner.SendMessageUpwards(methodName, value);

        internal virtual void DestroyNow()
        {
            // A Transform is left alone here with nothing logged, whereas Unity refuses to destroy
            // a Transform and logs an error.
            if (destroyed || this is Transform) return;
            bool wasActive = owner != null && owner.activeInHierarchy;
            PlayerLoop.Destroyed(this, wasActive);
            destroyed = true;
            owner?.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (gameObject != null && gameObject.activeInHierarchy) PlayerLoop.EnabledChanged(this, value);
            }
        }
        internal void SetEnabledSilently(bool value) => isEnabled = value;
        public bool isActiveAndEnabled => isEnabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, value == null ? new object[0] : new[] { value });
            return PlayerLoop.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) PlayerLoop.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(string methodName) => PlayerLoop.StopCoroutines(this, c => c.MethodName == methodName);
        public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this, c => true);
    }

    /// <summary>Finds and calls methods by name, private ones too, as Unity's messages do.</summary>
    public static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        public static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (cache.TryGetValue(key, out var found)) return found;
            for (int pass = 0; pass < 2 && found == null; pass++)
                for (var t = type; t != null && found == null; t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var ps = m.GetParameters();
                        // First a method with exactly that many parameters, then one whose further parameters are optional.
                        bool fits = pass == 0 ? ps.Length == argCount : ps.Length > argCount && ps.Skip(argCount).All(p => p.IsOptional);
                        if (m.Name == name && !m.IsGenericMethodDefinition && fits) { found = m; break; }
                    }
            cache[key] = found;
            return found;
        }

        /// <summary>Calls the method on every component of the object that has it; true when one did.</summary>
        public static bool Send(GameObject go, string name, object value)
        {
            bool any = false;
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed || !(c is MonoBehaviour)) continue;
                if (Call(c, name, value)) any = true;
            }
            return any;
        }

        public static bool Call(object target, string name, object value)
        {
            var m = value == null ? Find(target.GetType(), name, 0) ?? Find(target.GetType(), name, 1) : Find(target.GetType(), name, 1) ?? Find(target.GetType(), name, 0);
            if (m == null) return false;
            var ps = m.GetParameters();
            var args = ps.Select(p => p.DefaultValue).ToArray();
            if (ps.Length > 0 && (value != null || !ps[0].IsOptional)) args[0] = Convert(value, ps[0].ParameterType);
            try { Invoke(m, target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            var result = m.Invoke(m.IsStatic ? null : target, args);
            if (result is IEnumerator routine && target is MonoBehaviour mb && m.ReturnType == typeof(IEnumerator)) mb.StartCoroutine(routine);
            return result;
        }

        public static object Convert(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (value is string s)
            {
                if (type.IsEnum) return Enum.Parse(type, s, true);
                if (type == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
                if (type == typeof(Vector3) || type == typeof(Vector2))
                {
                    var f = s.Split(',').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    var v = new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f);
                    return type == typeof(Vector3) ? (object)v : (Vector2)v;
                }
                return System.Convert.ChangeType(s, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
