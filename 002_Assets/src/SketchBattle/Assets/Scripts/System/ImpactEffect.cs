using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Displays an impact effect at selected position for a given time
/// </summary>
public class ImpactEffect : MonoBehaviour
{
    private System.Collections.IEnumerator Start()
    {
        // Fixed lifetime of 5 seconds, whatever the effect's own length.
        yield return new WaitForSeconds(5f);
        SelfDestroy();
    }

    private void SelfDestroy()
    {
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }
}
