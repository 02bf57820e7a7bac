using System;
using System.Collections.Generic;
using System.Linq;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;

/// <summary>
/// Pooling system used for performances (to avoid any garbage collection)
/// </summary>
/// <typeparam name="T"></typeparam>
public class PoolingManager<T>
{
    /// <summary>
    ///  Instance of the pooling manager
    /// </summary>
    private static PoolingManager<T> _instance;

    /// <summary>
    ///  This will destroy currently instantiated items if not the same as the current item instancied
    /// </summary>
    private PoolableItem _usedPrefab;

    /// <summary>
    ///  List of currently instantiated items by the pooling system
    /// </summary>
    private List<PoolableItem> _instantiatedItems = new List<PoolableItem>();

    /// <summary>
    ///  Static getter of the poolingManager
    /// </summary>
    public static PoolingManager<T> Instance
    {
        get
        {
            if (_instance == null)
            {
                // Created lazily as a plain object held in a static field; no scene owns it.
                _instance = new PoolingManager<T>();
            }
            return _instance;
        }
    }

    /// <summary>
    ///  Main function of the pooling system
    /// It will either instantiate a new item if none available or re-use an instantiated one, preventing garbage collection
    /// </summary>
    /// <param name="itemPrefabToInstantiate"> Item to instantiate </param>
    /// <param name="position"> Position to spawn items </param>
    /// <param name="rotation"> Rotation to spawn items </param>
    /// <returns> Newly used or created item </returns>
    public PoolableItem InstantiateItem(PoolableItem itemPrefabToInstantiate, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion))
    {
        PoolableItem instantiatedItem = null;

        // Used if model of item changes
        // Items types have to be different from what's instatiated or it will instantiate pook prefab
        if (_instantiatedItems.Count > 0 && _usedPrefab != null && _usedPrefab != itemPrefabToInstantiate)
        {
            // Because we can't instantiate different models using the same class, this way will instantiate new models if not the base one we want
            foreach (var item in _instantiatedItems)
            {
                GameObject.Destroy(item.gameObject);
            }

            _instantiatedItems.Clear();
        }

        // Stored after the check, so the next call is compared against this prefab.
        _usedPrefab = itemPrefabToInstantiate;
        
        // Check if an item is available and re-use it
        foreach (var item in _instantiatedItems)
        {
            // A linear scan where the first usable item is taken.
            if (item.IsUsable())
            {
                instantiatedItem = item;
                instantiatedItem.transform.position = position;
                
                // Reset all trails
                var trails = item.GetComponentsInChildren<TrailRenderer>();
                if (trails != default)
                {
                    foreach (var trail in trails)
                    {
                        trail.Clear();
                    }
                }
                
                instantiatedItem.transform.rotation = rotation;
                // The layer is copied again from the prefab in case it changed while the item was
                // in use.
                instantiatedItem.gameObject.layer = itemPrefabToInstantiate.gameObject.layer;
                
                // Apply the prefab layer to all children
                var children = instantiatedItem.GetComponentsInChildren<Transform>();

                foreach (var child in children)
                {
                    child.gameObject.layer = itemPrefabToInstantiate.gameObject.layer;
                }

                if (!instantiatedItem.gameObject.activeSelf)
                {
                    // DestroyBullet deactivates items, so the item is reactivated before ReUse
                    // runs.
                    instantiatedItem.gameObject.SetActive(true);
                }

                instantiatedItem.ReUse();
                break;
            }
        }
        
        // Generate a new item if none available
        if (instantiatedItem == null)
        {
            // A new item keeps the prefab's own active state and joins the end of the list.
            instantiatedItem = PoolableItem.InstantiateNewPoolableItem(itemPrefabToInstantiate, position, rotation);
            _instantiatedItems.Add(instantiatedItem);
        }
        
        // Both paths mark the item as in use; only DestroyBullet marks it usable again.
        instantiatedItem.SetItemAsUsable(false);
        return instantiatedItem;
    }
    
    /// <summary>
    ///  Disable the item and mark it as usable again
    /// </summary>
    public void DestroyBullet(PoolableItem toDestroy)
    {
        // Returned items get the sorting layer "Default" back.
        if (toDestroy.GetComponent<UnityEngine.Rendering.SortingGroup>() != null)
        {
            toDestroy.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingLayerName = "Default";
        }
        
        if (toDestroy.gameObject.activeSelf)
        {
            toDestroy.gameObject.SetActive(false);
        }
        // The item stays in the list, so a later InstantiateItem can hand it out again.
        toDestroy.SetItemAsUsable(true);
    }
}
