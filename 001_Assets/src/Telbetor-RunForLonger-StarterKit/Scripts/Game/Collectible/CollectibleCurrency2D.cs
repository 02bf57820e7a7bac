/*
 * Currency pickup that, on trigger contact from a collider tagged "Player", adds its amount to
 * StatsManager, raises a static event, plays an optional sound and places a pooled particle effect
 * at its own position. Each time it is enabled it fades its sprite in from transparent.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit.Gameplay
{
    public class CollectibleCurrency2D : Obstacle2D
    {
        /// <summary>
        /// Every collectible shares this name, so the first one to wake creates the pool and later
        /// CreatePool calls with it are ignored, along with their prefab.
        /// </summary>
        private const string PARTICLES_POOL_NAME = "CollectibleParticles";

        [SerializeField]
        private string _sfxName;
        [SerializeField]
        private ParticleSystem _particlesPrefab;
        [SerializeField]
        private SpriteRenderer _spriteRenderer;
        [SerializeField]
        private int _amount = 1;

        public delegate void OnCollected(CollectibleCurrency2D collectible);
        /// <summary>
        /// Raised after the currency is added, so subscribers reading StatsManager already see the
        /// new total.
        /// </summary>
        public static event OnCollected onCollected;

        private void Awake()
        {
            if (_particlesPrefab == null)
            {
                return;
            }

            PoolManager.instance.CreatePool(PARTICLES_POOL_NAME, _particlesPrefab, 5);
        }

        protected override void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.CompareTag("Player"))
            {
                StatsManager.instance.AddCurrency(_amount);

                if (onCollected != null)
                {
                    onCollected(this);
                }

                if (!string.IsNullOrEmpty(_sfxName))
                {
                    SoundManager.instance.PlaySfx(_sfxName);
                }

                if (_particlesPrefab != null)
                {
                    // The pooled instance comes back active, so it is moved to this pickup only
                    // after it is taken from the pool.
                    var particles = PoolManager.instance.GetInstance<ParticleSystem>(PARTICLES_POOL_NAME);
                    particles.transform.position = transform.position;
                }
            }
        }

        private void OnEnable()
        {
            StartCoroutine(FadeIn());
        }

        private System.Collections.IEnumerator FadeIn()
        {
            var color = _spriteRenderer.color;

            // Alpha ramps over 0.1 s of scaled time; at 60 fps t grows about 0.017 per frame, so
            // the fade takes about six steps.
            for (float t = 0.0f; t <= 0.1f; t += Time.deltaTime)
            {
                var alpha = Mathf.Lerp(0f, 1f, t / 0.1f);
                // The colour is reread each frame so that changes other code makes to the RGB
                // channels are kept.
                color = _spriteRenderer.color;
                color.a = alpha;
                _spriteRenderer.color = color;

                yield return null;
            }

            // The loop can end with alpha still below 1, so it is forced to full here.
            color.a = 1f;
            _spriteRenderer.color = color;
        }
    }
}
