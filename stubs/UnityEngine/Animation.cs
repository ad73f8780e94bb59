// Plain stand-in for the Unity engine (Animator, AnimationClip, AnimationCurve, Keyframe), not the engine.
// The Animator records the state played on each layer and its parameters, and plays nothing (a clip's events,
// as a view sets them, are sent when their state is entered); a curve
// evaluates between its keys as Unity does (cubic Hermite through the keys' tangents).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object { }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public class Animator : Behaviour
    {
        /// <summary>The state layer 0 is in before anything is played (a view may set it, as a controller's default state).</summary>
        [SerializeField] string defaultState = "";
        [NonSerialized] Dictionary<int, string> current = new Dictionary<int, string>();
        [NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] HashSet<string> triggers = new HashSet<string>();

        /// <summary>An event of a state's clip, set in a view as a clip's event is in the editor: when the state is entered
        /// (played, the trigger of its name set, or the default state when the object becomes active) the message goes
        /// to the Animator's object after the time, and again every so often while a looping state (every > 0) lasts.</summary>
        [Serializable] public class ClipEvent { public string state = ""; public float time; public string message = ""; public float every; }
        [SerializeField] List<ClipEvent> clipEvents = new List<ClipEvent>();

        public float speed { get; set; } = 1f;
        public bool isInitialized => isActiveAndEnabled;

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        /// <summary>A trigger stays set until something resets it: the stand-in has no transitions that would use it up.</summary>
        public void SetTrigger(string name) { triggers.Add(name); Entered(name); }
        public void ResetTrigger(string name) => triggers.Remove(name);

        public void Play(string stateName, int layer, float normalizedTime) { current[Math.Max(layer, 0)] = stateName; Entered(stateName); }
        public void CrossFade(string stateName, float transitionDuration) => CrossFade(stateName, transitionDuration, 0);
        public void CrossFade(string stateName, float transitionDuration, int layer) => CrossFade(stateName, transitionDuration, layer, 0f);
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTimeOffset) => Play(stateName, layer, normalizedTimeOffset);
        public void StopPlayback() { }

        internal void Activated() { if (enabled && defaultState != "") Entered(defaultState); }
        void Entered(string state)
        {
            foreach (var e in clipEvents)
                if (e.state == state) Fire(e, e.time);
        }
        void Fire(ClipEvent e, float after) => PlayerLoop.Later(after, () =>
        {
            if (!this || !isActiveAndEnabled) return;
            gameObject.SendMessage(e.message, SendMessageOptions.DontRequireReceiver);
            if (e.every > 0f && StateOf(0) == e.state) Fire(e, e.every);
        });

        string StateOf(int layer) => current.TryGetValue(layer, out var s) ? s : layer == 0 && defaultState != "" ? defaultState : null;

        /// <summary>The clip of the layer's current state (named as the state); none before a state is entered.</summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var state = StateOf(layerIndex);
            return state == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = new AnimationClip { name = state }, weight = 1f } };
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys = new Keyframe[0];

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys { get => (Keyframe[])m_Keys.Clone(); set => m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }

        /// <summary>The value at the time: clamped to the first and last keys, Hermite between two keys
        /// (an infinite tangent holds the earlier key's value, as a stepped key does).</summary>
        public float Evaluate(float time)
        {
            var k = m_Keys;
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 0;
            while (time > k[i + 1].time) i++;
            var a = k[i]; var b = k[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            float m0 = a.outTangent * dt, m1 = b.inTangent * dt;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * m1;
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        /// <summary>Reads a curve in a view: "time:value" keys split by spaces or semicolons, joined by straight
        /// lines, or "time:value:inTangent:outTangent" with the tangents given.</summary>
        internal static AnimationCurve Parse(string text)
        {
            var parts = text.Split(new[] { ' ', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(':').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray()).ToArray();
            var keys = new Keyframe[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                var p = parts[i];
                float Slope(int x, int y) => parts[y][0] == parts[x][0] ? 0f : (parts[y][1] - parts[x][1]) / (parts[y][0] - parts[x][0]);
                float inT = p.Length > 2 ? p[2] : i > 0 ? Slope(i - 1, i) : 0f;
                float outT = p.Length > 3 ? p[3] : i < parts.Length - 1 ? Slope(i, i + 1) : 0f;
                keys[i] = new Keyframe(p[0], p[1], inT, outT);
            }
            return new AnimationCurve(keys);
        }
    }
}
