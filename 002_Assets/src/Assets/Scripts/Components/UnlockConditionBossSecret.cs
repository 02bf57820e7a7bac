/// <summary>
/// What a secret boss asks of the player before it can be met (its argument is BossSecretStage.arg).
/// </summary>
public enum UnlockConditionBossSecret
{
    NONE,
    LEVEL,
    NUMBER_GUNS_UNLOCKED,
    GUN_EQUIPPED,
    GUN_TYPE_RARITY_EQUIPED,
    NUMBER_BOSS_DEFEATED,
    NUMBER_GAME_PLAYED,
    HIGHSCORE,
    NUMBER_MISSIONS_DONE,
    NUMBER_ACHIEVEMENTS_DONE
}
