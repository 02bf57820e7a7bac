/*
 * Shows the boss-stage intro and the boss-defeat sequence, driven entirely by game events rather
 * than direct calls. A boss stage-change opens the view and records the boss rarity, and the first
 * non-boss stage after it closes the view. While the view is active, each target hit greys out one
 * life icon. Opening runs BossStageAnim, which sizes the life icons to the boss's life, hides both
 * cameras during the intro and restores them afterwards. CloseUI stops firing, awards XP by
 * rarity, waits for the level-up and fortune-wheel progress animations, may show an interstitial
 * or the fortune wheel view, then re-enables cameras and firing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGBossView : View
{
    public Text bossName;
    public Image life;
    public Color lifeColor = Color.white;
    public Color noLifeColor = Color.white;
    public GameObject bossDefeat;
    public Image bossImage;
    public Image secretBossImage;
    public Image gunImage;
    public SpriteRenderer[] gunSpriteRenderers;
    public Animator animator;
    public GameObject versus;
    public GameObject dbzFx;
    public Text textBossHard;

    /// <summary>
    /// Static, so other classes can read it: set just before an interstitial is requested after a
    /// boss defeat with no fortune wheel, and cleared 0.15 s after the close sequence ends.
    /// </summary>
    public static bool hackFlagNoPauseInterstitial = false;

    [SerializeField]
    float _xpAnimationDuration = 3.0f;

    [SerializeField]
    SkinRarity _bossRarityToDisplayRarity = SkinRarity.Rare; // Rare rarity and above

    /// <summary>
    /// True while CloseUI's defeat sequence runs; a second CloseUI call during that time exits at
    /// once.
    /// </summary>
    public bool isClosing = false;

    Canvas _canvas;
    SpinnyGunMode _mode;
    /// <summary>
    /// Life icons; element 0 is always the serialized `life` image, and the rest are clones
    /// parented beside it.
    /// </summary>
    List<Image> _lives = new List<Image>();
    Camera _camera;
    Camera _gunCamera;
    /// <summary>
    /// Index of the next icon to grey out; starts at hp - 1 and counts down, reaching -1 once every
    /// icon is used.
    /// </summary>
    int _lastLifeIndex = 0;
    /// <summary>
    /// True from a boss stage's start until the next non-boss stage or game over, so only the stage
    /// right after a boss closes the view.
    /// </summary>
    bool _bossFlag = false;
    bool _isGameOver = false;
    bool _shouldDisplayBossRarity;

    Gun _gun;

    [SerializeField]
    PlayerXPBar _xpBar;

    [SerializeField]
    UISpawnAndMoveAnimation _xpAnimation;

    // Skin Unlocking anim
    [SerializeField]
    GameObject _levelUpItem;

    [SerializeField]
    Image _levelUpItemGun;

    [SerializeField]
    Animator _levelUpItemAnimator;

    // Fortune wheel boss anim
    [SerializeField]
    GameObject _fortuneWheelItem;
    [SerializeField]
    Animator _fortuneWheelItemAnimator;
    [SerializeField]
    Text _fortuneWheelItemFirstNumber;
    [SerializeField]
    Text _fortuneWheelItemNextFirstNumber;
    [SerializeField]
    Text _fortuneWheelItemTotalBossNumber;
    [SerializeField]
    AudioClip _unlockingFortuneWheelAudioClip;

    /// <summary>
    /// Set by a skin unlock and cleared on every stage change; while true, OnPlayerLevelUp starts
    /// no animation of its own.
    /// </summary>
    bool _unlockingXpSkin = false;

    /// <summary>
    /// True for the whole span of DelayedLevelUpAnim; CloseUI waits on it before showing the
    /// fortune wheel item.
    /// </summary>
    bool _showingLevelUpInfos = false;

    SkinRarity _lastBossRarity = SkinRarity.Common;

    protected override void OnInitialize()
    {
        SpinnyGunMode.onStageChanged += SpinnyGunMode_onStageChanged;
        SpinnyGunMode.onGameOver += SpinnyGunMode_onGameOver;
        Target.onHit += Target_onHit;
        ProgressionManager.onPlayerLevelUp += OnPlayerLevelUp;
        ProgressionManager.onXPSkinUnlocked += OnXPSkinUnlocked;

        _mode = MainProcess.instance.GetMode<SpinnyGunMode>();
        _camera = Camera.main;

        // GunCamera is looked up by name as a sibling of the main camera, so both must share a
        // parent or this line throws.
        _gunCamera = _camera.transform.parent.Find( "GunCamera" ).GetComponent<Camera>();


        _xpBar.gameObject.SetActive(false);
        // Seeds the list with the template icon that BossStageAnim clones.
        _lives.Add(life);
        _canvas = GetComponent<Canvas>();
        _gun = GameObject.Find("Gun").GetComponent<Gun>();
    }

    void OnDestroy()
    {
        SpinnyGunMode.onStageChanged -= SpinnyGunMode_onStageChanged;
        SpinnyGunMode.onGameOver -= SpinnyGunMode_onGameOver;
        Target.onHit -= Target_onHit;
        ProgressionManager.onPlayerLevelUp -= OnPlayerLevelUp;
        ProgressionManager.onXPSkinUnlocked -= OnXPSkinUnlocked;
    }

    void Target_onHit(Target target)
    {
        // Hits arriving while the view is inactive leave the life icons untouched.
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }

        // Bounds check: with hp 3 the index goes 2, 1, 0, then -1, and any further hits change
        // nothing.
        if (_lastLifeIndex < _lives.Count && _lastLifeIndex >= 0)
        {
            Image lifeImage = _lives[_lastLifeIndex];
            lifeImage.color = noLifeColor;
            // Each life icon needs an Animator with an "OnChanged" trigger.
            lifeImage.GetComponent<Animator>().SetTrigger("OnChanged");
            _lastLifeIndex--;    
        }
        
    }

    void SpinnyGunMode_onGameOver(bool isNewBestScore)
    {
        _bossFlag = false;
        _isGameOver = true;
        Close();
    }

    void SpinnyGunMode_onStageChanged(int stage, bool isBoss, bool isBossHard)
    {
        _unlockingXpSkin = false;
        if (isBoss)
        {
            _shouldDisplayBossRarity = false;
            // This rarity later selects the XP reward and whether the Mythical-only secret image
            // is shown.
            _lastBossRarity = BossManager.instance.GetBossRarity(_mode.GetCurrentBossId());
            if (_lastBossRarity >= _bossRarityToDisplayRarity)
            {
                _shouldDisplayBossRarity = true;
            }
            _bossFlag = true;
            Open();
        }
        else if (_bossFlag)
        {
            // Later non-boss stages see the flag already false and leave the view alone.
            _bossFlag = false;
            Close();
        }
    }

    protected override void OnOpen()
    {
        // Everything starts hidden; BossStageAnim reveals these after its delays.
        bossDefeat.SetActive(false);
        bossName.gameObject.SetActive(false);
        secretBossImage.gameObject.SetActive(false);
        bossImage.gameObject.SetActive(false);
        StartCoroutine(BossStageAnim());

        versus.SetActive(false);
        dbzFx.SetActive(false);

        _xpBar.gameObject.SetActive(false);

        // Cleared so that closing after this boss plays the defeat sequence.
        _isGameOver = false;
    }

    IEnumerator BossStageAnim()
    {
        // The canvas stays hidden for the first 1.5 s while texts and sprites are filled in.
        _canvas.enabled = false;
        bossName.text = LocalizationManager.instance.GetLocalizedString(_mode.GetCurrentBossNameKey());
        bossImage.sprite = _mode.GetCurrentBossSprite();
        secretBossImage.sprite = _mode.GetCurrentBossSprite();
        SGSkinData currentGun = SkinManager.instance.GetSelectedSkin("Gun") as SGSkinData;
        gunImage.sprite = currentGun.gunData.GetSprite();

        int hp = _mode.GetCurrentBossLife();
        // Clones or destroys icons until the count equals hp: 2 icons with hp 5 adds 3 clones;
        // with hp 1 the last one is destroyed.
        while (_lives.Count < hp)
        {
            _lives.Add(Instantiate(life, life.transform.parent));
        }
        while (_lives.Count > hp)
        {
            int lastIndex = _lives.Count - 1;
            Image lastLife = _lives[lastIndex];
            _lives.RemoveAt(lastIndex);
            Destroy(lastLife.gameObject);
        }
        for (int i = 0; i < _lives.Count; i++)
        {
            _lives[i].color = lifeColor;
        }
        _lastLifeIndex = hp - 1;

        bossName.transform.localScale = Vector3.one;

        if (textBossHard != null)
        {
            if (_shouldDisplayBossRarity)
            {
                textBossHard.enabled = true;
                _lastBossRarity = BossManager.instance.GetBossRarity(_mode.GetCurrentBossId());
                textBossHard.text = LocalizationManager.instance.GetLocalizedString(RarityManager.instance.GetRarityLocalizationKey(_lastBossRarity));
                textBossHard.color = RarityManager.instance.GetRarityColor(_lastBossRarity);
                // The 3.9 s shake matches the 1.0 + 0.5 + 2.4 s of waits below, so it ends as the
                // intro does.
                StartCoroutine(ShakeCoroutine(textBossHard.transform, textBossHard.transform.localPosition, 10.0f, 3.9f));
            }
            else
            {
                textBossHard.enabled = false;
            }
        }

        yield return new WaitForSeconds(1.0f);

        // Both cameras stay off from here until the intro ends, and again during the defeat
        // sequence.
        _camera.enabled = false;
        _gunCamera.enabled = false;

        yield return new WaitForSeconds(0.5f);

        _canvas.enabled = true;
        dbzFx.SetActive(true);
        versus.SetActive(true);
        bossName.gameObject.SetActive(true);

        // Mythical bosses use secretBossImage instead of bossImage.
        if (_lastBossRarity != SkinRarity.Mythical)
        {
            bossImage.gameObject.SetActive(true);
        }
        else
        {
            secretBossImage.gameObject.SetActive(true);
        }

        animator.enabled = true;
        animator.SetTrigger("OnBossEnter");

        yield return new WaitForSeconds(2.4f);
        // With the animator off, the name is pinned at the top: anchored y is half the viewport
        // height minus 50 (1920 gives 910), scaled to 0.7.
        animator.enabled = false;
        bossName.rectTransform.anchoredPosition = new Vector2(0.0f, (_viewController.viewportHeight * 0.5f) - 50.0f);
        Vector3 scale = bossName.transform.localScale;
        scale.x = scale.y = 0.7f;
        bossName.transform.localScale = scale;
        if (_lastBossRarity != SkinRarity.Mythical)
        {
            bossImage.gameObject.SetActive(false);
        }
        else
        {
            secretBossImage.gameObject.SetActive(false);
        }

        versus.SetActive(false);
        dbzFx.SetActive(false);
        if (textBossHard != null)
        {
            textBossHard.enabled = false;
        }
        _camera.enabled = true;
        _gunCamera.enabled = true;
    }

    /// <summary>
    /// Each frame offsets the transform by a random point in the unit circle times shakeAmount,
    /// then restores the exact original position at the end.
    /// </summary>
    IEnumerator ShakeCoroutine( Transform t, Vector3 originalPos, float shakeAmount, float duration )
    {
        float currentDuration = 0.0f;
        while ( currentDuration < duration )
        {
            currentDuration += Time.deltaTime;
            // The Vector2 converts with z = 0, so the shake moves only x and y.
            Vector3 random = Random.insideUnitCircle;
            t.localPosition = originalPos + random * shakeAmount;
            yield return null;
        }

        t.localPosition = originalPos;
    }

    protected override IEnumerator CloseUI()
    {
        // A game-over close skips the defeat sequence and clears the flag for the next boss.
        if (_isGameOver)
        {
            _isGameOver = false;
            yield break;
        }

        if (isClosing)
        {
            yield break;
        }

        isClosing = true;

        yield return new WaitForSeconds(0.4f);
        // Firing stops 0.4 s into the close and is re-enabled only on the last line.
        _gun.canFire(false);
        yield return new WaitForSeconds(1.1f);
        animator.enabled = true;
        animator.SetTrigger("OnBossExitBegin");
        bossDefeat.SetActive(true);
        _xpBar.Refresh();
        _xpBar.gameObject.SetActive(true);

        _camera.enabled = false;
        _gunCamera.enabled = false;

        yield return new WaitForSeconds(1.1f);

        int bossReward = BossManager.instance.GetXpReward(_lastBossRarity);

        ProgressionManager.instance.AddXp(bossReward);

        // The XP bar animates toward the new total alongside the steps below; it is waited on
        // before the exit animation.
        StartCoroutine(_xpBar.XpIncrementedCoroutine(_xpAnimationDuration, ProgressionManager.instance.GetXP()));

        _xpAnimation.SpawnAndMove(bossReward, bossDefeat.transform.position);

        SoundManager.instance.PlaySfx("BossVictorySound");

        // Waits for any level-up animation started by the events above.
        while (_showingLevelUpInfos)
        {
            yield return null;
        }

        // Runs the fortune wheel progress item to completion before continuing.
        yield return HandleFortuneWheel();

        while (_xpBar.IsXpIncrementedCoroutineActive())
        {
            yield return null;
        }

        // The interstitial is requested only when the fortune wheel is not available.
        if (!_mode.isFortuneWheelAvailable)
        {
            hackFlagNoPauseInterstitial = true;
            AdsManager.instance.ShowInterstitialIfPossible();
        }
        animator.SetTrigger("OnBossExitEnd");
        yield return new WaitForSeconds(0.45f);
        animator.enabled = false;
        bossDefeat.SetActive(false);
        bossName.gameObject.SetActive(false);
        _xpBar.gameObject.SetActive(false);

        // When the wheel is available, cameras and firing stay off until its view closes.
        if (_mode.isFortuneWheelAvailable)
        {
            SGFortuneWheelView fortuneWheelView = _viewController.GetView<SGFortuneWheelView>();
            _viewController.Open(fortuneWheelView);

            while (fortuneWheelView.isOpen)
            {
                yield return null;
            }
        }

        isClosing = false;

        yield return new WaitForSeconds(0.15f);
        hackFlagNoPauseInterstitial = false;

        _camera.enabled = true;
        _gunCamera.enabled = true;
        _gun.canFire(true);
    }

    IEnumerator HandleFortuneWheel()
    {
        // For 3 of 5 bosses killed, the item switches from "2" to "3" with "5" as the total.
        int currentBossKilledNbr = _mode.GetNumberBossKilledFortuneWheel();
        int nbrToKill = _mode.numberBossToGetFortuneWheel;
        _fortuneWheelItemFirstNumber.text = (currentBossKilledNbr-1).ToString();
        _fortuneWheelItemNextFirstNumber.text = currentBossKilledNbr.ToString();
        _fortuneWheelItemTotalBossNumber.text = nbrToKill.ToString();

        yield return new WaitForSeconds(1.4f);
        _fortuneWheelItem.SetActive(true);
        _fortuneWheelItemAnimator.SetTrigger("Open");
        yield return new WaitForSeconds(0.25f);
        // Reaching the target count adds the unlock sound and the "Bump" trigger.
        if (currentBossKilledNbr == nbrToKill)
        {
            _fortuneWheelItemAnimator.SetTrigger("Switch");
            yield return new WaitForSeconds(0.8f);
            SoundManager.instance.PlaySfx(_unlockingFortuneWheelAudioClip);
            _fortuneWheelItemAnimator.SetTrigger("Bump");
            yield return new WaitForSeconds(0.3f);
        }
        else
        {
            _fortuneWheelItemAnimator.SetTrigger("Switch");
            yield return new WaitForSeconds(1.0f);
        }
        _fortuneWheelItemAnimator.SetTrigger("Close");
        yield return new WaitForSeconds(0.6f);
        // The first number's local y is reset to 0 before the item hides, so the next run starts
        // from there.
        Vector3 pos = _fortuneWheelItemFirstNumber.transform.localPosition;
        pos.y = 0;
        _fortuneWheelItemFirstNumber.transform.localPosition = pos;
        _fortuneWheelItem.SetActive(false);

    }

    /// <summary>
    /// Plays the level-up item without a gun picture; skipped during a skin unlock or while the
    /// view is inactive.
    /// </summary>
    void OnPlayerLevelUp(int level)
    {
        if (_unlockingXpSkin)
        {
            return;
        }
        if ( gameObject.activeInHierarchy )
        {
            _levelUpItemGun.gameObject.SetActive(false);
            StartCoroutine( DelayedLevelUpAnim() );
        }
    }

    /// <summary>
    /// Plays the same level-up item, showing the unlocked skin's sprite.
    /// </summary>
    void OnXPSkinUnlocked( SkinData skin )
    {
        _unlockingXpSkin = true;
        if (gameObject.activeInHierarchy)
        {
            _levelUpItemGun.gameObject.SetActive(true);
            if ( skin as SGSkinData == null )
            {
                Debug.LogError( "The passed skin data isn't a spinny gun skin data" );
            }
            _levelUpItemGun.sprite = (skin as SGSkinData).sprite;
            StartCoroutine( DelayedLevelUpAnim() );
        }
    }

    /// <summary>
    /// Lasts 1.6 s in all, and _showingLevelUpInfos covers the whole span.
    /// </summary>
    IEnumerator DelayedLevelUpAnim()
    {
        _showingLevelUpInfos = true;
        yield return new WaitForSeconds( 0.2f );
        _levelUpItem.SetActive(true);
        _levelUpItemAnimator.SetTrigger("Open");
        yield return new WaitForSeconds( 1.3f );
        _levelUpItemAnimator.SetTrigger("Close");
        yield return new WaitForSeconds( 0.1f );
        _levelUpItem.SetActive(false);
        _showingLevelUpInfos = false;
    }
}
