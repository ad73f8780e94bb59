// Plain stand-in for the Unity engine's player loop, not the engine: one call per frame runs the
// MonoBehaviour messages and coroutines on a simulated clock (fixed 1/30 s frames, no sleeping).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public const float FrameSeconds = 1f / 30f;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => FrameSeconds * timeScale;
        public static float unscaledDeltaTime => FrameSeconds;
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad => time;
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1f;
                return false;
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal string MethodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float resumeAt;
        internal bool done;
        internal int lastStepFrame;
    }

    /// <summary>The frame driver that the host calls; it plays the part of Unity's player loop.</summary>
    public static class PlayerLoop
    {
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(float due, Action action)> timers = new List<(float, Action)>();
        static readonly HashSet<Component> awoken = new HashSet<Component>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly HashSet<Component> onEnabled = new HashSet<Component>();

        public static bool QuitRequested { get; internal set; }

        internal static void CallMessage(object target, string name)
        {
            var m = Messages.Find(target.GetType(), name, 0);
            if (m == null) return;
            try { Messages.Invoke(m, target, new object[0]); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb) || awoken.Contains(c)) return;
            awoken.Add(c);
            CallMessage(c, "Awake");
            if (!c.destroyed && mb.enabled && c.gameObject.activeInHierarchy) Enable(mb);
        }
        static void Enable(MonoBehaviour mb)
        {
            if (onEnabled.Add(mb)) CallMessage(mb, "OnEnable");
        }
        static void Disable(MonoBehaviour mb)
        {
            if (onEnabled.Remove(mb)) CallMessage(mb, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b, bool now)
        {
            if (!(b is MonoBehaviour mb)) return;
            if (!awoken.Contains(mb)) { if (now) Awaken(mb); return; }
            if (now) Enable(mb); else Disable(mb);
        }

        internal static void ActivationChanged(GameObject go, bool now, bool childrenToo = true)
        {
            foreach (var c in go.components.ToArray())
            {
                if (now && c is Animator animator && !c.destroyed) animator.Activated();
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                if (now)
                {
                    if (!awoken.Contains(mb)) Awaken(mb);
                    else if (mb.enabled) Enable(mb);
                }
                else
                {
                    if (mb.enabled) Disable(mb);
                    StopCoroutines(mb, x => true);
                }
            }
            if (!childrenToo) return;
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, now);
        }

        internal static void Destroyed(Component c, bool wasActive)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (wasActive) Disable(mb);
            StopCoroutines(mb, x => true);
            if (awoken.Remove(mb)) CallMessage(mb, "OnDestroy");
            started.Remove(mb);
        }

        internal static void QueueDestroy(Object o) { if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o); }
        internal static void Later(float delay, Action a) => timers.Add((Time.time + delay, a));

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { Owner = owner, MethodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.ToArray())
                if (c.Owner == owner && which(c)) { c.done = true; coroutines.Remove(c); }
        }

        static void Step(Coroutine c)
        {
            c.waitingOn = null;
            c.lastStepFrame = Time.frameCount;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                c.waitingOn = y ?? c;
                return;
            }
        }
        static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            var y = c.waitingOn;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (y is WaitForSeconds) return Time.time >= c.resumeAt;
            if (y is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (y is Coroutine other && other != c) return other.done;
            return true;
        }

        static void RunCoroutines(bool endOfFrame, int frame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.Owner == null || c.Owner.destroyed || !c.Owner.gameObject.activeInHierarchy) continue;
                if (c.lastStepFrame == frame && !(endOfFrame && c.waitingOn is WaitForEndOfFrame)) continue;
                if (Ready(c, endOfFrame)) Step(c);
            }
        }

        static IEnumerable<MonoBehaviour> LiveBehaviours() =>
            GameObject.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray())
                .OfType<MonoBehaviour>().Where(mb => !mb.destroyed && mb.enabled && awoken.Contains(mb));

        /// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, end of frame, then destruction.</summary>
        public static void RunFrame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Time.unscaledTime += Time.unscaledDeltaTime;
            int frame = Time.frameCount;
            // FixedUpdate is never sent in this stub; Unity sends it on its fixed step before
            // Update.
            foreach (var mb in LiveBehaviours().ToArray())
                if (!mb.destroyed && started.Add(mb)) CallMessage(mb, "Start");
            foreach (var mb in LiveBehaviours().ToArray())
                if (!mb.destroyed && mb.isActiveAndEnabled && started.Contains(mb)) CallMessage(mb, "Update");
            RunCoroutines(false, frame);
            foreach (var t in timers.Where(t => t.due <= Time.time).ToArray()) { timers.Remove(t); t.action(); }
            foreach (var mb in LiveBehaviours().ToArray())
                if (!mb.destroyed && mb.isActiveAndEnabled && started.Contains(mb)) CallMessage(mb, "LateUpdate");
            RunCoroutines(true, frame);
            foreach (var o in pendingDestroy.ToArray()) { pendingDestroy.Remove(o); Object.DestroyImmediate(o); }
        }

        /// <summary>Runs frames until the given game (scaled) seconds have passed, or the game quits.</summary>
        public static void RunFor(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end - 0.0001f && !QuitRequested) RunFrame();
        }

        /// <summary>Sends OnApplicationQuit to every live behaviour, as Unity does when the player quits.</summary>
        public static void Shutdown()
        {
            // This stub sends only OnApplicationQuit; after it Unity also sends OnDisable and
            // OnDestroy as it unloads the scene.
            foreach (var mb in LiveBehaviours().ToArray()) CallMessage(mb, "OnApplicationQuit");
            QuitRequested = true;
        }

        /// <summary>Clears the scene and the clock, so that a test can boot again in the same process.</summary>
        public static void ResetWorld()
        {
            foreach (var root in GameObject.Roots()) root.DestroyNow();
            coroutines.Clear(); pendingDestroy.Clear(); timers.Clear();
            awoken.Clear(); started.Clear(); onEnabled.Clear();
            Time.time = 0; Time.unscaledTime = 0; Time.frameCount = 0; Time.timeScale = 1f;
            QuitRequested = false;
            Input.Reset();
            Resources.ClearCache();
            PlayerPrefs.Reload();
        }
    }
}
