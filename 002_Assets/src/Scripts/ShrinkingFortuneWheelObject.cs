/*
 * Draws a fortune wheel made of pie slices that spins to a chosen reward and then, at most once
 * per fill, removes the won slice and animates the remaining slices widening to close the gap.
 * FillRewards resets all geometry from the serialized slices and writes reward visuals into them;
 * LaunchSpinAnimation finds the reward's position in the stored reward list and runs
 * SpinCoroutine, which steps SpinAnimation and the tip wobble together and then ShrinkCoroutine.
 * _rewards and _activePieProperties lose the won entry together, _isShrinked records that a shrink
 * has happened, and _canSpin turns false once a shrunk wheel has been spun again, staying so until
 * the next FillRewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    public class ShrinkingFortuneWheelObject : FortuneWheelObject
    {
        /// <summary>
        /// Visual parts of one slice: the root that rotates the slice into place, its radial
        /// background, the reward item view, and the ring outline that fades out when the slice is
        /// removed.
        /// </summary>
        [Serializable]
        protected struct PieProperty
        {
            public Transform pieTransform;
            public Image background;
            public FortuneWheelRewardItem elements;
            public Image ring;

            public PieProperty(Transform _pieTransform, Image _background, FortuneWheelRewardItem _elements, Image _ring)
            {
                pieTransform = _pieTransform;
                background = _background;
                elements = _elements;
                ring = _ring;
            }
        }

        [SerializeField]
        protected PieProperty[] _pieProperties;

        /// <summary>
        /// Slices still on the wheel; refilled from every serialized slice by FillRewards and
        /// shortened by one at the end of ShrinkCoroutine, keeping its indices aligned with
        /// _rewards.
        /// </summary>
        private List<PieProperty> _activePieProperties;

        [SerializeField]
        protected Transform _wheel;
        [SerializeField]
        protected Transform _tip;

        [Header("Anim properties")]
        [SerializeField]
        protected float _tipAnimAngle = 30f;
        [SerializeField]
        protected float _tipAnimSpeed = 30f;
        [SerializeField]
        protected float _centerOffset = 0.1f;

        /// <summary>
        /// Set when ShrinkCoroutine finishes and cleared by FillRewards, so a wheel shrinks at most
        /// once per fill.
        /// </summary>
        private bool _isShrinked;
        [Header("Shrinking")]
        [SerializeField]
        protected bool _couldShrink = true;
        [SerializeField]
        protected float _waitTimeBeforeShrink = 1f;
        [SerializeField]
        protected float _ringFadeOutTime = 0.2f;
        [SerializeField]
        protected float _shrinkTime = 2f;

        [Header("Sound")]
        [SerializeField]
        protected AudioClip _tipAudioClip;

        protected List<FortuneWheelReward> _rewards;

        /// <summary>
        /// Turned false by SpinCoroutine when a spin ends on an already shrunk wheel; only
        /// FillRewards turns it back on.
        /// </summary>
        private bool _canSpin = true;

        public bool IsShrinked()
        {
            return _isShrinked;
        }

        public override bool CanSpin()
        {
            return _canSpin;
        }

        private void Awake()
        {
            // The list is created here, so FillRewards must not run before Awake.
            _activePieProperties = new List<PieProperty>();
        }

        public override void FillRewards(IList<FortuneWheelReward> rewards)
        {
            _activePieProperties.Clear();
            // Resets the spin so slice angles below are laid out from a zero wheel rotation.
            _wheel.localRotation = Quaternion.identity;

            float angle = 0;
            // With 4 slices each step is 90 degrees and each background gets fillAmount 0.5; the
            // shrink later moves this to 2 divided by the new slice count.
            float intervalAngle = 360f / _pieProperties.Length;
            float fillAmount = 2f / _pieProperties.Length;
            for (int i = 0; i < _pieProperties.Length; ++i)
            {
                _activePieProperties.Add(_pieProperties[i]);
                _pieProperties[i].background.fillAmount = fillAmount;
                // Centres the background within its step: with 4 slices this is -90 + 90 * 0.5 =
                // -45 degrees.
                _pieProperties[i].background.transform.localRotation = Quaternion.AngleAxis(-intervalAngle + intervalAngle * fillAmount, Vector3.forward);
                _pieProperties[i].pieTransform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
                // Places the ring half a step past the slice root, at 45 degrees for the first of
                // 4 slices.
                _pieProperties[i].ring.transform.localRotation = Quaternion.AngleAxis((angle + intervalAngle * 0.5f), Vector3.forward);
                _pieProperties[i].ring.color = Color.white;

                _pieProperties[i].elements.gameObject.SetActive(true);

                // Slices are laid out going negative around z: 0, -90, -180, -270 for 4 slices.
                angle -= intervalAngle;
            }
            
            // Keeps its own copy, because SpinCoroutine removes the won entry from it while the
            // caller's list is left alone.
            _rewards = new List<FortuneWheelReward>(rewards);

            // itemIndex only advances for currency, XP and skin rewards, so an unrecognised reward
            // takes no slice and the next one fills that slot; the recognised rewards must not
            // outnumber the serialized slices.
            int itemIndex = 0;
            for (int i = 0; i < rewards.Count; ++i)
            {
                FortuneWheelReward reward = rewards[i];
                CurrencyFortuneWheelReward currencyReward = reward as CurrencyFortuneWheelReward;
                if (currencyReward != null)
                {
                    _pieProperties[itemIndex++].elements.SetParameters(FortuneWheelRewardItem.RewardType.Currency,
                        null, currencyReward.amount.ToString());
                    continue;
                }
                
                XpFortuneWheelReward xpReward = reward as XpFortuneWheelReward;
                if (xpReward != null)
                {
                    _pieProperties[itemIndex++].elements.SetParameters(FortuneWheelRewardItem.RewardType.Xp,
                        null, xpReward.amount.ToString());
                    continue;
                }

                SkinFortuneWheelReward skinReward = reward as SkinFortuneWheelReward;
                if (skinReward != null)
                {
                    // Skin rewards are cast to SGSkinData to read the sprite shown on the slice.
                    SGSkinData sgSkin = skinReward.skin as SGSkinData;
                    _pieProperties[itemIndex++].elements.SetParameters(FortuneWheelRewardItem.RewardType.Skin, sgSkin.sprite, null);
                    continue;
                }
            }
            
            // A fresh fill re-enables both shrinking and spinning.
            _isShrinked = false;
            _canSpin = true;
        }

        /// <summary>
        /// Rewards are matched by reference against the stored list; when no entry matches, no
        /// coroutine starts and onComplete is not called.
        /// </summary>
        public override void LaunchSpinAnimation(FortuneWheelReward reward, Action onComplete)
        {
            for (int i = 0; i < _rewards.Count; ++i)
            {
                if (_rewards[i] == reward)
                {
                    StartCoroutine(SpinCoroutine(i, onComplete));
                    return;
                }
            }
        }

        /// <summary>
        /// Converts a reward index into a slice index by shifting it by how many whole 90 degree
        /// turns the wheel already has, wrapped into 0..pieCounts-1. Example: index 2, wheel at 180
        /// degrees, clockwise, 4 slices: 2 - 2 = 0, then (0 + 4) % 4 = 0.
        /// </summary>
        private int AccordIndexToWheelRotation(int index, bool isClockwise, int pieCounts)
        {
            float anglePadding = 90f;
            float currentWheelAngle = _wheel.localRotation.eulerAngles.z;
            int n = isClockwise ? index - (int)(currentWheelAngle / anglePadding) : index + (int)(currentWheelAngle / anglePadding);
            return (n + pieCounts) % pieCounts;
        }

        protected IEnumerator SpinCoroutine(int index, Action onComplete)
        {
            // The converted index is used both for the spin target and for the slice that is
            // removed afterwards.
            index = AccordIndexToWheelRotation(index, true, _rewards.Count);

            IEnumerator<bool> spinCoroutine = SpinAnimation(_wheel, index, true, _rewards.Count, true);
            // The tip coroutine is never started with StartCoroutine; it only advances when
            // stepped by hand below.
            IEnumerator tipCoroutine = AnimateTip(true);
            while(spinCoroutine.MoveNext())
            {
                // The tip wobble is stepped only on frames where the spin enumerator reports true,
                // keeping it in step with the spin.
                if (spinCoroutine.Current) tipCoroutine.MoveNext();
                yield return null;
            }

            // Snaps the tip back to rest in case a wobble was still under way when the spin ended.
            _tip.localRotation = Quaternion.identity;

            // A spin on a wheel that has already shrunk is its last one until FillRewards runs
            // again.
            if (_isShrinked)
            {
                _canSpin = false;
            }

            // The first spin after a fill removes the won slice: pause, drop the reward at the
            // same index, then wait for the shrink to finish before reporting completion.
            if (!_isShrinked && _couldShrink)
            {
                yield return new WaitForSeconds(_waitTimeBeforeShrink);
                _rewards.RemoveAt(index);
                yield return StartCoroutine(ShrinkCoroutine(index, clockwise: true));
            }

            // Called only after any shrink animation has finished, so callers see the final
            // layout.
            if (onComplete != null) onComplete();
        }

        /// <summary>
        /// Removes slice index from the wheel in two phases: fade its ring out, then over
        /// _shrinkTime shrink its background to nothing while the other slices widen and rotate to
        /// share the freed space. Start and target rotations are captured once before the
        /// animation, so each frame only interpolates between them.
        /// </summary>
        private IEnumerator ShrinkCoroutine(int index, bool clockwise)
        {
            float time = 0f;
            // Linear fade: ring alpha goes from 1 at time 0 toward 0 at _ringFadeOutTime, then is
            // forced to exactly 0 below.
            while (time < _ringFadeOutTime)
            {
                _activePieProperties[index].ring.color = new Color(1, 1, 1, (_ringFadeOutTime - time) / _ringFadeOutTime);
                time += Time.deltaTime;
                yield return null;
            }
            _pieProperties[index].elements.gameObject.SetActive(false);
            _activePieProperties[index].ring.color = new Color(1, 1, 1, 0);

            Quaternion[] fromRotationsPies = new Quaternion[_activePieProperties.Count];
            Quaternion[] toReachRotationsPies = new Quaternion[_activePieProperties.Count];

            Quaternion[] fromRotationsBackgrounds = new Quaternion[_activePieProperties.Count];
            Quaternion[] toReachRotationsBackgrounds = new Quaternion[_activePieProperties.Count];

            Quaternion[] fromRotationsRings = new Quaternion[_activePieProperties.Count];
            Quaternion[] toReachRotationsRings = new Quaternion[_activePieProperties.Count];

            // With 4 active slices fill goes from 0.5 to 2/3, and with 3 from 2/3 to 1.
            float fromFillAmount = 2f / _activePieProperties.Count;
            float toReachFillAmount = 2f / (_activePieProperties.Count - 1);

            for (int i = 0; i < _activePieProperties.Count; ++i)
            {
                fromRotationsPies[i] = _activePieProperties[i].pieTransform.localRotation;
                fromRotationsRings[i] = _activePieProperties[i].ring.transform.localRotation;
                fromRotationsBackgrounds[i] = _activePieProperties[i].background.transform.localRotation;

                // Turns each background and ring by half the change in fill expressed in degrees:
                // from 4 to 3 slices, (2/3 - 0.5) * 90 = 15 degrees, mirrored when not clockwise.
                Quaternion compensationRot = clockwise
                    ? Quaternion.AngleAxis((toReachFillAmount - fromFillAmount) * 180f * 0.5f, Vector3.forward)
                    : Quaternion.AngleAxis(-(toReachFillAmount - fromFillAmount) * 180f * 0.5f, Vector3.forward);

                if (i == index) // Index to remove
                {
                    // The removed slice keeps its root rotation; only its background and ring turn
                    // while its fill collapses to 0.
                    toReachRotationsPies[i] = _activePieProperties[i].pieTransform.localRotation;
                    toReachRotationsRings[i] = _activePieProperties[i].ring.transform.localRotation * compensationRot;
                    toReachRotationsBackgrounds[i] = _activePieProperties[i].background.transform.localRotation * compensationRot ;
                    continue;
                }
                else
                {
                    float initialAnglePadding = 360f / _activePieProperties.Count;

                    // Wraps indices on the far side of the removed slice by one full count so the
                    // distance is measured in the turn direction.
                    int modifiedLocalIndex = i;
                    if(modifiedLocalIndex < index && clockwise)
                    {
                        modifiedLocalIndex = modifiedLocalIndex + _activePieProperties.Count;
                    }
                    else if(modifiedLocalIndex > index && !clockwise)
                    {
                        modifiedLocalIndex = modifiedLocalIndex - _activePieProperties.Count;
                    }

                    int distanceFromRemoved = clockwise ?  modifiedLocalIndex - index : index - modifiedLocalIndex;
                    // Slices nearer the removed one turn further. Removing index 1 of 4 clockwise:
                    // index 2 has distance 1 and turns 90, index 3 distance 2 turns 60, index 0
                    // distance 3 turns 30, leaving roots at -90, -210 and 30, which are 120
                    // degrees apart.
                    float ratio = (distanceFromRemoved - 1) * initialAnglePadding / (_activePieProperties.Count - 1);
                    float finalAnglePadding = initialAnglePadding - ratio;
                    Quaternion pieCompensationRot = Quaternion.AngleAxis(finalAnglePadding, Vector3.forward);
                    
                    toReachRotationsPies[i] = _activePieProperties[i].pieTransform.localRotation * pieCompensationRot;
                    toReachRotationsRings[i] = _activePieProperties[i].ring.transform.localRotation * pieCompensationRot * compensationRot;
                    toReachRotationsBackgrounds[i] = _activePieProperties[i].background.transform.localRotation * compensationRot;
                }
            }

            // Counts down from _shrinkTime so that (_shrinkTime - time) / _shrinkTime rises from 0
            // to 1.
            time = _shrinkTime;
            while (time >= 0)
            {
                for (int i = 0; i < _activePieProperties.Count; ++i)
                {
                    if(i != index)
                    {
                        float ratio = (_shrinkTime - time) / _shrinkTime;
                        float lerpFillAmount = Mathf.Lerp(fromFillAmount, toReachFillAmount, ratio);
                        _activePieProperties[i].background.fillAmount = lerpFillAmount;
                        _activePieProperties[i].ring.transform.localRotation = Quaternion.Lerp(fromRotationsRings[i], toReachRotationsRings[i], ratio);
                    }
                    else
                    {
                        float ratio = (_shrinkTime - time) / _shrinkTime;
                        float lerpFillAmount = Mathf.Lerp(fromFillAmount, 0f, ratio);
                        _activePieProperties[i].background.fillAmount = lerpFillAmount;
                    }

                    _activePieProperties[i].pieTransform.localRotation = Quaternion.Lerp(fromRotationsPies[i], toReachRotationsPies[i], (_shrinkTime - time) / _shrinkTime);
                    _activePieProperties[i].background.transform.localRotation = Quaternion.Lerp(fromRotationsBackgrounds[i], toReachRotationsBackgrounds[i], (_shrinkTime - time) / _shrinkTime);
                }

                // The frame with time exactly 0 has just applied the final targets; only then is
                // the slice dropped from the active list and the shrink marked done.
                if (time == 0)
                {
                    _activePieProperties.RemoveAt(index);
                    _isShrinked = true;
                    yield break;
                }

                // Whenever time - deltaTime would go below 0 this yields exactly 0, so the loop
                // always reaches the final frame instead of skipping it.
                time = Mathf.Clamp(time - Time.deltaTime, 0,	time - Time.deltaTime);
                yield return null;
            }
        }

        /// <summary>
        /// Wobbles the tip and plays a click each time the wheel rotation passes the next boundary
        /// between slices. It loops forever and relies on its caller to stop stepping it; each step
        /// is one frame of checking.
        /// </summary>
        protected IEnumerator AnimateTip(bool isClockwise)
        {
            // Uses the reward count at the time of the spin, before SpinCoroutine removes the won
            // reward.
            float tipInterval = 360f / _rewards.Count;

            float nextAngle;

            if (isClockwise)
            {
                // First boundary is half a slice behind the current rotation: wheel at 0 with 4
                // rewards gives (0 + 360 - 45) % 360 = 315.
                nextAngle = (_wheel.localEulerAngles.z + 360f - tipInterval * 0.5f) % 360;
            }
            else
            {
                nextAngle = (_wheel.localEulerAngles.z + tipInterval * 0.5f) % 360;
            }
            
            // The first step only sets up nextAngle; boundary checks begin on the second step.
            yield return null;

            float tipAnimProgression = -1;
            Quaternion from = _tip.localRotation;
            // The wobble swings toward _tipAnimAngle, signed by turn direction, from whatever
            // rotation the tip has when checks begin.
            Quaternion to = Quaternion.Euler(0, 0, (isClockwise ? 1 : -1) * _tipAnimAngle);

            float previousAngle = _wheel.localEulerAngles.z;

            var angle = _wheel.localEulerAngles.z;
            while (true)
            {
                previousAngle = angle;
                angle = _wheel.localEulerAngles.z;

                // Brings a negative reading into 0..360 so it compares with nextAngle on the same
                // scale.
                if (angle < 0)
                {
                    angle += 360f;
                }

                if (isClockwise)
                {
                    // Triggers when the wheel is at or up to one slice below the boundary, or when
                    // it has wrapped past it: it read above the boundary last frame and now reads
                    // higher still. After triggering the boundary moves one slice further and
                    // wraps into 0..360.
                    if ((angle <= nextAngle && nextAngle - angle < tipInterval ) || (previousAngle > nextAngle && angle > nextAngle && angle > previousAngle))
                    {
                        nextAngle -= tipInterval;
                        if (nextAngle < 0)
                        {
                            nextAngle += 360f;
                        }

                        tipAnimProgression = 0;
                        if (_tipAudioClip != null)
                        {
                            SoundManager.instance.PlaySfx(_tipAudioClip, true, 1f, false, true);
                        }
                    }
                }
                else
                {
                    // Mirror of the clockwise test for the other turn direction, moving the
                    // boundary up by one slice.
                    if ((angle >= nextAngle && angle - nextAngle < tipInterval) || (previousAngle < nextAngle && angle < nextAngle && angle < previousAngle))
                    {
                        nextAngle += tipInterval;
                        if (nextAngle >= 360f)
                        {
                            nextAngle -= 360f;
                        }

                        tipAnimProgression = 0;
                        if (_tipAudioClip != null)
                        {
                            SoundManager.instance.PlaySfx(_tipAudioClip, true, 1f, false, true);
                        }
                    }
                }

                // Progress runs from 0 to 2 and PingPong maps it to 0..1..0, so the tip swings out
                // and back; with _tipAnimSpeed 30 one swing lasts 2 / 30 of a second. A new
                // boundary crossing restarts the swing from 0.
                if (tipAnimProgression >= 0 && tipAnimProgression <= 2)
                {
                    tipAnimProgression += Time.deltaTime * _tipAnimSpeed;
                    float animCoef = Mathf.PingPong(tipAnimProgression, 1);
                    _tip.localRotation = Quaternion.Slerp(from, to, animCoef);

                    if (tipAnimProgression > 2)
                    {
                        // -1 marks no swing in progress, and the tip is put back at its starting
                        // rotation.
                        tipAnimProgression = -1;
                        _tip.localRotation = from;
                    }
                }
                yield return null;
            }
        }
    }
}
