/*
 * After each enable, waits for the particle system's main duration and then returns the system to
 * the pool named _poolName. That name must match the pool that created the instance, such as
 * "CollectibleParticles".
 */
using System.Collections;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    [RequireComponent(typeof(ParticleSystem))]
    public class PoolableParticles : MonoBehaviour
    {
        [SerializeField]
        private string _poolName;

        private ParticleSystem _particles;

        private void Awake()
        {
            _particles = GetComponent<ParticleSystem>();
        }

        private void OnEnable()
        {
            StartCoroutine(Free());
        }

        private IEnumerator Free()
        {
            yield return new WaitForSeconds(_particles.main.duration);

            PoolManager.instance.FreeInstance(_particles, _poolName);
        }
    }
}
