using System;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;


/// <summary>
/// Comportement to apply on bullets when they collide
/// </summary>
public class NerfBullet : Bullet
{
    [SerializeField] private TrailRenderer[] _trailRenderers;
    [SerializeField] private Sprite[] _hitSpawningSprites;
    [SerializeField] private SpriteRenderer _onomatopeiaItem;
    
    protected override void SpecificImpactBehaviour(HitType hitType, HitTargetInfo hitTargetInfo)
    {
        // Only target hits change the body and trails; other hit types leave them as they are.
        if (hitType is HitType.Target)
        {
            // Enable gravity on nerfd targets and add force relative to bullet incoming angle
            _rigidBody.velocity = Vector2.zero;
            // Gravity turned on here is set back to 0 in ReUse, so a pooled bullet does not fall
            // when fired again.
            _rigidBody.gravityScale = 2;
            _rigidBody.AddForce(100 * (Vector2)hitTargetInfo.up);
            _rigidBody.angularVelocity = Random.Range(-1000f, 1000f);

            // Generate onomatopoeia item on hit position
            var randomRotation = Random.Range(-25f, 25f);
            // Spawned 0.3 units back along hitTargetInfo.up and tilted up to 25 degrees either
            // way.
            var onomatopoeiaItem = Instantiate(_onomatopeiaItem, hitTargetInfo.position - (0.3f * hitTargetInfo.up), Quaternion.Euler(0, 0, randomRotation));
            onomatopoeiaItem.sprite = _hitSpawningSprites[Random.Range(0, _hitSpawningSprites.Length)];

            // Stop the emission of the bullet trails, do not remove it completely
            foreach (var trail in _trailRenderers)
            {
                // Turning off emitting lets the drawn trail fade out; ReUse turns it back on.
                trail.emitting = false;
            }
        }
    }

    public override void ReUse()
    {
        base.ReUse();
        _rigidBody.gravityScale = 0;
        
        // Re-enable trail
        foreach (var trail in _trailRenderers)
        {
            trail.emitting = true;
        }
    }
}
