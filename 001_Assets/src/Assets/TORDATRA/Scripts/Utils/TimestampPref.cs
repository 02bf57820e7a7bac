using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A point in time kept in PlayerPrefs under a key (UTC ticks, as a string). PlayerPrefs is only read when
/// the time is asked for, so a TimestampPref can be a field initializer of a ScriptableObject.
/// </summary>
public class TimestampPref
{
    private readonly string _key;

    public TimestampPref(string key)
    {
        _key = key;
    }

    /// <summary>
    /// Gives the saved time (kind Utc); false when no time was saved.
    /// </summary>
    public bool GetTime(out DateTime time)
    {
        long ticks;
        if (PlayerPrefs.HasKey(_key)
            && long.TryParse(PlayerPrefs.GetString(_key), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks)
            && ticks >= DateTime.MinValue.Ticks && ticks <= DateTime.MaxValue.Ticks)
        {
            time = new DateTime(ticks, DateTimeKind.Utc);
            return true;
        }

        time = default(DateTime);
        return false;
    }

    /// <param name="save">Also write PlayerPrefs to disk now.</param>
    public void SetTime(DateTime time, bool save)
    {
        PlayerPrefs.SetString(_key, time.ToUniversalTime().Ticks.ToString(CultureInfo.InvariantCulture));
        if (save)
        {
            PlayerPrefs.Save();
        }
    }
}
