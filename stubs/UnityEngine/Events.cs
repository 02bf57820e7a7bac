// Stand-in for Unity's UnityEngine.Events: UnityEvent calls its persistent (scene-wired, serialized) calls, then its runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>A call wired in the editor: a public instance method of <see cref="target"/>, found by name when invoked.</summary>
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] Object _target;
        [SerializeField] string _methodName;
        [SerializeField] bool _hasArgument;
        [SerializeField] object _argument;

        public PersistentCall(Object target, string methodName) { _target = target; _methodName = methodName; }

        /// <summary>A call with a fixed argument (an int, float, string, bool or Object set in the inspector).</summary>
        public PersistentCall(Object target, string methodName, object argument) : this(target, methodName)
        {
            _hasArgument = true;
            _argument = argument;
        }

        internal object[] Arguments(MethodInfo m, object[] eventArgs)
            => m.GetParameters().Length == 0 ? null : _hasArgument ? new[] { _argument } : eventArgs;

        public Object target => _target;
        public string methodName => _methodName;

        /// <summary>The method taking the event's arguments, else one taking none; null if there is neither.</summary>
        internal MethodInfo Find(Type[] argTypes)
        {
            if (ReferenceEquals(_target, null) || string.IsNullOrEmpty(_methodName))
                return null;
            MethodInfo none = null;
            foreach (var m in _target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name != _methodName || m.IsGenericMethodDefinition)
                    continue;
                var ps = m.GetParameters();
                if (_hasArgument)
                {
                    if (ps.Length == 1 && (_argument == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(_argument)))
                        return m;
                }
                else if (ps.Length == 0)
                    none = none ?? m;
                else if (ps.Length == argTypes.Length && argTypes.Length > 0)
                {
                    bool fits = true;
                    for (int i = 0; i < ps.Length && fits; i++)
                        fits = ps[i].ParameterType.IsAssignableFrom(argTypes[i]);
                    if (fits)
                        return m;
                }
            }
            return none;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> _persistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> _calls = new List<Delegate>();

        List<PersistentCall> Persistent => _persistentCalls ?? (_persistentCalls = new List<PersistentCall>());
        List<Delegate> Calls => _calls ?? (_calls = new List<Delegate>());

        public IReadOnlyList<PersistentCall> persistentCalls => Persistent;

        /// <summary>What the editor does when a call is wired in the inspector: the target must have a public method of that name.</summary>
        public void AddPersistentListener(Object target, string methodName) => AddPersistentCall(new PersistentCall(target, methodName));

        public void AddPersistentListener(Object target, string methodName, object argument)
            => AddPersistentCall(new PersistentCall(target, methodName, argument));

        void AddPersistentCall(PersistentCall call)
        {
            if (call.Find(ArgumentTypes) == null)
                throw new ArgumentException("No public method " + call.methodName + " usable by this event on " + call.target);
            Persistent.Add(call);
        }

        /// <summary>Removes the runtime listeners; the persistent calls stay.</summary>
        public void RemoveAllListeners() => Calls.Clear();

        protected abstract Type[] ArgumentTypes { get; }

        protected void AddCall(Delegate call) { if (call != null) Calls.Add(call); }

        protected void RemoveCall(Delegate call) => Calls.RemoveAll(d => d.Equals(call));

        /// <summary>Persistent calls first (skipping destroyed targets), then a snapshot of the runtime listeners.</summary>
        protected void InvokeAll(object[] args, Action<Delegate> callRuntime)
        {
            foreach (var call in Persistent.ToArray())
            {
                if (call.target == null)
                    continue;
                var m = call.Find(ArgumentTypes);
                if (m == null)
                    continue;
                try
                {
                    m.Invoke(call.target, call.Arguments(m, args));
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            foreach (var d in Calls.ToArray())
                callRuntime(d);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        static readonly Type[] _types = new Type[0];
        protected override Type[] ArgumentTypes => _types;
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() => InvokeAll(null, d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        static readonly Type[] _types = { typeof(T0) };
        protected override Type[] ArgumentTypes => _types;
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0));
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        static readonly Type[] _types = { typeof(T0), typeof(T1) };
        protected override Type[] ArgumentTypes => _types;
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(new object[] { arg0, arg1 }, d => ((UnityAction<T0, T1>)d)(arg0, arg1));
    }
}
