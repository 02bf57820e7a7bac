// Stand-in for Unity's Component, Behaviour, MonoBehaviour and ScriptableObject: what the scripts derive from.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectValue;
        [NonSerialized] internal bool awoken;

        public GameObject gameObject => gameObjectValue;
        public Transform transform => gameObjectValue.transform;
        public override string name { get => gameObjectValue.name; set => gameObjectValue.name = value; }
        public string tag { get => gameObjectValue.tag; set => gameObjectValue.tag = value; }

        public bool CompareTag(string tag) => gameObjectValue.tag == tag;
        public T GetComponent<T>() => gameObjectValue.GetComponent<T>();
        public T[] GetComponents<T>() => gameObjectValue.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObjectValue.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObjectValue.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObjectValue.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectValue.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObjectValue.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        [NonSerialized] internal bool live;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && !destroyed)
                {
                    if (value)
                        Lifecycle.Activate(mb);
                    else
                        Lifecycle.Deactivate(mb, false);
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Scheduler.Start(this, routine);

        public void StopCoroutine(Coroutine routine) => Scheduler.Stop(routine);

        public void StopAllCoroutines() => Scheduler.StopAll(this);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            StandIn.Register(so);
            return so;
        }
    }
}
