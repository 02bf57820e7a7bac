namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Button that shares the player's best score with the ViralityManager's score text and picture.
    /// </summary>
    public class ScoreShareButton : ShareButton
    {
        protected override void Share()
        {
            SingletonMB<ViralityManager>.instance.Share(SingletonMB<StatsManager>.instance.bestScore);
        }
    }
}
