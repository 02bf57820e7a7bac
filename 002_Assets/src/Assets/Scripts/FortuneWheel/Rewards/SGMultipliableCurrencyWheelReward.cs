/*
 * A multipliable currency reward that animates totalAmount flying across the UI and defers the
 * payout. Claim starts a 0.9 s coroutine on MainProcess and spawns the animation at once.
 * base.Claim, which plays the sound and adds the multiplied currency, runs when the delay ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;


[CreateAssetMenu(fileName = "SGMultipliableCurrencyWheelReward", menuName = "SG/Fortune Wheel/Multipliable Currency Reward", order = 1)]
public class SGMultipliableCurrencyWheelReward : MultipliableCurrencyWheelReward
{
    [SerializeField] private RectTransform prefabToSpawn;
    [SerializeField] private AnimationSpotsEnum initialPosition;
    [SerializeField] private AnimationSpotsEnum destination;

    public override void Claim()
    {
        MainProcess.instance.StartCoroutine(DelayedClaim(0.9f));

        UIAnimationsManager.AnimationParameters parameters = new UIAnimationsManager.AnimationParameters(
            totalAmount,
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
            // Time is summed from scaled deltaTime once per yielded frame, so a timeScale of 0
            // holds back the payout.
            t += Time.deltaTime;
            yield return 0;
        }

        base.Claim();
    }
}
