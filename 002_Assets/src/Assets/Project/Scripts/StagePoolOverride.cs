using System;

/// <summary>
/// When a boss pool may replace the regular one: at boss number stageOverrided, once the player has had
/// numberGameOverBeforeOverriding game overs, with a percentage chance.
/// </summary>
[Serializable]
public class StagePoolOverride
{
    public int stageOverrided;
    public int numberGameOverBeforeOverriding;
    public int percentage;
}
