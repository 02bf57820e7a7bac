namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// The spots of the screen that UIAnimationsManager flies rewards between.
    /// </summary>
    public enum AnimationSpotsEnum
    {
        Center,
        Currency,
        Xp
    }
}
