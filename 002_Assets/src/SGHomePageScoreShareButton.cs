/*
 * Hides this share button the first time its Awake runs and, from the third run on, shows a reward
 * bubble and pays a one-time currency reward on the first click. A run counter is kept in
 * PlayerPrefs and is only raised until it reaches 2. A second key records that the reward was
 * taken. A click starts a coroutine on MainProcess's instance that waits, plays a coin animation
 * and then adds the currency.
 */
using UnityEngine;
using UnityEngine.Events;
using TORDATRA.TelbetorStarterKit;
using System.Collections;
using System.Collections.Generic;

public class SGHomePageScoreShareButton : ScoreShareButton
{

    [SerializeField] private GameObject _scoreShareRewardBubble;
    
    private const string _numberConnectionKey = "TIMES_APPLICATION_OPENED_KEY";
    private const string _sharingRewardTaken = "SHARING_REWARD_KEY";

    [Header("CoinsAnimation")]
    [SerializeField]
    private RectTransform _prefabToSpawn;
    [SerializeField]
    private AnimationSpotsEnum _initialPosition;
    [SerializeField]
    private AnimationSpotsEnum _destination;

    [SerializeField] private int _currencyReward = 100;

    protected override void Awake()
    {
        base.Awake();
        // Trace of stored values: 0 → store 1 and hide the button; 1 → bubble off, store 2; 2 →
        // bubble and listener if no reward key, and the counter stays at 2.
        var nbrConnections = PlayerPrefs.GetInt(_numberConnectionKey, 0);
        if (nbrConnections < 1)
        {
            PlayerPrefs.SetInt(_numberConnectionKey, ++nbrConnections);
            gameObject.SetActive(false);
            return;
        }

        if (!PlayerPrefs.HasKey(_sharingRewardTaken) && nbrConnections >= 2)
        {
            _scoreShareRewardBubble.SetActive(true);
            _button.onClick.AddListener(GiveRewardOnClicked);
        }
        else
        {
            _scoreShareRewardBubble.SetActive(false);
        }

        if (nbrConnections < 2)
        {
            PlayerPrefs.SetInt(_numberConnectionKey, ++nbrConnections);
        }
    }

    private void GiveRewardOnClicked()
    {
        if (!PlayerPrefs.HasKey(_sharingRewardTaken))
        {
            // The coroutine runs on MainProcess rather than on this button, so it does not depend
            // on the button's GameObject staying active.
            MainProcess.instance.StartCoroutine(DelayedCurrencyReward());
            _scoreShareRewardBubble.SetActive(false);
            // The key is written at once, so a second click before the coroutine ends grants
            // nothing.
            PlayerPrefs.SetInt(_sharingRewardTaken, 1);
        }
    }

    IEnumerator DelayedCurrencyReward()
    {
        yield return new WaitForSeconds(3f);

        var animationParameters = new UIAnimationsManager.AnimationParameters
            (_currencyReward, _initialPosition, _destination, _prefabToSpawn);
        UIAnimationsManager.instance.SpawnAndMove(animationParameters);
        yield return new WaitForSeconds(0.4f);
        // Currency is added 0.4 s after the coins spawn, which is 3.4 s after the click.
        StatsManager.instance.AddCurrency(_currencyReward);
    }
}
