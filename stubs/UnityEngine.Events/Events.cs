// Stand-in for UnityEngine.Events: UnityAction and UnityEvent. Listeners added in code are not copied by Instantiate,
// as Unity's runtime listeners are not; persistent listeners (wired in the editor, here with UnityEditor.Events'
// UnityEventTools.AddPersistentListener) are serialized: a copy calls the method on the copied target, before the
// runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase { }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [Serializable]
        internal class PersistentCall { public Object target; public string methodName; }

        [NonSerialized] readonly List<UnityAction> m_Calls = new List<UnityAction>();
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }
        public void Invoke()
        {
            foreach (var p in m_PersistentCalls.ToArray()) if (p.target) p.target.GetType().GetMethod(p.methodName, Type.EmptyTypes).Invoke(p.target, null);
            foreach (var call in m_Calls.ToArray()) call();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }
        public void Invoke(T0 arg0) { foreach (var call in m_Calls.ToArray()) call(arg0); }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    // The editor's way of wiring a listener into a prefab: a public method of a UnityEngine.Object.
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call)
        {
            unityEvent.m_PersistentCalls.Add(new UnityEvent.PersistentCall { target = (UnityEngine.Object)call.Target, methodName = call.Method.Name });
        }
    }
}
