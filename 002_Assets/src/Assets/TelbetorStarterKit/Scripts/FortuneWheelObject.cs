/*
 * Base class for fortune wheel visuals, with a shared spin routine, SpinAnimation, that subclasses
 * step through. The wheel makes several full turns eased by _rotationCurve and ends near the
 * winning slot. It then pauses for _endToAjustInterval seconds, slerps at constant speed to the
 * slot's exact centre, and plays an end sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    public abstract class FortuneWheelObject : MonoBehaviour
    {
        [SerializeField]
        protected float _duration = 3;

        [Header("Spin")]
        [SerializeField]
        protected AnimationCurve _rotationCurve;

        [SerializeField]
        protected float _ajustSpeed = 10;

        [SerializeField]
        protected int _rotationCount = 5;

        [SerializeField]
        protected float _endToAjustInterval = 1;

        [SerializeField]
        protected float _randomOffsetRange = .45f;

        [SerializeField]
        protected AudioClip _spinAnimationEndAudioClip;

        public virtual bool CanSpin()
        {
            return true;
        }

        public abstract void FillRewards(IList<FortuneWheelReward> rewards);
        public abstract void LaunchSpinAnimation(FortuneWheelReward reward, Action onComplete);

        /// <summary>
        /// Yields true on each frame of the spin and the pause and false during the final
        /// adjustment, so callers can tell the phases apart. With isClockwise all motion is
        /// negative in z.
        /// </summary>
        protected IEnumerator<bool> SpinAnimation(Transform wheel, int index, bool isClockwise, int pieCount,
            bool takeBaseAngleOffsetIntoAccount = false)
        {
            var pieAngle = 360f / pieCount;

            var euler = wheel.localEulerAngles;
            var baseAngle = euler.z;

            // E.g. 8 pies give 45 degrees each; index 2 with offset range 0.45 lands between 69.75
            // and 110.25 degrees.
            var randomAngle = index * pieAngle + UnityEngine.Random.Range(-pieAngle * _randomOffsetRange, pieAngle * _randomOffsetRange);

            if (takeBaseAngleOffsetIntoAccount)
            {
                randomAngle += baseAngle;
            }
            float targetAngle = Mathf.DeltaAngle(baseAngle, randomAngle);

            float totalAngle = (isClockwise ? -1f : 1f) * _rotationCount * 360f;

            if (isClockwise)
            {
                // Adds the remainder in the spin direction. Base 10 and random 90 give a delta of
                // 80, so clockwise adds -280 (total -2080) and counterclockwise adds 80 (total
                // 1880); both end at 90 modulo 360 if the curve ends at 1.
                totalAngle += targetAngle <= 0 ? targetAngle : -360f + targetAngle;
            }
            else
            {
                totalAngle += targetAngle >= 0 ? targetAngle : 360f + targetAngle;
            }

            float progression = 0f;

            while (progression < 1f)
            {
                euler.z = baseAngle + _rotationCurve.Evaluate(progression) * totalAngle;
                wheel.localEulerAngles = euler;

                progression += Time.deltaTime / _duration;
                yield return true;
            }

            float t = 0f;
            while (t < _endToAjustInterval)
            {
                t += Time.deltaTime;
                yield return true;
            }

            Quaternion from = wheel.localRotation;
            // The target drops the random offset, so the wheel settles on the slot centre; x and y
            // rotation are reset to zero here.
            var targetZ = takeBaseAngleOffsetIntoAccount ? baseAngle + index * pieAngle : index * pieAngle;
            Quaternion target = Quaternion.Euler(0, 0, targetZ);
            targetAngle = Quaternion.Angle(from, target);

            progression = 0f;
            // E.g. 20 degrees at speed 10 takes 2 seconds.
            float duration = targetAngle / _ajustSpeed;

            while (progression < 1f)
            {
                wheel.localRotation = Quaternion.Slerp(from, target, progression);

                progression += Time.deltaTime / duration;
                yield return false;
            }

            wheel.localRotation = target;
            if (_spinAnimationEndAudioClip != null)
            {
                SoundManager.instance.PlaySfx(_spinAnimationEndAudioClip, true, 1f, false, true);
            }
        }
    }
}
