using UnityEngine;

/// <summary>
/// The stages a run picks from, from stage minStage on (from boss minStage on, for a boss pool).
/// </summary>
[CreateAssetMenu(fileName = "StagePool", menuName = "SG/Stage Pool", order = 0)]
public class StagePool : ScriptableObject
{
    public Stage[] stages;
    public uint minStage;
    public StagePoolOverride[] overridingPools;
}
