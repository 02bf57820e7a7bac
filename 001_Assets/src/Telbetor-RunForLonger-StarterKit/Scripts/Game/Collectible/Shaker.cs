/*
 * Jitters this object's local position at random for a set time, then restores the position it had
 * when the shake began.
 */
using System.Collections;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    public class Shaker : MonoBehaviour
    {
        [SerializeField]
        private float _shakeDuration = 0.8f;
        [SerializeField]
        private float _shakeAmount = 0.7f;

        /// <summary>
        /// The flag blocks overlapping shakes, including calls to either Shake overload, and tells
        /// OnDisable to restore the position.
        /// </summary>
        private bool _isShaking;
        private Vector3 _initialPos;

        public void Shake()
        {
            if (!_isShaking)
            {
                StartCoroutine(ShakeCoroutine(_shakeDuration, _shakeAmount));
            }
        }

        public void Shake(float duration, float amount)
        {
            if (!_isShaking)
            {
                StartCoroutine(ShakeCoroutine(duration, amount));
            }
        }

        private IEnumerator ShakeCoroutine(float duration, float amount)
        {
            _isShaking = true;

            float t = 0.0f;
            var shakenTransform = transform;
            _initialPos = shakenTransform.localPosition;
            // t is progress from 0 to 1; with a duration of 0.8, durationInverse is 1.25, so at 60
            // fps the shake lasts about 48 frames.
            float durationInverse = 1f / duration;

            while (t <= 1f)
            {
                // insideUnitCircle moves only x and y, each by at most amount.
                Vector3 random = Random.insideUnitCircle;
                shakenTransform.localPosition = _initialPos + random * amount;

                yield return null;

                // Unscaled time keeps the shake running while Time.timeScale is 0.
                t += Time.unscaledDeltaTime * durationInverse;
            }

            shakenTransform.localPosition = _initialPos;
            _isShaking = false;
        }

        private void OnDisable()
        {
            // If disabled mid-shake, the position is put back and the flag cleared so that later
            // Shake calls run.
            if (_isShaking)
            {
                transform.localPosition = _initialPos;
                _isShaking = false;
            }
        }
    }
}
