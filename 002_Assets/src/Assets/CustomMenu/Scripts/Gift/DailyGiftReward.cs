namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// What a step of the daily gift's calendar gives.
    /// </summary>
    public abstract class DailyGiftReward : UnityEngine.ScriptableObject
    {
        /// <param name="step">The calendar step being claimed.</param>
        public abstract void GiveReward(int step);
    }
}
