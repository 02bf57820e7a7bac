// Stand-in for the haptics plugin's Vibration: there is no device to vibrate, so it does nothing.
public static class Vibration
{
    public static void Haptic(Haptic.FeedbackMode mode, bool force = false)
    {
    }
}
