/*
 * Gives each subclass T one shared instance, found in the scene or created on first access, and
 * runs the subclass's OnAwake once via Init. The instance's root object persists across scene
 * loads; extra copies lose only their component.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
    /// <summary>
    /// MonoBehaviour singleton
    /// </summary>
    public abstract class SingletonMB<T> : MonoBehaviour where T : SingletonMB<T> {
        private static T _instance;

        /// <summary>
        /// Guards Init so OnAwake runs once, whether the accessor or Awake reaches it first.
        /// </summary>
        private bool _isAwoken;
        
        public static T instance {
            get {
                if (_instance == null) {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null) {
                        System.Type t = typeof(T);

                        _instance = new GameObject(t.Name, t).GetComponent<T>();
                        
                    }

                    // Setup runs now, so the accessor doesn't return an uninitialised instance
                    // even before Awake.
                    _instance.Init();
                }

                return _instance;
            }
        }

        void Awake() {
            if (_instance != null && _instance != this) {
                Debug.LogWarningFormat(_instance.gameObject, "An instance of \"{0}\" already exists. Destroying duplicate one.",  typeof(T).Name);
                
                Destroy(this);
            }
            else {
                _instance = this as T;
                Init();
            }
        }

        void Init() {
            if (_isAwoken) {
                return;
            }
            _isAwoken = true;
            
            DontDestroyOnLoad(transform.root.gameObject);
            
            OnAwake();
        }
        
        /// <summary>
        /// Call instead of Awake
        /// </summary>
        protected virtual void OnAwake() {}
    }
}
