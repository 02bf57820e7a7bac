using System.ComponentModel;
using Debug = UnityEngine.Debug;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using TORDATRA.TelbetorStarterKit.Ads;
using TORDATRA.TelbetorStarterKit.Ads.Shared;
using TORDATRA.TelbetorStarterKit.InApp;
using Random = UnityEngine.Random;

public class SROptions
{
    private static readonly SROptions _current = new SROptions();
    public static SROptions Current => _current;

    [Category("Ads")]
    public void HeyzapMediationTestSuite()
    {
        SingletonMB<AdsManager>.instance.ShowMediationTestSuite();
    }

    [Category("Debug")]
    public void DeleteSave()
    {
        SingletonMB<ProgressionManager>.instance.ClearJSON();
        PlayerPrefs.DeleteAll();
        Application.Quit();
    }

    [Category("Debug")]
    public SimulationMode iapSimulationMode
    {
        get => IapManager.simulationMode;
        set => IapManager.simulationMode = value;
    }

    [Category("Debug")]
    public void SetShrinkingFortuneWheelAvailable()
    {
    }

    [Category("Debug")]
    public void SetMultipliableFortuneWheelAvailableNextBoss()
    {
        MainProcess.instance.GetMode<SpinnyGunMode>().Debug_SetFortuneWheelNextBoss();
    }

    [Category("Debug")]
    public void BossEveryStage()
    {
        MainProcess.instance.GetMode<SpinnyGunMode>().Debug_BossEveryStage();
    }

    [Category("Debug")]
    public void OnlySecretBosses()
    {
        MainProcess.instance.GetMode<SpinnyGunMode>().Debug_OnlySecretBosses();
    }

    [Category("Debug")]
    public void UnlockAllSkins()
    {
    }

    [Category("Debug")]
    public void Add100Xp()
    {
        SingletonMB<ProgressionManager>.instance.Debug_IncrementXp(100);
    }

    [Category("Debug")]
    public void Add1000Xp()
    {
        SingletonMB<ProgressionManager>.instance.Debug_IncrementXp(1000);
    }

    [Category("Debug")]
    public void Add10Xp()
    {
        SingletonMB<ProgressionManager>.instance.Debug_IncrementXp(10);
    }

    [Category("Debug")]
    public void UnlimitedCurrency()
    {
        SingletonMB<StatsManager>.instance.AddCurrency(999999, false);
    }

    [Category("Debug")]
    public void SetHighScoreTo8000()
    {
        SingletonMB<StatsManager>.instance.SetScore(8000);
        SingletonMB<ProgressionManager>.instance.SetAchievementProgression("Highscore", 8000);
        SingletonMB<StatsManager>.instance.UpdateBestScore();
    }

    [Category("Debug")]
    public void SetLastConnectionSubscriptionToYesterday()
    {
        PlayerPrefs.SetInt("last_subscription_reward", System.DateTime.Now.DayOfYear - 1);
        PlayerPrefs.SetInt("year_subscription_reward", System.DateTime.Now.Year);
    }

    [Category("Debug")]
    public void SetDayOffsetMission()
    {
        SingletonMB<ProgressionManager>.instance.IncrementMissionDayOffset();
    }

    [Category("Debug")]
    public void IncrementAllAchievements()
    {
        for (int i = 0; i < SingletonMB<ProgressionManager>.instance.Data.Achievements.Length; i++)
        {
            SingletonMB<ProgressionManager>.instance.IncrementAchievement(SingletonMB<ProgressionManager>.instance.Data.Achievements[i], 999999);
        }
    }

    [Category("Debug")]
    public void SetBossesAsFought()
    {
        SingletonMB<BossManager>.instance.DEBUG_SetAllBossesAsBeaten(true);
    }

    [Category("Debug")]
    public void SetBossesAsNotFought()
    {
        SingletonMB<BossManager>.instance.DEBUG_SetAllBossesAsBeaten(false);
    }

    [Category("Debug")]
    public void SubscribePlayer()
    {
        SingletonMB<ShopManager>.instance.Debug_GetSubscriptionItem().OnCheckSubscription(true);
    }

    [Category("Debug")]
    public void UnsubscribePlayer()
    {
        SingletonMB<ShopManager>.instance.Debug_GetSubscriptionItem().OnCheckSubscription(false);
    }

#if PACKAGE_MOBILE_NOTIFICATIONS
    [Category("Notification")]
    public void ScheduleSimple()
    {
        int id = NotificationManager.Send(System.TimeSpan.FromSeconds(5), "Simple notification", "Customize icon and color", new Color(1f, 0.3f, 0.15f));
        UnityEngine.Debug.Log(id);
    }

    [Category("Notification")]
    public void ScheduleNormal()
    {
        int id = NotificationManager.Send(System.TimeSpan.FromSeconds(5), "Notification", "Notification with app icon", new Color(0f, 0.6f, 1f), true);
        UnityEngine.Debug.Log(id);
    }

    [Category("Notification")]
    public void ScheduleCustom()
    {
        var p = new NotificationParams
        {
            Id = Random.Range(0, int.MaxValue),
            Delay = System.TimeSpan.FromSeconds(5),
            Title = "Custom notification",
            Message = "Message",
            Ticker = "Ticker",
            Sound = true,
            Vibrate = true,
            Light = true,
            SmallIconColor = new Color(0f, 0.5f, 0f),
            LargeIcon = "app_icon",
        };

        int id = NotificationManager.SendCustom(p);
        UnityEngine.Debug.Log(id);
    }

    [Category("Notification")]
    public void CancelAll()
    {
        NotificationManager.CancelAllNotifications();
    }
#endif

    #region AutoGenerated
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : System.Attribute
    {
        public readonly double Max;
        public readonly double Min;

        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Property)]
    public sealed class IncrementAttribute : System.Attribute
    {
        public readonly double Increment;

        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    public event SROptionsPropertyChanged PropertyChanged;
    public void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, propertyName);
    }

    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Method)]
    public sealed class SortAttribute : System.Attribute
    {
        public readonly int SortPriority;

        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : System.Attribute
    {
        public readonly string Name;

        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }
    #endregion
}
