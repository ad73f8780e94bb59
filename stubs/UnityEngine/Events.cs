// Plain stand-in for the Unity engine (UnityEngine.Events), not the engine: events that run their persistent calls
// (set in a view, as the inspector sets them) and then their runtime listeners. The runtime listeners are
// [NonSerialized], so a clone of a control does not share them; its persistent calls point into the clone.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A call set in a view: the method of that name on the target (a component, or every component of a
    /// GameObject that has it), with the argument if there is one.</summary>
    [Serializable]
    public class PersistentCall
    {
        public UnityEngine.Object target;
        public string methodName = "";
        public string argument = "";
        internal void Invoke()
        {
            if (target == null || methodName == "") return;
            object arg = argument == "" ? null : argument;
            if (target is GameObject go) Messages.Send(go, methodName, arg);
            else Messages.Call(target, methodName, arg);
        }
    }

    public abstract class UnityEventBase
    {
        [SerializeField] protected List<PersistentCall> calls = new List<PersistentCall>();
        protected void InvokePersistent() { foreach (var c in calls.ToArray()) c.Invoke(); }
        public override string ToString() => base.ToString() + " " + GetType().FullName;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { InvokePersistent(); foreach (var l in listeners.ToArray()) l(); }
    }
}
