/*
 * An XP reward that animates its amount flying across the UI and grants the XP later. Claim starts
 * a 0.6 s coroutine on MainProcess and spawns the animation at once. base.Claim, which plays the
 * sound and adds XP through ProgressionManager, runs after the delay.
 */
using System.Collections;
using System.Collections.Generic;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;

[CreateAssetMenu(fileName = "SGXpFortuneWheelReward", menuName = "SG/Fortune Wheel/XP Reward", order = 1)]
public class SGXpFortuneWheelReward : XpFortuneWheelReward
{
    [SerializeField] private RectTransform prefabToSpawn;
    [SerializeField] private AnimationSpotsEnum initialPosition;
    [SerializeField] private AnimationSpotsEnum destination;

    public override void Claim()
    {
        MainProcess.instance.StartCoroutine(DelayedClaim(0.6f));

        UIAnimationsManager.AnimationParameters parameters = new UIAnimationsManager.AnimationParameters(
            _amount,
            initialPosition,
            destination,
            prefabToSpawn);

        UIAnimationsManager.instance.SpawnAndMove(parameters, false);
    }

    IEnumerator<int> DelayedClaim(float duration)
    {
        float t = 0f;

        while (t < duration)
        {
            // The delay is counted in scaled time, so it does not advance while timeScale is 0.
            t += Time.deltaTime;
            yield return 0;
        }

        base.Claim();
    }
}
