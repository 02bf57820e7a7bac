/*
 * Keeps named pools of inactive instances of a prefab, which may be a GameObject or a component,
 * so objects are reused instead of created and destroyed. CreatePool fills a pool up front.
 * GetInstance pops and activates an instance, or instantiates a fresh one when the pool is empty,
 * and FreeInstance deactivates it, parents it under this manager and pushes it back. Callers must
 * use the same name to create, get and free, and FreePool and FreeAllPools destroy only what is
 * still stored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    public class PoolManager : SingletonMB<PoolManager>
    {
        private struct Pool
        {
            /// <summary>
            /// The prefab is kept so that an empty pool can still create more instances.
            /// </summary>
            public Object originalPrefab;
            public Stack<Object> stack;
        }

        private Dictionary<string, Pool> _pools;
        private Transform _poolContainer;

        protected override void OnAwake()
        {
            _pools = new Dictionary<string, Pool>();
            // Parked instances live under this manager's transform.
            _poolContainer = transform;
        }

        public void CreatePool(string poolName, Object prefab, int initialInstanceCount)
        {
            // A repeated name keeps the existing pool and ignores the new prefab and count.
            if (_pools.ContainsKey(poolName))
            {
                return;
            }

            var stack = new Stack<Object>(initialInstanceCount);

            for (int i = 0; i < initialInstanceCount; ++i)
            {
                var instance = Instantiate(prefab, transform);
                var go = GetGameObject(instance);

                if (go != null)
                {
                    go.SetActive(false);
                    go.transform.SetParent(_poolContainer);
                    // The name is copied from the prefab, which drops the "(Clone)" suffix
                    // Instantiate adds.
                    go.name = prefab.name;
                }
                else
                {
                    instance.name = prefab.name;
                }

                stack.Push(instance);

            }

            var pool = new Pool
            {
                originalPrefab = prefab,
                stack = stack
            };

            _pools.Add(poolName, pool);
        }

        public void FreePool(string poolName)
        {
            if (_pools == null || !_pools.ContainsKey(poolName))
            {
                return;
            }

            var stack = _pools[poolName].stack;

            // Only instances currently in the stack are destroyed; instances handed out and not
            // freed are left alone.
            while (stack.Count > 0)
            {
                var item = stack.Pop();
                var go = GetGameObject(item);

                if (go != null)
                {
                    Destroy(go);
                }
                else
                {
                    Destroy(item);
                }
            }

            _pools.Remove(poolName);
        }

        public void FreeAllPools()
        {
            if (_pools == null || _pools.Count == 0)
            {
                return;
            }

            // The keys are copied first because FreePool removes entries, and changing a
            // dictionary while enumerating it throws.
            var keys = new List<string>(_pools.Keys);

            foreach (var key in keys)
            {
                FreePool(key);
            }
        }

        //! http://gameprogrammingpatterns.com/object-pool.html
        public T GetInstance<T>(string poolName) where T : Object
        {
            if (_pools == null || !_pools.ContainsKey(poolName))
            {
                // A missing pool returns null with an error instead of throwing, so callers have
                // to handle null.
                Debug.LogError("There is no pool for the object " + poolName + " ! can't return any object");
                return null; // We don't lock the app flow when looking for an object.
            }

            var stack = _pools[poolName].stack;

            if (stack.Count == 0)
            {
                // When the pool is empty an extra instance is created with no parent; freeing it
                // later adds it to the stack, so the pool grows.
                var instance = Instantiate(_pools[poolName].originalPrefab as T);
                instance.name = _pools[poolName].originalPrefab.name;

                return instance;
            }

            var pooledInstance = stack.Pop() as T;
            var pooledGameObject = GetGameObject(pooledInstance);

            if (pooledGameObject != null)
            {
                pooledGameObject.SetActive(true);
            }

            return pooledInstance;
        }

        public void FreeInstance(Object instance, string poolName)
        {
            if (!_pools.ContainsKey(poolName))
            {
                Debug.LogErrorFormat("There is no pool of the name \"{0}\"! Can't free this object.", poolName);
                return;
            }

            var stack = _pools[poolName].stack;

            // This prevents a second free of the same instance, which would put it on the stack
            // twice and let two callers receive it.
            if (stack.Contains(instance))
            {
                return;
            }

            var go = GetGameObject(instance);

            if (go != null)
            {
                go.SetActive(false);
                go.transform.SetParent(_poolContainer);
                go.transform.localPosition = Vector3.zero;
            }

            stack.Push(instance);
        }

        private GameObject GetGameObject(Object instance)
        {
            // A GameObject instance is used directly; any other object is treated as a component
            // and its owner GameObject is used.
            var go = instance as GameObject;

            if (ReferenceEquals(go, null))
            {
                go = (instance as Component).gameObject;
            }

            return go;
        }
    }
}
