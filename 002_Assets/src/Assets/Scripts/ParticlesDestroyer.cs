using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Used for destroying gameObjects containing particles after their duration
/// </summary>
public class ParticlesDestroyer : MonoBehaviour
{
    public float overrideDuration;
    
    private IEnumerator Start()
    {
        var particles = GetComponentInChildren<ParticleSystem>();
        // Any overrideDuration of zero or less falls back to the main duration of the first
        // ParticleSystem in the children.
        yield return new WaitForSeconds(overrideDuration > 0 ? overrideDuration : particles.main.duration);
        Destroy(gameObject);
    }
}
