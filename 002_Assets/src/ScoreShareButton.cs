namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Button that shares the player's best score with the ViralityManager's score text and picture.
    /// </summary>
    public class ScoreShareButton : ShareButton
    {
        protected override void Share()
        {
            // Shares the best score instead of the localized text of the base class.
            ViralityManager.instance.Share(StatsManager.instance.bestScore);
        }
    }
}
