/*
 * Schedules local notifications when the application pauses and cancels all of them when it
 * resumes, so pending reminders only exist while the game is in the background. The mission
 * reminder is always sent; the daily gift and free wheel spin reminders are sent only once their
 * data has been handed in through the static setters, which keep it for every instance of this
 * component. Each Send returns an int that is appended to a list, and that growing list is passed
 * to the next Send.
 */
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class LocalNotificationManager : MonoBehaviour
{

    [SerializeField]
    private LocalizationKey _missionTitle;
    [SerializeField]
    private LocalizationKey _missionDescription;

    [SerializeField]
    private LocalizationKey _dailyGiftTitle;
    [SerializeField]
    private LocalizationKey _dailyGiftDescription;

    [SerializeField]
    private LocalizationKey _shrinkingWheelTitle;
    [SerializeField]
    private LocalizationKey _shrinkingWheelDescription;

    /// <summary>
    /// Static, so the data stays available after the object that set it is gone; stays null until
    /// SetDataShrinkingWheel is called.
    /// </summary>
    static UnlimitedFortuneWheelContainer _fortuneWheelContainer;
    static DailyGift _dailyGift = null;

    public static void SetDataShrinkingWheel(UnlimitedFortuneWheelContainer data)
    {
        _fortuneWheelContainer = data;
    }

    public static void SetDataDailyGift(DailyGift data)
    {
        _dailyGift = data;
    }

    private void SendNotifications()
    {
        List<int> categories = new List<int>();

        // Clearing first keeps repeated pauses from stacking duplicate reminders for the same
        // event.
        CancelNotifications();

        int nonCompletedMissions = ProgressionManager.instance.GetNotClaimedMissionsNumber();
        var timeBeforeDaily = ProgressionManager.instance.GetTimeBeforeNextDailyMission();
        // Fires when the next daily mission becomes available; the delay is measured from the
        // moment of pausing.
        categories.Add(NotificationManager.Send(
            timeBeforeDaily,
            LocalizationManager.instance.GetLocalizedString(_missionTitle),
            LocalizationManager.instance.GetLocalizedString(_missionDescription),
            new Color32(10, 120, 200, 255), escapePauses: true, categories)
        );

        // Skipped entirely until SetDataDailyGift has been called with a non-null gift.
        if (_dailyGift != null)
        {
            var remainingTimeDailyGift = _dailyGift.GetTimeSpanUntilNextReward();
            categories.Add(NotificationManager.Send(
                remainingTimeDailyGift,
                LocalizationManager.instance.GetLocalizedString(_dailyGiftTitle),
                LocalizationManager.instance.GetLocalizedString(_dailyGiftDescription),
                new Color32(10, 120, 200, 255), escapePauses: true, categories)
            );
        }

        // Uses the wheel container passed to SetDataShrinkingWheel, reminding the player when the
        // next free spin is due.
        if(_fortuneWheelContainer != null)
        {
            var remainingTimeToSpin = _fortuneWheelContainer.GetRemainingTimeUntilNextFreeSpin();
            categories.Add(NotificationManager.Send(
                remainingTimeToSpin,
                LocalizationManager.instance.GetLocalizedString(_shrinkingWheelTitle),
                LocalizationManager.instance.GetLocalizedString(_shrinkingWheelDescription),
                new Color32(10, 120, 200, 255), escapePauses: true, categories)
            );
        }
    }

    private void CancelNotifications()
    {
        
        NotificationManager.CancelAllNotifications();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // pauseStatus is true when the app goes to the background and false when it comes back.
        if (pauseStatus)
        {
            SendNotifications();
        }
        else
        {
            // On resume every pending notification is dropped, including ones that belong to other
            // callers of NotificationManager.
            CancelNotifications();
        }
    }
}
