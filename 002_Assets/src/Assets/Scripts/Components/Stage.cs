using UnityEngine;

/// <summary>
/// A stage of a run: the targets spawned on each side of the track and the speed they run at.
/// </summary>
[CreateAssetMenu(fileName = "Stage", menuName = "SG/Stage", order = 0)]
public class Stage : ScriptableObject
{
    public SpawnableTarget[] topTargets;
    public SpawnableTarget[] bottomTargets;
    public SpawnableTarget[] leftTargets;
    public SpawnableTarget[] rightTargets;
    public float speed;
    public bool canSwapTopBottom;
    public bool canSwapLeftRight;
}
