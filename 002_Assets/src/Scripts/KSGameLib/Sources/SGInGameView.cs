/*
 * Runs the in-game HUD for the SpinnyGun mode. OnInitialize subscribes to static game, target and
 * gun events, and OnDestroy unsubscribes from them. A stage change opens the view and blocks
 * firing. A coroutine for either a normal stage or a boss stage then reveals the stage label,
 * stage circles and ammo, and allows firing again. Hits and streaks spawn score texts that rise
 * and fade, and streaks at or above the fever threshold tint and shake the message text. Ammo
 * shows either as per-bullet animators or as a fill bar, chosen by the equipped gun's useBullets,
 * and game over closes the view.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;
using System.Collections;
using System.Collections.Generic;

namespace SpinnyGun
{
    public class SGInGameView : View
    {
        public Text stage;
        public GameObject bestScoreGameObject;
        public GameObject scoreGameObject;
        public Text message;
        public GameObject ammoMalus;
        public Transform ammoContainer;
        public Animator ammoPrefab;
        public Text scoreAdd;
        public string[] messages;
        public Image stageCircle;
        public RectTransform bossCircle;
        public Text bestScore;
        public GameObject stageClear;
        public GameObject ammoBar;
        public Image ammoBarFill;
        public Color feverColor;
        public Color originalFeverColor;
        /// <summary>
        /// Loop condition for FeverShakeCoroutine; set by qualifying streaks and cleared when fever
        /// mode ends.
        /// </summary>
        bool _shouldShake;
        /// <summary>
        /// Stops a second shake coroutine from starting while one is already running.
        /// </summary>
        bool _shakingCoroutineOn;
        /// <summary>
        /// Rest position of the message, restored when shaking stops.
        /// </summary>
        Vector3 _originalMessageTextPos;
        float _shakeAmount;
        Canvas _canvas;
        List<Animator> _ammos;
        Animator _stageAnimator;
        Vector3 _cameraPosition;
        /// <summary>
        /// Scale from camera-relative world units to canvas anchored units, set as 960 divided by
        /// the camera's orthographic size; a size of 8 gives 120.
        /// </summary>
        float _worldToCanvas;
        Gun _player;
        Image[] _stageCircles;
        SpinnyGunMode _mode;
        /// <summary>
        /// True from the start of BossViewTransition until the next stage change or open;
        /// Target_onHit acts only while it is set, and it moves streak notifications below the
        /// target.
        /// </summary>
        bool _bossStageFlag;
        /// <summary>
        /// Found lazily on the first boss transition, then reused.
        /// </summary>
        Canvas _currencyViewCanvas;
        public Color completedStageColor = Color.white;
        public Color defaultStageColor = Color.white;
        public List<FloatedColor> colorsBarAmmo;
        public bool shouldLerpColorAmmo;
        public Animator animNoMoreAmmoBar;
        public float valueAnimNoMoreAmmoBar = 0.2f;
        [SerializeField]
        LocalizationKey _shotstreakLocalizationKey;
        [SerializeField]
        LocalizationKey _stageXLocalizationKey;
        /// <summary>
        /// Last low/normal state sent to animNoMoreAmmoBar, so its triggers fire only when the
        /// state flips.
        /// </summary>
        private bool _isAmmoBarLow = false;

        /// <summary>
        /// Overwrites any inspector-set messages with localized strings. It pre-creates one ammo
        /// animator per slot of the largest capacity among the player's GunData children. It needs
        /// a camera tagged main, a GameObject tagged "Player" with a Gun, and a bossStageInterval
        /// of at least 2, or indexing _stageCircles[0] fails.
        /// </summary>
        protected override void OnInitialize ()
        {
            GameMode<SpinnyGunMode>.onPlay += CheckOpen;
            GameMode<SpinnyGunMode>.onGameOver += SpinnyGunMode_onGameOver;
            SpinnyGunMode.onStreak += SpinnyGunMode_onStreak;
            SpinnyGunMode.onEnterFieverMode += SpinnyGunMode_onEnterFever;
            SpinnyGunMode.onExitFieverMode += SpinnyGunMode_onExitFever;
            Target.onHit += Target_onHit;
            Gun.onAmmoChanged += OnAmmoChanged;
            SpinnyGunMode.onStageChanged += OnStageChanged;
            messages = new string[] {
                LocalizationManager.instance.GetLocalizedString(LocalizationKey.MEAGRE),
                LocalizationManager.instance.GetLocalizedString(LocalizationKey.SMALL),
                LocalizationManager.instance.GetLocalizedString(LocalizationKey.LOW),
                LocalizationManager.instance.GetLocalizedString(LocalizationKey.SCARCE),
                LocalizationManager.instance.GetLocalizedString(LocalizationKey.NOT_MUCH)
            };
            _originalMessageTextPos = message.transform.localPosition;
            message.gameObject.SetActive(false);
            ammoMalus.SetActive(false);
            float orthographicCameraSize = Camera.main.orthographicSize;
            _worldToCanvas = 960 / orthographicCameraSize;
            _cameraPosition = Camera.main.transform.position;
            _stageAnimator = stage.GetComponent<Animator>();
            _player = GameObject.FindGameObjectWithTag("Player").GetComponent<Gun>();
            // The true argument also includes guns on inactive children, so the pool covers every
            // gun, not just the equipped one.
            var gunDatas = _player.GetComponentsInChildren<GunData>(true);
            int capacity = 0;
            for (int i = 0; i < gunDatas.Length; i++) {
                var data = gunDatas[i];
                capacity = Mathf.Max(data.capacity, capacity);
            }
            _ammos = new List<Animator>(capacity);
            for (int i = 0; i < capacity; i++) {
                var ammo = Instantiate(ammoPrefab, ammoContainer);
                _ammos.Add(ammo);
            }
            ammoBar.SetActive(false);
            // Sets the fill, its color and the low-ammo state to a known starting point.
            SetAmmoBar(0);
            _mode = MainProcess.instance.GetMode<SpinnyGunMode>();
            // One circle per non-boss stage in a cycle; an interval of 5 gives 4 circles, the
            // scene one plus 3 clones under the same parent.
            _stageCircles = new Image[_mode.bossStageInterval-1];
            _stageCircles[0] = stageCircle;
            for (int i=1; i < _mode.bossStageInterval-1; i++) {
                _stageCircles[i] = Instantiate(stageCircle, stageCircle.transform.parent);
            }
            // Keeps the boss circle after the cloned circles in layout order.
            bossCircle.SetAsLastSibling();
            _canvas = GetComponent<Canvas>();
        }

        void OnDestroy ()
        {
            GameMode<SpinnyGunMode>.onPlay -= CheckOpen;
            GameMode<SpinnyGunMode>.onGameOver -= SpinnyGunMode_onGameOver;
            SpinnyGunMode.onStreak -= SpinnyGunMode_onStreak;
            SpinnyGunMode.onEnterFieverMode -= SpinnyGunMode_onEnterFever;
            SpinnyGunMode.onExitFieverMode -= SpinnyGunMode_onExitFever;
            Target.onHit -= Target_onHit;
            Gun.onAmmoChanged -= OnAmmoChanged;
            SpinnyGunMode.onStageChanged -= OnStageChanged;
        }

        void SpinnyGunMode_onGameOver (bool isNewBestScore)
        {
            Close();
        }

        /// <summary>
        /// Hides every HUD element; the stage and boss transition coroutines reveal them again
        /// later.
        /// </summary>
        protected override void OnOpen()
        {
            message.gameObject.SetActive(false);
            ammoMalus.SetActive(false);
            stageClear.SetActive(false);
            ammoBar.SetActive(false);
            ammoContainer.gameObject.SetActive(false);
            stage.gameObject.SetActive(false);
            bestScoreGameObject.SetActive(false);
            scoreGameObject.SetActive(false);
            bestScore.text = StatsManager.instance.bestScore.ToString();
            _bossStageFlag = false;
        }

        /// <summary>
        /// In bullet mode only animators already active get HasAmmo, true for indices below ammo,
        /// so ammo 3 marks indices 0–2 as loaded. In bar mode the fill is ammo over capacity, so 15
        /// of 30 gives 0.5.
        /// </summary>
        void OnAmmoChanged(int ammo)
        {
            if (_player.equippedGun.useBullets) {
                ammoBar.SetActive(false);
                for (int i=0; i < _ammos.Count; i++) {
                    var a = _ammos[i];
                    if (a.gameObject.activeInHierarchy) {
                        a.SetBool("HasAmmo", i < ammo);
                    }
                }
            } else {
                ammoContainer.gameObject.SetActive(false);
                SetAmmoBar((float)ammo / (float)_player.equippedGun.capacity);
            }
        }
        
        /// <summary>
        /// Only reacts during a boss stage. A target still alive hides the score text and shows a
        /// random entry from messages. A destroyed one shows the boss reward and lifts the text's
        /// first child 100 units.
        /// </summary>
        void Target_onHit(Target target)
        {
            if (_bossStageFlag) {
                // Half a unit along the target's up axis, relative to the camera, ready for
                // PlaceNotif to scale.
                var pos = target.transform.position + target.transform.up * 0.5f - _cameraPosition;
                var t = Instantiate(scoreAdd, transform);

                if (target.hp > 0) {
                    t.enabled = false;
                    message.text = RandomPicker.Pick(messages);
                    message.color = Color.white;
                    // Deactivating before activating makes the message go through a fresh enable
                    // even when it is already showing.
                    message.gameObject.SetActive(false);
                    message.gameObject.SetActive(true);
                } else {
                    t.text = string.Format("+{0}", _mode.bossRewardScore);
                    var icon = (RectTransform)t.transform.GetChild(0);
                    var iconPosition = icon.anchoredPosition;
                    iconPosition.y += 100;
                    icon.anchoredPosition = iconPosition;
                }
                PlaceNotif(t.rectTransform, pos);
            }
        }

        /// <summary>
        /// Converts a camera-relative world offset to an anchored position and starts the
        /// rise-and-fade animation; the notification must carry a CanvasGroup.
        /// </summary>
        void PlaceNotif(RectTransform rectTransform, Vector3 position)
        {
            rectTransform.anchoredPosition = position * _worldToCanvas;
            _viewController.StartCoroutine(MoveScoreAdd(rectTransform.GetComponent<CanvasGroup>()));
        }

        /// <summary>
        /// Streak 0 is ignored. The score text is capped at maxShotstreakScoreReward, so with a cap
        /// of 5 a streak of 8 shows "+5", and its icon is hidden. The streak message only appears
        /// from streak 2 upward.
        /// </summary>
        void SpinnyGunMode_onStreak (int streak, HitTargetInfo target)
        {
            if (streak == 0) return; 
            var pos = target.position + target.up * 0.5f - _cameraPosition;
            if (_bossStageFlag) {
                pos = target.position - target.up * 0.5f - _cameraPosition;
            }
            var t = Instantiate(scoreAdd, transform);
            
            if (streak > _mode.maxShotstreakScoreReward) {
                t.text = string.Format("+{0}", _mode.maxShotstreakScoreReward);
            } else {
                t.text = string.Format("+{0}", streak);
            }

            t.transform.GetChild(0).gameObject.SetActive(false);
            PlaceNotif(t.rectTransform, pos);

            if (streak > 1) {
                message.text = string.Format(LocalizationManager.instance.GetLocalizedString(_shotstreakLocalizationKey), streak);
				if (streak >= _mode.fieverModeEnterCap) {
					// Color blend and shake both grow with streaks past the fever cap. With a cap
					// of 3 and a streak of 5, the color amount is 3/7 ≈ 0.43 and the shake is 0.75
					// × 12 = 9. Mathf.Lerp clamps its factor, so the shake never exceeds 12.
					var amount = Mathf.Clamp01((float)(streak - (_mode.fieverModeEnterCap - 1)) / (float)(4+_mode.fieverModeEnterCap));
					message.color = Color.Lerp(originalFeverColor, feverColor, amount);
					_shouldShake = true;
					_shakeAmount = Mathf.Lerp(0, 1, (float)(streak - (_mode.fieverModeEnterCap - 1)) / 4) * 12;
					
					if (!_shakingCoroutineOn) {
						StartCoroutine(FeverShakeCoroutine());
					}
				}

                message.gameObject.SetActive(false);
                message.gameObject.SetActive(true);
            }
		}

        void CheckOpen()
        {
            if (!isOpen) {
                Open();
            }
        }

		void SpinnyGunMode_onEnterFever(int fieverLevel)
		{
        }
        
        /// <summary>
        /// Only clears the flags; the running shake coroutine sees _shouldShake false on its next
        /// frame and restores the rest position.
        /// </summary>
        void SpinnyGunMode_onExitFever(int fieverLevel)
		{
			message.gameObject.SetActive(false);
			message.color = Color.white;
			_shouldShake = false;
			_shakeAmount = 0;
        }
        
		/// <summary>
		/// Each frame offsets the message by a random point in the unit circle scaled by
		/// _shakeAmount, which streaks may change mid-run.
		/// </summary>
		IEnumerator FeverShakeCoroutine()
		{
			_shakingCoroutineOn = true;
			while (_shouldShake) {
				var randomInCircle = (Vector3)Random.insideUnitCircle;
				message.transform.localPosition = _originalMessageTextPos + (randomInCircle * _shakeAmount);
				yield return null;
			}
			message.transform.localPosition = _originalMessageTextPos;
			_shakingCoroutineOn = false;
		}

        /// <summary>
        /// Over 1.75 s it moves the notification up 100 units and fades alpha from 1 to 0. It stops
        /// early if this view becomes inactive and destroys the notification in both cases.
        /// </summary>
        IEnumerator MoveScoreAdd (CanvasGroup cg)
        {
			float duration = 1.75f;
            RectTransform rectTransform = cg.transform as RectTransform;
			var src = rectTransform.anchoredPosition;
			var dst = src + new Vector2(0, 100);
			for (float t = 0; t <= duration && gameObject.activeInHierarchy; t+=Time.deltaTime) {
				rectTransform.anchoredPosition = Vector2.Lerp(src, dst, t/duration);
                cg.alpha = Mathf.Lerp(1f, 0f, t/duration);
                yield return null;
            }
			Destroy(cg.gameObject);
        }

        /// <summary>
        /// Firing stays off until the chosen transition coroutine ends. The colored circle count is
        /// the stage's position in the boss cycle, so with an interval of 5, stage 7 colors 2
        /// circles.
        /// </summary>
        void OnStageChanged (int stage, bool isBoss, bool isBossHard) {
            _player.canFire(false);
            if (!isOpen) {
                Open();
            }
            var coloredStageCircles = stage % _mode.bossStageInterval;
            if (_bossStageFlag) {
                 _bossStageFlag = false;
            }
            if (isBoss) {
                StartCoroutine(BossViewTransition());
            } else {
                StartCoroutine(StageTransition(stage, coloredStageCircles));
            }
        }

        /// <summary>
        /// The first stage of each new cycle after stage 2 waits another 1.8 s; with an interval of
        /// 5 that is stage 6. Stage 1 skips the changed trigger and the 0.7 s wait and plays the
        /// ammo fill animation instead.
        /// </summary>
        IEnumerator StageTransition (int stageNumber, int coloredStageCircles) {
            yield return new WaitForSeconds(0.5f);
            message.gameObject.SetActive(false);
            if (stageNumber > 2 && coloredStageCircles == 1) {
                yield return new WaitForSeconds(1.8f);
            }
            stage.text = string.Format(LocalizationManager.instance.GetLocalizedString(_stageXLocalizationKey), stageNumber);
            
			stage.gameObject.SetActive(true);
            bestScoreGameObject.SetActive(true);
            scoreGameObject.SetActive(true);
            if (stageNumber > 1) {
                _stageAnimator.SetTrigger("OnChanged");
            }

            _stageCircles[0].transform.parent.gameObject.SetActive(true);
            for (int i=0; i < _stageCircles.Length; i++) {
                // With 2 colored circles, indices 0 and 1 get completedStageColor and the rest get
                // defaultStageColor.
                _stageCircles[i].color = (i < coloredStageCircles) ? completedStageColor : defaultStageColor;
            }
            if (stageNumber > 1) {
                yield return new WaitForSeconds(0.7f);
            }
            if (stageNumber == 1) {
                yield return AnimateAmmo();
            }
            _player.canFire(true);
        }

        /// <summary>
        /// After 0.5 s it disables this canvas and the currency canvas, hides the labels, and after
        /// 3.9 s more re-enables both canvases and the score labels. The stage label stays hidden.
        /// Firing returns 0.3 s later. An SGCurrencyView must exist under this view's parent.
        /// </summary>
        IEnumerator BossViewTransition ()
        {
            _bossStageFlag = true;
            yield return new WaitForSeconds(0.5f);

            if (_currencyViewCanvas == null) {
                _currencyViewCanvas = transform.parent.GetComponentInChildren<SGCurrencyView>().GetComponent<Canvas>();
            }

            _currencyViewCanvas.enabled = false;
            message.gameObject.SetActive(false);
            stageClear.SetActive(false);
            _canvas.enabled = false;
            yield return new WaitForSeconds(0.25f);
            stage.gameObject.SetActive(false);
            bestScoreGameObject.SetActive(false);
            scoreGameObject.SetActive(false);

            yield return new WaitForSeconds(3.9f);
            _canvas.enabled = true;
            _currencyViewCanvas.enabled = true;
            bestScoreGameObject.SetActive(true);
            scoreGameObject.SetActive(true);

            yield return new WaitForSeconds(0.3f);
            _player.canFire(true);
        }

        /// <summary>
        /// Hides every ammo child, then reveals them over roughly 0.3 s in total. Bullets appear
        /// one per capacity slot, with extra animators created when capacity exceeds the pool. The
        /// bar fills in steps of capacity/30, at least 1, so a capacity of 90 fills in 30 steps of
        /// 3.
        /// </summary>
        IEnumerator AnimateAmmo()
        {
            for (int i=0; i < ammoContainer.childCount; i++) {
                ammoContainer.GetChild(i).gameObject.SetActive(false);
            }
            float totalDuration = 0.3f;
            if (_player.equippedGun.useBullets) {
                ammoContainer.gameObject.SetActive(true);
                ammoBar.SetActive(false);

                for (int i=0; i < _player.capacity; i++) {
                    yield return new WaitForSeconds(totalDuration / _player.capacity);
                    // Grows the pool when the player's capacity exceeds the animators created in
                    // OnInitialize.
                    if (i >= ammoContainer.childCount) {
                        var ammo = Instantiate(ammoPrefab, ammoContainer);
                        _ammos.Add(ammo);
                        ammo.transform.SetAsLastSibling();
                    }
                    ammoContainer.GetChild(i).gameObject.SetActive(true);
                }
            } else {
                ammoContainer.gameObject.SetActive(false);
                if (_player.capacity > 0) {
                    ammoBar.SetActive(true);
                    SetAmmoBar(0);
                    int numbersteps = 30;
                    for (int i=0; i < _player.capacity; ) {
                        yield return new WaitForSeconds(totalDuration / numbersteps);
                        i += Mathf.Max(1, _player.capacity / numbersteps);
                        
                        SetAmmoBar((float)i / (float)_player.capacity);
                    }
                }
            }
        }

        /// <summary>
        /// Colors the fill from colorsBarAmmo at the given fraction. The low-ammo animator gets
        /// "End" when the value drops to valueAnimNoMoreAmmoBar or below, and "Normal" when it
        /// rises back above it; for example 0.5 → 0.15 fires "End". This happens only while the
        /// animator is active.
        /// </summary>
        void SetAmmoBar(float value)
        {
            ammoBarFill.fillAmount = value;
            ammoBarFill.color = FloatedColor.GetColorFromFloat(value, colorsBarAmmo, shouldLerpColorAmmo);
            if (animNoMoreAmmoBar != null && animNoMoreAmmoBar.isActiveAndEnabled)
             {
                bool newValue = value <= valueAnimNoMoreAmmoBar;
                if (newValue != _isAmmoBarLow)
                 {
                    if (newValue)
                     {
                        animNoMoreAmmoBar.SetTrigger("End");
                     }
                     else
                     {
                        animNoMoreAmmoBar.SetTrigger("Normal");
                     }
                     _isAmmoBarLow = newValue;
                 }
             }
        }
        
        /// <summary>
        /// Shows the pause popup on resume (pause false), unless the save-me offer is showing or
        /// SGBossView's flag is set.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (!pause && !GameOverManager.instance.isDisplayingSaveMe && !SGBossView.hackFlagNoPauseInterstitial) {
                PopupView.ShowPopup<SGPausePopup>();
            }
        }

        public override void OnBackButton()
        {
            if (!GameOverManager.instance.isDisplayingSaveMe) {
                PopupView.ShowPopup<SGPausePopup>();
            }
        }
    }
}
