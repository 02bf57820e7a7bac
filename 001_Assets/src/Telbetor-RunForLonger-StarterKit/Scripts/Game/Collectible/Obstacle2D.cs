using UnityEngine;

namespace TORDATRA.TelbetorStarterKit.Gameplay
{
    /// <summary>
    /// Base for trigger-driven gameplay objects. Unity calls OnTriggerEnter2D as a message, and
    /// every subclass must implement it.
    /// </summary>
    public abstract class Obstacle2D : MonoBehaviour
    {
        protected abstract void OnTriggerEnter2D(Collider2D collider);
    }
}
