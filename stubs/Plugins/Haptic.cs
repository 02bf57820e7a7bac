// Stand-in for the haptics plugin: the feedback strengths a device can play.
public static class Haptic
{
    public enum FeedbackMode
    {
        LIGHT,
        MEDIUM,
        HEAVY
    }
}
