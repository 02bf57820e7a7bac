using UnityEngine;

/// <summary>
/// Base class used for pooling
/// </summary>
public abstract class PoolableItem : MonoBehaviour
{
    /// <summary>
    ///  Whether the item is usable or not
    /// </summary>
    private bool _isUsable;

    /// <summary>
    ///  Called on children when a pooled item is re-used
    /// </summary>
    public abstract void ReUse();
    
    
    /// <summary>
    /// Set if an item is already used or not
    /// </summary>
    public void SetItemAsUsable(bool usable)
    {
        // The pool sets false when it hands out an item and true when the item is returned.
        _isUsable = usable;
    }

    /// <summary>
    ///  Does the item is usable or still in use?
    /// </summary>
    public bool IsUsable()
    {
        return _isUsable;
    }
    
    /// <summary>
    ///  Instantiate a new pooled item
    /// </summary>
    /// <param name="itemToInstantiate"> Item to instantiate </param>
    /// <param name="position"> Position to spawn items </param>
    /// <param name="rotation"> Rotation to spawn items </param>
    /// <returns> Instantiated item </returns>
    public static PoolableItem InstantiateNewPoolableItem(PoolableItem itemToInstantiate, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion))
    {
        return Instantiate(itemToInstantiate, position, rotation);
    }
}
