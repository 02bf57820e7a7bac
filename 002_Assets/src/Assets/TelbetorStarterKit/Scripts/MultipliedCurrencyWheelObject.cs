/*
 * Animates a two-ring currency wheel: the small inner ring holds currency amounts, the large outer
 * ring holds multipliers, and each idle-turns in its own direction until it has been spun.
 * FillRewards must run first. It caches slot texts and images, fills them from a reward list whose
 * first firstMultiplierIndex entries are currencies and the rest multipliers, highlights the
 * largest of each, and resets masks and pickers. LaunchSpinAnimation then spins the ring matching
 * the reward through SpinAndHighlightWheel, which plays tick sounds, shows the masks and pickers
 * for the next stage, and calls onComplete. OnDisable clears the spin flags so idle turning
 * resumes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    public class MultipliedCurrencyWheelObject : FortuneWheelObject
    {
        [SerializeField]
        protected int _fakeTipNumberInAWheelSpin = 20;

        [SerializeField]
        protected AudioClip _fakeTipAudioClip;

        [SerializeField]
        protected AnimationCurve _fakeTipAnimationCurve;

        [Header("UI References")]
        [SerializeField]
        protected GameObject[] _multipliers;

        [SerializeField]
        protected GameObject[] _currencies;

        [SerializeField]
        protected Transform _smallWheelRotatingPart;

        [SerializeField]
        protected Transform _largeWheelRotatingPart;

        [SerializeField]
        protected Image _smallWheelImg;

        [SerializeField]
        protected Image _largeWheelImg;

        [SerializeField]
        protected Image _smallWheelMask;

        [SerializeField]
        protected Image _largeWheelMask;

        [SerializeField]
        protected Image _centerWheelMask;

        [SerializeField]
        protected Color _disabledColor;

        [SerializeField]
        protected Color _maxValueColor;

        [SerializeField]
        protected float _idleTurnSpeed = 50f;

        [SerializeField]
        protected float _selectedMaskFillAmount = .87f;

        [SerializeField]
        protected GameObject _smallWheelPicker;

        [SerializeField]
        protected GameObject _largeWheelPicker;

        [SerializeField]
        protected GameObject _completeWheelPicker;

        protected Image[] _multiplierBgs;
        protected Image[] _currencyBgs;

        protected Color[] _multiplierBaseColors;
        protected Color[] _currencyBaseColors;

        protected Text[] _multiplierTexts;
        protected Text[] _currencyTexts;
        private Transform _lastCurrency;
        private Transform _lastMultiplier;

        private IList<FortuneWheelReward> _rewards;

        private bool isSmallSpinDone;
        private bool isLargeSpinDone;

        private bool _initialized;

        /// <summary>
        /// Points along negative x, the up vector turned 90 degrees counterclockwise. FillRewards
        /// rotates each ring image so that this direction meets the highlighted slot.
        /// </summary>
        private readonly Vector3 RED_DIRECTION = Quaternion.Euler(0, 0, 90) * Vector3.up;

        /// <summary>
        /// Idle turning stops for a ring once its spin launches, so SpinAnimation alone controls it
        /// from then on. The small ring turns positive and the large one negative in z, the same
        /// sense each uses in its spin.
        /// </summary>
        private void Update()
        {
            var rotation = Vector3.forward;
            
            if (!isSmallSpinDone)
            {
                _smallWheelRotatingPart.Rotate(rotation * Time.deltaTime * _idleTurnSpeed);
            }
            if (!isLargeSpinDone)
            {
                _largeWheelRotatingPart.Rotate(-rotation * Time.deltaTime * _idleTurnSpeed);
            }
        }

        private void OnDisable()
        {
            isSmallSpinDone = isLargeSpinDone = false;
            _lastCurrency = _lastMultiplier = null;
        }


        public override void FillRewards(IList<FortuneWheelReward> rewards)
        {
            // Caches child components once. Base colours are captured only on the very first call,
            // so a slot tinted with _maxValueColor is never saved as its base colour.
            if (_multiplierTexts == null)
            {
                _multiplierTexts = new Text[_multipliers.Length];
                _multiplierBgs = new Image[_multipliers.Length];
                if (!_initialized)
                {
                    _multiplierBaseColors = new Color[_multipliers.Length];
                }
                for (int i = 0; i < _multipliers.Length; i++)
                {
                    _multiplierTexts[i] = _multipliers[i].GetComponentInChildren<Text>();
                    _multiplierBgs[i] = _multipliers[i].GetComponentInChildren<Image>();
                    if (!_initialized)
                    {
                        _multiplierBaseColors[i] = _multiplierBgs[i].color;
                    }
                }

                _currencyTexts = new Text[_currencies.Length];
                _currencyBgs = new Image[_currencies.Length];
                if (!_initialized)
                {
                    _currencyBaseColors = new Color[_currencies.Length];
                }
                for (int i = 0; i < _currencies.Length; i++)
                {
                    _currencyTexts[i] = _currencies[i].GetComponentInChildren<Text>();
                    _currencyBgs[i] = _currencies[i].GetComponentInChildren<Image>();
                    if (!_initialized)
                    {
                        _currencyBaseColors[i] = _currencyBgs[i].color;
                    }
                }
            }
            
            isSmallSpinDone = isLargeSpinDone = false;

            _rewards = rewards;
            // Every reward is cast to MultipliableCurrencyWheelReward, and the first one's
            // firstMultiplierIndex splits the list: entries before it are currencies, and entries
            // from it on are multipliers.
            var firstMultiplierIndex = (rewards[0] as MultipliableCurrencyWheelReward).firstMultiplierIndex;

            int maxMultiplier = 0;
            int maxCurrency = 0;
            int indexMaxCurrency = 0;
            int indexMaxMultiplier = 0;

            for (int i = 0; i < firstMultiplierIndex; i++)
            {
                var reward = rewards[i] as MultipliableCurrencyWheelReward;
                // Puts the text back under its slot, undoing the reparenting done after a previous
                // spin.
                _currencyTexts[i].transform.SetParent(_currencies[i].transform);
                _currencyTexts[i].text = reward.currencyAmount.ToString();
                _currencyBgs[i].color = _currencyBaseColors[i];
                // The strict comparison keeps the first of equal maxima; if every amount is 0 or
                // less, slot 0 is highlighted.
                if (reward.currencyAmount > maxCurrency)
                {
                    maxCurrency = reward.currencyAmount;
                    indexMaxCurrency = i;
                }
            }

            _currencyBgs[indexMaxCurrency].color = _maxValueColor;
            // E.g. 6 currencies with the largest at index 2 give 120 degrees, and the image is
            // turned so RED_DIRECTION points to -120 degrees from up.
            float combinedAngle = indexMaxCurrency * 360f / firstMultiplierIndex;

            _smallWheelImg.transform.localRotation =
                Quaternion.FromToRotation(RED_DIRECTION, Quaternion.Euler(0, 0, -combinedAngle) * Vector3.up);

            var multiplierCount = rewards.Count - firstMultiplierIndex;

            for (int i = 0; i < multiplierCount; i++)
            {
                var reward = rewards[i + firstMultiplierIndex] as MultipliableCurrencyWheelReward;
                _multiplierTexts[i].transform.SetParent(_multipliers[i].transform);
                _multiplierTexts[i].text = string.Format("X {0}", reward.multiplierAmount);

                _multiplierBgs[i].color = _multiplierBaseColors[i];
                if (reward.multiplierAmount > maxMultiplier)
                {
                    maxMultiplier = reward.multiplierAmount;
                    indexMaxMultiplier = i;
                }
            }

            _multiplierBgs[indexMaxMultiplier].color = _maxValueColor;
            combinedAngle = indexMaxMultiplier * 360f / multiplierCount;

            _largeWheelImg.transform.localRotation =
                Quaternion.FromToRotation(RED_DIRECTION, Quaternion.Euler(0, 0, -combinedAngle) * Vector3.up);

            _smallWheelMask.gameObject.SetActive(false);
            _centerWheelMask.gameObject.SetActive(false);
            _largeWheelMask.fillAmount = 1;
            _largeWheelMask.gameObject.SetActive(true);
            _smallWheelPicker.SetActive(true);
            _largeWheelPicker.SetActive(false);
            _completeWheelPicker.SetActive(false);
            // Random start angles; SpinAnimation measures its turn from whatever angle the ring
            // has when the spin starts.
            _smallWheelRotatingPart.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));
            _largeWheelRotatingPart.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));
            _initialized = true;
        }

        public override void LaunchSpinAnimation(FortuneWheelReward reward, Action onComplete)
        {
            var actualReward = reward as MultipliableCurrencyWheelReward;
            Transform activeWheel;
            bool isMultiplier = false;

            // A positive multiplierAmount selects the large ring and anything else the small ring.
            // The done flag is set first so that Update stops idle-turning this ring.
            if (actualReward.multiplierAmount > 0)
            {
                activeWheel = _largeWheelRotatingPart;
                isMultiplier = true;
                isLargeSpinDone = true;
            }
            else
            {
                activeWheel = _smallWheelRotatingPart;
                isMultiplier = false;
                isSmallSpinDone = true;
            }

            // Multipliers follow the currencies in _rewards, so the search skips that many entries
            // and i becomes the slot index within the chosen ring. Matching is by reference.
            var offset = isMultiplier ? _currencyTexts.Length : 0;

            for (int i = 0; i < _rewards.Count; i++)
            {
                if (reward == _rewards[offset + i])
                {
                    var pieCount = isMultiplier ? _multiplierTexts.Length : _currencyTexts.Length;
                    // isMultiplier doubles as the clockwise flag, so the large ring spins
                    // clockwise and the small one counterclockwise.
                    StartCoroutine(SpinAndHighlightWheel(activeWheel, i, isMultiplier, pieCount, onComplete));
                    return;
                }
            }
        }

        private IEnumerator SpinAndHighlightWheel(Transform wheel, int index, bool isMultiplier, int pieCount,
            Action onComplete)
        {
            var spinAnimation = SpinAnimation(wheel, index, isMultiplier, pieCount);
            float t = 0f;
            // Tick sounds: with 20 ticks the interval is 0.05, and a tick plays whenever the
            // fake-tip curve at t/_duration passes the next multiple of 0.05, at most once per
            // frame.
            float initialTipInterval = 1f / _fakeTipNumberInAWheelSpin;
            float tipInterval = initialTipInterval;
            while (spinAnimation.MoveNext())
            {
                // Ticks play only while SpinAnimation yields true, that is, during the spin and
                // the pause but not the final adjustment.
                if (spinAnimation.Current)
                {
                    if (_fakeTipAudioClip != null)
                    {
                        t += Time.deltaTime;
                        if (_fakeTipAnimationCurve.Evaluate(t / _duration) > tipInterval)
                        {
                            tipInterval += initialTipInterval;
                            SoundManager.instance.PlaySfx(_fakeTipAudioClip, true, 1f, false, true);
                        }
                    }
                }
                yield return null;
            }

            // After a currency spin the small and centre masks show and the large picker appears
            // for the multiplier spin. After a multiplier spin the large mask is cut to
            // _selectedMaskFillAmount and only the complete picker remains.
            if (!isMultiplier)
            {
                _smallWheelMask.gameObject.SetActive(true);
                _centerWheelMask.gameObject.SetActive(true);
                _largeWheelMask.gameObject.SetActive(false);
                _largeWheelPicker.SetActive(true);
                // The winning text moves under the rotating part so it turns with the ring.
                _currencyTexts[index].transform.SetParent(_smallWheelRotatingPart);
                _lastCurrency = _currencyTexts[index].transform;
            }
            else
            {
                _largeWheelMask.fillAmount = _selectedMaskFillAmount;
                _largeWheelMask.gameObject.SetActive(true);
                _largeWheelPicker.SetActive(false);
                _smallWheelPicker.SetActive(false);
                _completeWheelPicker.SetActive(true);
                _multiplierTexts[index].transform.SetParent(_largeWheelRotatingPart);
                _lastMultiplier = _multiplierTexts[index].transform;
            }

            onComplete?.Invoke();
        }
    }
}
