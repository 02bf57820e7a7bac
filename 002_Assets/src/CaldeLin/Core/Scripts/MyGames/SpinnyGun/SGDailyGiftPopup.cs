/*
 * Shows the daily gift popup: it builds one SGDailyGiftItem per configured reward, sets the texts
 * and the claim button, and runs a once-per-second countdown while no reward is ready. When the
 * countdown reaches zero, it enables the gift if needed, destroys the rows and re-runs OnShow to
 * rebuild them. Claiming goes through OnMainButtonPressed, which gives the reward and raises
 * onReward with the row at the gift's current step. _isFocused is set in OnShow and cleared in
 * OnClose, which stops the countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGDailyGiftPopup : DailyGiftPopup
{
    /// <summary>
    /// Static, so it is shared by all instances; raised after GiveReward.
    /// </summary>
    public static event Action<SGDailyGiftItem> onReward;

    [SerializeField]
    Animator _claimBtnAnimator;

    [SerializeField]
    LocalizationKey _notReadyDescriptionText;

    bool _isFocused;

    protected override void OnShow()
    {
        _isFocused = true;

        AdaptUI();

        base.SetUIElementsActive(true, true, true, false);
        _verticalLayoutGroup.gameObject.SetActive(true);

        // Rows are recreated on every show; DestroyInstantiatedItems and OnClose destroy them and
        // null the array.
        _items = new DailyGiftItem[_dailyGift.dailyGiftRewards.Length];

        for (int i = 0; i < _items.Length; ++i)
        {
            _items[i] = Instantiate(_dailyGiftItemPrefab, _verticalLayoutGroup);

            // Days are 1-based: row i is day i+1, and reward step 0 maps to day 1.
            _items[i].SetParameters(i + 1, _dailyGift.dailyGiftRewards[i], _dailyGift.GetCurrentRewardStep() + 1, _dailyGift.GetTimeSpanUntilNextReward());
        }

        // A ready reward makes the claim button beat; otherwise the countdown starts.
        if (_dailyGift.HasReward())
        {
            _claimBtnAnimator.SetBool("ShouldBeat", true);
        }
        else
        {
            StartCoroutine(UpdateTextCoroutine());
        }
    }

    /// <summary>
    /// Each tick re-checks focus, then either rebuilds on expiry or updates the text and starts a
    /// fresh coroutine one second later. WaitForSeconds uses scaled time, so the countdown stalls
    /// when Time.timeScale is 0.
    /// </summary>
    IEnumerator UpdateTextCoroutine()
    {
        if (!_isFocused)
        {
            yield break;
        }

        TimeSpan dailyGiftTimeSpan = _dailyGift.GetTimeSpanUntilNextReward();

        if (dailyGiftTimeSpan <= TimeSpan.Zero)
        {
            if (!_dailyGift.HasReward())
            {
                _dailyGift.EnableDailyGift();
            }

            // The rows are destroyed before OnShow, which allocates and fills a new array.
            DestroyInstantiatedItems();
            OnShow();
            yield break;
        }

        var formatedTimeSpan = string.Format("{0:00}:{1:00}:{2:00}", dailyGiftTimeSpan.Hours, dailyGiftTimeSpan.Minutes, dailyGiftTimeSpan.Seconds);
        _contentTextUI.text = string.Format(LocalizationManager.instance.GetLocalizedString(_notReadyDescriptionText), formatedTimeSpan);

        yield return new WaitForSeconds(1.0f);
        StartCoroutine(UpdateTextCoroutine());
    }

    /// <summary>
    /// The button label set here is compared later in OnMainButtonPressed to decide whether to
    /// claim.
    /// </summary>
    void AdaptUI()
    {
        _titleTextUI.text = LocalizationManager.instance.GetLocalizedString(_titleTextId);
        if (_dailyGift.HasReward())
        {
            _contentTextUI.text = LocalizationManager.instance.GetLocalizedString(_descriptionTextId);
        }
        else
        {
            TimeSpan dailyGiftTimeSpan = _dailyGift.GetTimeSpanUntilNextReward();

            var formatedTimeSpan = string.Format("{0:00}:{1:00}:{2:00}", dailyGiftTimeSpan.Hours, dailyGiftTimeSpan.Minutes, dailyGiftTimeSpan.Seconds);
            _contentTextUI.text = string.Format(LocalizationManager.instance.GetLocalizedString(_notReadyDescriptionText), formatedTimeSpan);
        }

        if (_dailyGift.HasReward())
        {
            _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(_buttonTextId);
        }
        else
        {
            _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(_closeButtonTextId);
        }
    }

    public override void OnMainButtonPressed()
    {
        // Claim mode is detected by matching the button label to the localized claim text.
        if (_mainBtnText.text == LocalizationManager.instance.GetLocalizedString(_buttonTextId))
        {
            _dailyGift.GiveReward();
            if (onReward != null && _items != null)
            {
                // The step is read after GiveReward, and the cast requires the row prefab to be an
                // SGDailyGiftItem.
                onReward((SGDailyGiftItem)_items[_dailyGift.currentStep]);
            }
        }
    }

    void DestroyInstantiatedItems()
    {
        foreach (DailyGiftItem item in _items)
        {
            Destroy(item.gameObject);
        }

        _items = null;
    }

    public override void OnClose()
    {
        // Clearing this first makes any pending countdown tick exit.
        _isFocused = false;

        foreach (DailyGiftItem item in _items)
        {
            Destroy(item.gameObject);
        }

        _items = null;

        _claimBtnAnimator.SetBool("ShouldBeat", false);
    }
}
