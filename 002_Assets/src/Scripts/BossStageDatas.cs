/*
 * A plain record pairing a boss stage with its difficulty and beaten state.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class BossStageDatas
{
    public BossStage stageBoss;
    public uint bossDifficulty;
    public bool hasBeenBeaten;
    public GameObject bossPrefab;
    public BossStageDatas(BossStage stageBoss, uint bossDifficulty, bool hasBeenBeaten, GameObject prefab)
    {
        this.stageBoss = stageBoss;
        this.bossDifficulty = bossDifficulty;
        this.hasBeenBeaten = hasBeenBeaten;
        // The prefab is kept only for beaten bosses whose prefab has an Animator. A beaten boss
        // with a null prefab would throw here.
        if (hasBeenBeaten && prefab.GetComponent<Animator>() != null)
        {
            bossPrefab = prefab;
        }
    }
}
