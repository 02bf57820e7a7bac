// Stand-in for Unity's serializer rules, message calls and Instantiate's cloning: which fields Unity keeps, how messages are found by name, how a clone copies them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class FieldRules
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, List<FieldInfo>> _serialized = new Dictionary<Type, List<FieldInfo>>();
        static readonly Dictionary<Type, List<FieldInfo>> _copied = new Dictionary<Type, List<FieldInfo>>();

        static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly;

        /// <summary>The fields Unity serializes: public or [SerializeField], not [NonSerialized], static or readonly, of a serializable type.</summary>
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            if (_serialized.TryGetValue(type, out var fields))
                return fields;
            fields = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                    if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType))
                        fields.Add(f);
            return _serialized[type] = fields;
        }

        /// <summary>The fields Instantiate copies: the serialized fields of scripts, and the whole state of the engine's own components.</summary>
        internal static List<FieldInfo> CopiedFields(Type type)
        {
            if (_copied.TryGetValue(type, out var fields))
                return fields;
            fields = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                    if (IsEngineType(t) ? (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && !IsDelegate(f.FieldType)
                        : SerializedFields(type).Contains(f))
                        fields.Add(f);
            return _copied[type] = fields;
        }

        static bool IsDelegate(Type t) => typeof(Delegate).IsAssignableFrom(t)
            || (t.IsGenericType && Array.Exists(t.GetGenericArguments(), IsDelegate));

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsElementType(t.GetGenericArguments()[0]);
            return IsElementType(t);
        }

        static bool IsElementType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray || t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly)
                return false;
            return IsEngineType(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> _cache = new Dictionary<(Type, string, int), MethodInfo>();

        static MethodInfo Find(Type type, string method, int argCount)
        {
            var key = (type, method, argCount);
            if (_cache.TryGetValue(key, out var found))
                return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == method && !m.IsGenericMethod && (m.GetParameters().Length == argCount || m.GetParameters().Length == 0)
                        && (found == null || m.GetParameters().Length == argCount))
                        found = m;
            return _cache[key] = found;
        }

        internal static bool Send(object target, string method, params object[] args)
        {
            var m = Find(target.GetType(), method, args.Length);
            if (m == null)
                return false;
            try
            {
                var result = m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
                // Here, whenever a message method returns an IEnumerator, it is started as a
                // coroutine of its behaviour. Unity runs some messages, such as Start, that way,
                // but not Awake or Update.
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                StandIn.ReportException(e.InnerException);
            }
            return true;
        }

        internal static void SendToGameObject(GameObject go, string method, params object[] args)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed)
                    Send(c, method, args);
        }
    }

    /// <summary>Unity's script life cycle: Awake and OnEnable on activation, OnDisable on deactivation, OnDestroy.</summary>
    internal static class Lifecycle
    {
        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.destroyed)
                return;
            if (StandIn.loading)
            {
                StandIn.deferred.Add(mb);
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake");
            }
            if (mb.enabled && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.live = true;
                StandIn.live.Add(mb);
                Messages.Send(mb, "OnEnable");
                if (!mb.started)
                    StandIn.pendingStart.Add(mb);
            }
        }

        internal static void Deactivate(MonoBehaviour mb, bool objectDeactivated)
        {
            if (objectDeactivated)
                Scheduler.StopAll(mb);
            if (!mb.live)
                return;
            mb.live = false;
            StandIn.live.Remove(mb);
            Messages.Send(mb, "OnDisable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    if (active)
                        Activate(mb);
                    else
                        Deactivate(mb, true);
                }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    ActivationChanged(child.gameObject, active);
        }
    }

    /// <summary>Instantiate: a fresh instance of each object, serialized fields copied, references into the clone remapped.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                map[so] = copy;
                CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                StandIn.Register(copy);
                return copy;
            }
            var source = original as GameObject ?? ((Component)original).gameObject;
            var pairs = new List<(Component, Component)>();
            var clone = CloneObject(source, map, pairs);
            clone.name = source.name + "(Clone)";
            foreach (var (from, to) in pairs)
                CopyFields(from, to, map);
            var t = clone.transform;
            if (parent != null)
            {
                t.parentValue = parent;
                parent.children.Add(t);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation;
            }
            else if (parent == null || worldPositionStays)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            if (clone.activeInHierarchy)
                Lifecycle.ActivationChanged(clone, true);
            return map[original];
        }

        static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name, source.transform.GetType(), source.activeSelf) { tag = source.tag, layer = source.layer };
            map[source] = go;
            foreach (var c in source.components)
            {
                if (c.destroyed)
                    continue;
                var copy = c is Transform ? go.transform : go.AddComponentRaw(c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in source.transform.children)
            {
                var childClone = CloneObject(child.gameObject, map, pairs).transform;
                childClone.parentValue = go.transform;
                go.transform.children.Add(childClone);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in FieldRules.CopiedFields(from.GetType()))
                f.SetValue(to, CloneValue(f.GetValue(from), map, 0));
        }

        static object New(Type type) => type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);

        static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                // Here a null field stays null in the clone. Unity's serializer keeps no null for
                // a field holding a list, an array or a [Serializable] class, so in Unity an
                // instantiated copy gets an empty list or array, or a new instance, in that field.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(CloneValue(array.GetValue(i), map, depth), i);
                    return newArray;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || depth > 10)
                return value;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                    list.Add(CloneValue(item, map, depth));
                return list;
            }
            if (type.Assembly == typeof(object).Assembly || typeof(Delegate).IsAssignableFrom(type))
                return value;
            var copy = type.IsValueType ? value : New(type);
            foreach (var f in FieldRules.CopiedFields(type))
                f.SetValue(copy, CloneValue(f.GetValue(value), map, depth + 1));
            return copy;
        }
    }
}
