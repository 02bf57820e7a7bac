/*
 * Shows the player's currency total and animates coin icons flying from reward sources into the
 * counter. Streaks, boss kills, mission and achievement claims, daily gifts, shop purchases and
 * level-ups all feed SpawnAndMoveCoins, which spawns at most _capNbrCoins icons and splits large
 * amounts across them. Each coin arcs sideways, then flies to anchored position zero on the coin
 * canvas. When StatsManager's preventDisplayUpdate was set at spawn time, each arrival adds its
 * share to the text instead of the total appearing at once. Play and game-over events disable and
 * re-enable the shop button and its frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using TORDATRA.TelbetorStarterKit;

public sealed class SGCurrencyView : View
{
    [SerializeField]
    private Text _currencyText;

    [SerializeField]
    private RectTransform _coinCanvas;
    [SerializeField]
    private RectTransform _coinPrefab;

    [SerializeField]
    private float _coinMoveSpeed = 1.0f;
    /// <summary>
    /// The most coins spawned for one reward; larger amounts are split across this many coins.
    /// </summary>
    [SerializeField]
    private int _capNbrCoins = 20;
    [SerializeField]
    private float _initialTrajectoryDuration = 0.5f;
    [SerializeField]
    private float _initialTrajectoryRandomRadius = 25.0f;
    [SerializeField]
    private float _initialTrajectoryHeight = 100.0f;
    [SerializeField]
    private float _initialTrajectoryOffset = 100.0f;
    [SerializeField]
    private AnimationCurve _initialTrajectory;

    [SerializeField]
    private Animator _countAnimator;

    SGMissionPage _missionPage;
    SGAchievementsPage _achievementPage;

    SpinnyGunMode _mode;
    Vector3 _cameraPosition;
    float _worldToCanvas = 0.0f;
    /// <summary>
    /// Stays -1 until Awake's first SetTextDisplayed call.
    /// </summary>
    int _currentDisplayed = -1;
    bool _bossFlag = false;

    [SerializeField]
    Button _coinButton;

    [SerializeField]
    GameObject _cadreGameObject;
    [SerializeField]
    GameObject _crossGameObject;

    /// <summary>
    /// Number of coins still in flight; used to trigger the counter animation once, on the last
    /// arrival.
    /// </summary>
    int _numberCurrentCoins;

    private void Awake()
    {
        // Shows the stored total before subscribing; subscriptions happen in Awake, not in
        // OnInitialize.
        SetTextDisplayed(StatsManager.instance.currency);
        StatsManager.onCurrencyChanged += SetCurrency;

        SpinnyGunMode.onStreak += SpinnyGunMode_onStreak;
        SpinnyGunMode.onStageChanged += SpinnyGunMode_onStageChanged;
        SpinnyGunMode.onGameOver += OnGameOver;
        SpinnyGunMode.onPlay += OnPlay;
        ProgressionManager.onGlobalMissionClaimed += MissionPage_onClaimGlobalReward;
        ProgressionManager.onMissionClaimed += MissionPage_onClaimMission;
        ProgressionManager.onPlayerLevelUp += OnPlayerLevelUp;
        SGDailyGiftPopup.onReward += SGDailyGiftPopup_onReward;
        SGAchievementsPage.onClaim += SGAchievementsPage_onClaim;

        SGShopPopup.onCoinsBought += SGShopPopup_OnCoinsBought;

        _coinButton.onClick.AddListener( OpenPopup );

        float orthographicSize = Camera.main.orthographicSize;
        // Canvas units per world unit: orthographic size 5 gives 960 / 5 = 192.
        _worldToCanvas = 960.0f / orthographicSize;
        // Captured once, so later camera moves don't affect spawn positions.
        _cameraPosition = Camera.main.transform.position;


        _mode = MainProcess.instance.GetMode<SpinnyGunMode>(1);
    }

    private void OnDestroy()
    {
        StatsManager.onCurrencyChanged -= SetCurrency;
        SpinnyGunMode.onStreak -= SpinnyGunMode_onStreak;
        SpinnyGunMode.onStageChanged -= SpinnyGunMode_onStageChanged;
        SpinnyGunMode.onGameOver -= OnGameOver;
        SpinnyGunMode.onPlay -= OnPlay;
        ProgressionManager.onGlobalMissionClaimed -= MissionPage_onClaimGlobalReward;
        ProgressionManager.onMissionClaimed -= MissionPage_onClaimMission;
        ProgressionManager.onPlayerLevelUp -= OnPlayerLevelUp;
        SGDailyGiftPopup.onReward -= SGDailyGiftPopup_onReward;
        SGAchievementsPage.onClaim -= SGAchievementsPage_onClaim;

        SGShopPopup.onCoinsBought -= SGShopPopup_OnCoinsBought;
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
    }

    private void SGDailyGiftPopup_onReward(SGDailyGiftItem item)
    {
        int currencyReward = item.GetCurrencyReward();
        Vector3 coinPosition = item.GetCoinPosition();
        SpawnAndMoveCoins( currencyReward, coinPosition );
    }

    private void SpinnyGunMode_onStageChanged(int stage, bool isBoss, bool isBossHard)
    {
        _bossFlag = isBoss;
    }

    public void SpawnAndMoveCoins(int amount, Vector3 initialPostion, bool useCamera = false)
    {
        // Read once for all coins of this reward; SetTextDisplayed clears the flag on the first
        // arrival, so later rewards see false.
        bool shouldIncreaseCount = StatsManager.instance.preventDisplayUpdate;
        // Up to the cap, one coin per unit, each worth 1; zero or negative amounts spawn nothing.
        if ( amount <= _capNbrCoins )
        {
            for ( int i = 0; i < amount; i++ )
            {
                RectTransform coin = SpawnCoin( initialPostion, useCamera );
                StartCoroutine( MoveCoin( coin, shouldIncreaseCount ) );
            }
        }
        else
        {
            // Each coin takes floor(remaining amount / remaining coins) and the last takes the
            // rest, so the shares always sum to the amount: 50 over 20 coins gives ten coins of 2,
            // then ten of 3.
            int remainingCoinNbr = _capNbrCoins;
            for ( int i = 0; i < _capNbrCoins; i++ )
            {
                int amountPerCoin = amount / remainingCoinNbr;
                
                RectTransform coin = SpawnCoin( initialPostion, useCamera );
                StartCoroutine( MoveCoin( coin, shouldIncreaseCount, amountPerCoin ) );

                remainingCoinNbr--;
                amount -= amountPerCoin;
            }
        }
    }

    private void MissionPage_onClaimMission(AchievementData mission)
    {
        if (_missionPage == null)
        {
            // Pages are found on first use and cached.
            _missionPage = (SGMissionPage)FindObjectOfType(typeof(SGMissionPage));
        }
        int level = ProgressionManager.instance.GetMissionLevel(mission);
        // The reward comes from the mission's entry at the player's current mission level.
        int amount = mission.Levels[level].Reward;
        Vector3 initialPostion = _missionPage.GetMissionPosition(mission);
        SpawnAndMoveCoins(amount, initialPostion);
    }

    private void MissionPage_onClaimGlobalReward(GlobalMissionReward missionReward)
    {
        if (_missionPage == null)
        {
            _missionPage = (SGMissionPage)FindObjectOfType(typeof(SGMissionPage));
        }
        Vector3 initialPostion = _missionPage.GetGlobalRewardCoinPosition();
        // Only the first reward entry's currency is animated.
        SpawnAndMoveCoins(missionReward.Rewards[0].CurrencyReward, initialPostion);
    }

    private void SGAchievementsPage_onClaim(ProgressionReward reward)
    {
        if (_achievementPage == null)
        {
            _achievementPage = (SGAchievementsPage)FindObjectOfType(typeof(SGAchievementsPage));
        }

        // SetTextDisplayed also clears preventDisplayUpdate, so the coins spawned below don't add
        // to the text when they arrive.
        SetTextDisplayed( StatsManager.instance.currency);

        Vector3 position = _achievementPage.GetCoinOriginalPosition();

        SpawnAndMoveCoins(reward.CurrencyReward, position);
    }

    private void SpinnyGunMode_onStreak(int streakCount, HitTargetInfo target)
    {
        // Outside boss stages, every hit from a streak of 2 on yields one coin; during a boss
        // stage, only the hit that leaves the target at 0 hp pays, with the mode's bossReward.
        if (!_bossFlag)
        {
            if (streakCount > 1)
            {
                SpawnAndMoveCoins(1, target.position, true);
            }

        }
        if ( _bossFlag && target.hp == 0 )
        {
            SpawnAndMoveCoins(_mode.bossReward, target.position, true);
        }
    }

    /// <summary>
    /// With useCamera, the world position is taken relative to the captured camera position, then
    /// scaled into canvas units under this view before reparenting.
    /// </summary>
    RectTransform SpawnCoin(Vector3 targetPosition, bool useCamera = false)
    {
        RectTransform coin = Instantiate(_coinPrefab, transform);
        Vector3 relPosition = targetPosition;
        if (useCamera)
        {
            relPosition -= _cameraPosition;
        }

        coin.anchoredPosition = relPosition * _worldToCanvas;
        // worldPositionStays keeps the coin on screen where it was placed while it moves to
        // _coinCanvas.
        coin.SetParent(_coinCanvas, true);
        return coin;
    }

    IEnumerator MoveCoin( RectTransform coin, bool shouldIncreaseCount, int amountPerCoin = 1 )
    {
        _numberCurrentCoins++;
        
        float duration = _initialTrajectoryDuration;
        Vector2 position = coin.anchoredPosition;
        {
            Vector2 initialPosition = position;
            Vector2 randomOffset = Random.insideUnitCircle * _initialTrajectoryRandomRadius;
            // The arc heads toward x = 0: a coin at x = 300 with offset 100 and jitter 10 ends
            // near x = 210, while one at x <= 0 moves right.
            float dstX = initialPosition.x + ((position.x > 0) ? -1 : 1) * _initialTrajectoryOffset + randomOffset.x;
            float height = _initialTrajectoryHeight + randomOffset.y;

            // t advances by deltaTime / duration; if the view goes inactive, the loop stops and
            // the coin keeps its current position.
            for (float t = 0; t <= 1 && gameObject.activeInHierarchy; t += Time.deltaTime / duration)
            {
                position.x = Mathf.Lerp(initialPosition.x, dstX, t);
                position.y = initialPosition.y + _initialTrajectory.Evaluate(t) * height;
                coin.anchoredPosition = position;
                yield return null;
            }
        }

        // Flight time scales with distance: at speed 1000, a coin 500 units away takes 0.5 s.
        duration = coin.anchoredPosition.magnitude / _coinMoveSpeed;
        Vector2 src = coin.anchoredPosition;
        Vector2 dst = Vector2.zero;

        for ( float t = 0.0f; t <= duration && gameObject.activeInHierarchy; t += Time.deltaTime )
        {
            coin.anchoredPosition = Vector2.Lerp( src, dst, t/duration );
            yield return null;
        }

        Destroy(coin.gameObject);
        if (shouldIncreaseCount)
        {
            // Capped at the stored currency, so the arriving coins never push the text above the
            // real total.
            SetTextDisplayed(Mathf.Min(_currentDisplayed + amountPerCoin, StatsManager.instance.currency));
        }
        // Only the coin that lands while it is the sole one in flight triggers the counter
        // animation.
        if ( _numberCurrentCoins == 1 )
        {
            _countAnimator.SetTrigger("OnChanged");
        }
        _numberCurrentCoins--;
    }

    public void SetCurrency(int currency)
    {
        // While the flag is set, the arriving coins update the text instead.
        if (!StatsManager.instance.preventDisplayUpdate)
        {
            SetTextDisplayed(currency);
        }
    }

    private void SetTextDisplayed(int currency)
    {
        // The text stops at 99999, but _currentDisplayed keeps the real value.
        if (currency <= 99999)
        {
            _currencyText.text = currency.ToString();
        }
        else
        {
            _currencyText.text = "99999";
        }
        _currentDisplayed = currency;
        // Every display update clears the flag.
        StatsManager.instance.preventDisplayUpdate = false;
    }

    /**
     * BUTTON FUNCTION
     */
    public void OpenPopup()
    {
        PopupView.ShowPopup<SGShopPopup>();
    }

    private void SGShopPopup_OnCoinsBought(int amount)
    {
        // Purchased coins start from this view's own position, taken relative to the camera.
        SpawnAndMoveCoins( amount, transform.position, true );
    }

    private void OnPlay()
    {
        // The shop button is unusable during a run until game over.
        _coinButton.interactable = false;
        _cadreGameObject.SetActive(false);
        _crossGameObject.SetActive(false);
    }

    private void OnGameOver(bool isBestScore)
    {
        _coinButton.interactable = true;
        _cadreGameObject.SetActive(true);
        _crossGameObject.SetActive(true);
    }

    private void OnPlayerLevelUp(int level)
    {
        // Levels gained during a run give no coin animation here.
        if ( MainProcess.instance.GetMode<SpinnyGunMode>().isPlaying )
        {
            return;
        }
        SpawnAndMoveCoins(ProgressionManager.instance.Data.CurrencyRewardPerLevel, transform.position, true);
    }
}
