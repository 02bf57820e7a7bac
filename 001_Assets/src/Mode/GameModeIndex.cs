namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Index of a mode in the MainProcess' modes: NONE is the menu, where no game runs.
    /// </summary>
    public enum GameModeIndex
    {
        NONE
    }
}
