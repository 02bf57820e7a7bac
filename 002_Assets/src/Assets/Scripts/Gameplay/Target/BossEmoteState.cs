/// <summary>
/// What a boss reacts to, from the shots of the fight.
/// </summary>
public enum BossEmoteState
{
    WAITING,
    FIRST_SHOOT_MISS,
    SECOND_MISS_IN_A_ROW,
    MISS,
    FIRST_SHOOT_HIT,
    FIRST_HIT,
    SECOND_HIT_IN_A_ROW,
    HIT
}
