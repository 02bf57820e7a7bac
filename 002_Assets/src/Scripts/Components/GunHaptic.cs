using System;

/// <summary>
/// A vibration played when the gun fires, after a delay in seconds.
/// </summary>
[Serializable]
public class GunHaptic
{
    public Haptic.FeedbackMode feedbackMode;
    /// <summary>
    /// Seconds after the shot; 0 plays the vibration with the shot.
    /// </summary>
    public float delay;
}
