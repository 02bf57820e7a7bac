using System;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A level of the player: the XP it takes to pass it (the last level's is never reached) and its title.
    /// </summary>
    [Serializable]
    public struct PlayerLevel
    {
        public int XP;
        public LocalizationKey TitleKey;
    }
}
