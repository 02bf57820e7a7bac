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

        private bool _isShaking;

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
            var rectTransform = transform;
            var initialPos = rectTransform.localPosition;
            float durationInverse = 1f / duration;

            while (t <= duration)
            {
                Vector3 random = Random.insideUnitCircle;
                rectTransform.localPosition = initialPos + random * amount;

                yield return null;

                t += Time.unscaledDeltaTime * durationInverse;
            }

            rectTransform.localPosition = initialPos;
            _isShaking = false;
        }
    }
}
