/*
 * Bullet variant that grows on launch and spins at a random rate.
 */
using System.Collections;
using UnityEngine;

public class GiftBullet : Bullet
{

    [SerializeField] private Animator _animator;

    
    /// <summary>
    /// One frame in, plays Grow and sets a random angle and a spin between -500 and 500 degrees per
    /// second, then runs Bullet's trail reset and timed return.
    /// </summary>
    IEnumerator Start()
    {
        yield return null;
        _animator.SetTrigger("Grow");
        transform.localEulerAngles = new Vector3(0f, 0f, Random.Range(0f, 360f));
        GetComponent<Rigidbody2D>().angularVelocity = Random.Range(-500f, 500f);

        yield return base.Start();
    }

    // special function because of the pooling logic
    public override void ReUse()
    {
        // base.ReUse reruns Bullet's own Start. The spin stays at zero until this Start sets a new
        // one.
        base.ReUse();
        GetComponent<Rigidbody2D>().angularVelocity = 0f;
        StartCoroutine(Start());
    }
    
}
