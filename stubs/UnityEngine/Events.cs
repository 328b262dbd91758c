// Stand-in for the Unity engine: UnityEngine.Events (UnityEvent with persistent and runtime listeners).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    // A call set up "in the inspector" (by a scene builder). Serialized, so Instantiate copies it and
    // remaps the target into the clone.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public PersistentListenerMode mode;
        public Object objectArgument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;

        internal object Argument
        {
            get
            {
                switch (mode)
                {
                    case PersistentListenerMode.Object: return objectArgument;
                    case PersistentListenerMode.Int: return intArgument;
                    case PersistentListenerMode.Float: return floatArgument;
                    case PersistentListenerMode.String: return stringArgument;
                    default: return boolArgument;
                }
            }
        }

        static Type ArgType(PersistentListenerMode m)
        {
            switch (m)
            {
                case PersistentListenerMode.Int: return typeof(int);
                case PersistentListenerMode.Float: return typeof(float);
                case PersistentListenerMode.String: return typeof(string);
                case PersistentListenerMode.Bool: return typeof(bool);
                default: return typeof(Object);
            }
        }

        // Finds the method by name on the target (public or not, base classes too): with the event's
        // arguments, else with none (EventDefined); with the stored argument's type otherwise.
        internal void Invoke(object[] args, Type[] argTypes)
        {
            // Every stored call runs whenever the event fires. Unity's PersistentCall also keeps a
            // call state and skips calls whose state is Off; this stub has no call state.
            if (target == null || string.IsNullOrEmpty(methodName)) return;
            MethodInfo withArgs = null, noArgs = null;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) { if (noArgs == null) noArgs = m; continue; }
                    if (mode == PersistentListenerMode.EventDefined)
                    {
                        if (ps.Length != argTypes.Length) continue;
                        bool ok = true;
                        for (int i = 0; i < ps.Length; i++) ok &= ps[i].ParameterType.IsAssignableFrom(argTypes[i]);
                        if (ok && withArgs == null) withArgs = m;
                    }
                    else if (mode != PersistentListenerMode.Void && ps.Length == 1 && withArgs == null)
                    {
                        Type want = ArgType(mode), have = ps[0].ParameterType;
                        if (want == typeof(Object) ? typeof(Object).IsAssignableFrom(have) : have == want) withArgs = m;
                    }
                }
            try
            {
                if (withArgs != null) withArgs.Invoke(target, mode == PersistentListenerMode.EventDefined ? args : new[] { Argument });
                else if (noArgs != null && (mode == PersistentListenerMode.EventDefined || mode == PersistentListenerMode.Void)) noArgs.Invoke(target, null);
                else Debug.LogError("UnityEvent: no method " + methodName + " on " + target);
            }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> m_Calls = new List<Delegate>();

        List<PersistentCall> Persistent { get { return m_PersistentCalls ?? (m_PersistentCalls = new List<PersistentCall>()); } }
        List<Delegate> Calls { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }

        public int GetPersistentEventCount() { return Persistent.Count; }
        public Object GetPersistentTarget(int index) { return Persistent[index].target; }
        public string GetPersistentMethodName(int index) { return Persistent[index].methodName; }

        // Host-facing: a persistent call that passes the event's own arguments (or none when the
        // method takes none), as a builder would set it in the inspector.
        public void AddPersistentListener(Object target, string methodName)
        {
            Persistent.Add(new PersistentCall { target = target, methodName = methodName });
        }

        // Host-facing: a persistent call with one fixed argument (Object, int, float, string or bool).
        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            PersistentCall c = new PersistentCall { target = target, methodName = methodName };
            if (argument is int i) { c.mode = PersistentListenerMode.Int; c.intArgument = i; }
            else if (argument is float f) { c.mode = PersistentListenerMode.Float; c.floatArgument = f; }
            else if (argument is string s) { c.mode = PersistentListenerMode.String; c.stringArgument = s; }
            else if (argument is bool b) { c.mode = PersistentListenerMode.Bool; c.boolArgument = b; }
            else if (argument == null || argument is Object) { c.mode = PersistentListenerMode.Object; c.objectArgument = (Object)argument; }
            else throw new ArgumentException("Unsupported persistent argument type " + argument.GetType());
            Persistent.Add(c);
        }

        protected void AddCall(Delegate call) { if (call != null) Calls.Add(call); }
        /// <summary>
        /// Runtime listeners can only be removed one delegate at a time here. Unity's
        /// UnityEventBase also has RemoveAllListeners, which this stub does not define.
        /// </summary>
        protected void RemoveCall(Delegate call) { Calls.RemoveAll(d => d.Equals(call)); }

        // Persistent calls first, then a snapshot of the runtime listeners.
        protected Delegate[] InvokePersistent(object[] args, Type[] argTypes)
        {
            Delegate[] runtime = Calls.ToArray();
            foreach (PersistentCall c in Persistent.ToArray()) c.Invoke(args, argTypes);
            return runtime;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        static readonly object[] none = new object[0];
        static readonly Type[] noTypes = new Type[0];

        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke()
        {
            foreach (Delegate d in InvokePersistent(none, noTypes)) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        static readonly Type[] types = { typeof(T0) };

        /// <summary>
        /// Only AddListener is offered on the one-argument event, while Unity's
        /// UnityEvent&lt;T0&gt; also has RemoveListener. No two-argument event class goes with the
        /// UnityAction&lt;T0, T1&gt; delegate here, unlike Unity's UnityEvent&lt;T0, T1&gt;.
        /// </summary>
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in InvokePersistent(new object[] { arg0 }, types)) ((UnityAction<T0>)d)(arg0);
        }
    }
}
