using System.Collections;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Flies rewards across the screen: pieces of a prefab (one per unit won, up to a cap) go from one spot to
    /// another and vanish there.
    /// </summary>
    public class UIAnimationsManager : SingletonMB<UIAnimationsManager>
    {
        /// <summary>
        /// What to fly: the amount won, the spots it flies between and the prefab of one piece.
        /// </summary>
        public class AnimationParameters
        {
            public readonly int amount;
            public readonly AnimationSpotsEnum from;
            public readonly AnimationSpotsEnum to;
            public readonly RectTransform prefab;

            public AnimationParameters(int amount, AnimationSpotsEnum from, AnimationSpotsEnum to, RectTransform prefab)
            {
                this.amount = amount;
                this.from = from;
                this.to = to;
                this.prefab = prefab;
            }
        }

        #region Fields
        [SerializeField][Tooltip("The spots of the screen, one per AnimationSpotsEnum value, in its order.")]
        private RectTransform[] _spots;
        [SerializeField] private int _capNbrSpawnedObjects = 20;
        [SerializeField] private float _moveDuration = 0.6f;
        [SerializeField] private float _spawnRandomRadius = 25f;
        #endregion // Fields

        #region Methods
        /// <summary>
        /// Flies the pieces; unscaledTime keeps them moving while the game is paused.
        /// </summary>
        public void SpawnAndMove(AnimationParameters parameters, bool unscaledTime = true)
        {
            RectTransform from = _spots[(int)parameters.from];
            RectTransform to = _spots[(int)parameters.to];
            int count = Mathf.Min(parameters.amount, _capNbrSpawnedObjects);
            for (int i = 0; i < count; i++)
            {
                RectTransform piece = Instantiate(parameters.prefab, transform);
                piece.position = from.position;
                piece.localPosition += (Vector3)(Random.insideUnitCircle * _spawnRandomRadius);
                StartCoroutine(Move(piece, to, unscaledTime));
            }
        }

        private IEnumerator Move(RectTransform piece, RectTransform destination, bool unscaledTime)
        {
            Vector3 start = piece.position;
            for (float t = 0f; t < _moveDuration; t += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime)
            {
                piece.position = Vector3.Lerp(start, destination.position, t / _moveDuration);
                yield return null;
            }

            Destroy(piece.gameObject);
        }
        #endregion // Methods
    }
}
