// Stand-in for Unity's GameObject: components, a Transform hierarchy, activation with the life cycle messages, tags and layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;

        /// <summary>
        /// Any int is stored as the layer in this stub, while Unity accepts only layers 0 to 31 and
        /// reports an error for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            Type transformType = typeof(Transform);
            if (components != null)
                foreach (var t in components)
                    if (typeof(Transform).IsAssignableFrom(t))
                        transformType = t;
            this.name = name;
            AddComponentRaw(transformType);
            StandIn.Register(this);
            if (components != null)
                foreach (var t in components)
                    if (!typeof(Transform).IsAssignableFrom(t))
                        AddComponent(t);
        }

        internal GameObject(string name, Type transformType, bool active)
        {
            this.name = name;
            activeSelfValue = active;
            AddComponentRaw(transformType);
            StandIn.Register(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parentValue)
                    if (!t.gameObject.activeSelfValue)
                        return false;
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
                return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (was != activeInHierarchy)
                Lifecycle.ActivationChanged(this, !was);
        }

        internal Component AddComponentRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectValue = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return transform.GetType() == type ? null : transform.ReplaceWith(type);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in req.Types)
                    if (t != null && GetComponent(t) == null)
                        AddComponent(t);
            var c = AddComponentRaw(type);
            if (activeInHierarchy)
                Lifecycle.Activate(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (var c in components)
                if (!c.destroyed && c is T t)
                    found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            foreach (var c in go.components)
                if (!c.destroyed && c is T t)
                    found.Add(t);
            foreach (var child in go.transform.children.ToArray())
                Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentValue)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null && !(c is Object o && o == null))
                    return c;
            }
            return default;
        }

        /// <summary>
        /// The name is compared as a whole, so a '/' in it is matched as a plain character, unlike
        /// Unity, which follows it as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var go in StandIn.gameObjects)
                if (go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in StandIn.gameObjects)
                if (go.tag == tag && go.activeInHierarchy)
                    return go;
            return null;
        }
    }
}
