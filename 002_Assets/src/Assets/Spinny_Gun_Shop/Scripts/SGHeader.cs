/*
 * Fades the header's canvas group out when play starts and back in after a game over, driven by
 * static game-mode events that are subscribed in Awake. Each fade first stops the opposite fade,
 * waits its initial delay, and then lerps from the last completed alpha to its target. A request
 * for a fade of the same kind is ignored while its coroutine field is still set.
 */
using System.Collections;
using UnityEngine;

public class SGHeader : MonoBehaviour
{
    [SerializeField] private CanvasGroup _canvaGroup = default;

    Coroutine fadeInCoroutine = null;
    Coroutine fadeOutCoroutine = null;
    /// <summary>
    /// Holds the alpha reached by the last fade that finished. An interrupted fade leaves this
    /// value unchanged, so the next fade starts its lerp from here rather than from the canvas
    /// group's current alpha.
    /// </summary>
    float alpha = 1;

    private void Awake()
    {
        SpinnyGunMode.onGameOver += OnGameOver;
        SpinnyGunMode.onPlay += OnPlay;
    }

    private void OnPlay()
    {
        if (fadeOutCoroutine == null)
        {
            fadeOutCoroutine = StartCoroutine(FadeOut(0.1f, 0));
        }
    }

    private void OnGameOver(bool isBestScore)
    {
        if (fadeInCoroutine == null)
        {
            // The fade-in waits 2 seconds and then takes 0.1 seconds, while the fade-out starts at
            // once.
            fadeInCoroutine = StartCoroutine(FadeIn(0.1f, 2f));
        }
    }

    IEnumerator FadeOut(float duration, float initalWaitTime)
    {
        if (fadeInCoroutine != null)
        {
            StopCoroutine(fadeInCoroutine);
            fadeInCoroutine = null;
        }

        float t = 0f;
        while (t < initalWaitTime)
        {
            t += Time.deltaTime;
            yield return null;
        }

        t = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            // Worked example with frames of 0.05 seconds: t/duration becomes 0.5 and then 1.0, so
            // alpha goes halfway and then reaches 0. Mathf.Lerp clamps values above 1, and the
            // lines after the loop snap to the exact target.
            float currentAlpha = Mathf.Lerp(alpha, 0f, t / duration);
            _canvaGroup.alpha = currentAlpha;
            yield return null;
        }
        _canvaGroup.alpha = 0;
        alpha = 0;
        fadeOutCoroutine = null;
    }

    IEnumerator FadeIn(float duration, float initalWaitTime)
    {
        if (fadeOutCoroutine != null)
        {
            StopCoroutine(fadeOutCoroutine);
            fadeOutCoroutine = null;
        }

        float t = 0f;
        while (t < initalWaitTime)
        {
            t += Time.deltaTime;
            yield return null;
        }

        t = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            float currentAlpha = Mathf.Lerp(alpha, 1f, t / duration);
            _canvaGroup.alpha = currentAlpha;
            yield return null;
        }
        _canvaGroup.alpha = 1;
        alpha = 1;
        fadeInCoroutine = null;
    }
}
