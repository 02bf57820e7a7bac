/*
 * Two amounts paid together, coins and XP, which the constructor sets in one call.
 */
using System;

namespace TORDATRA.TelbetorStarterKit
{
    [Serializable]
    public struct ProgressionReward
    {
        public int CurrencyReward;
        public int XpReward;

        public ProgressionReward(int currencyReward, int xpReward)
        {
            CurrencyReward = currencyReward;
            XpReward = xpReward;
        }
    }
}
