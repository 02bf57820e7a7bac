/*
 * Places the score text at the screen height of the world origin. SayCheese writes the current
 * score and captures a screenshot after a realtime delay that ignores timeScale.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

namespace CaldeLin
{
	public class ShareCanvas: MonoBehaviour
	{
		[SerializeField] private Text _scoreDisplay;
		private RectTransform _scoreRect;

		[SerializeField] private float _screenshotDelay = 0.5f;

		private void Awake()
		{
			var viewPort = Camera.main.WorldToViewportPoint(Vector3.zero);
			// Maps viewport y to a 1920-unit height centred at 0. A viewport y of 0.75 gives 480.
			_scoreDisplay.rectTransform.anchoredPosition = new Vector2(0, (viewPort.y - 0.5f) * 1920);
		}

		private void SayCheese()
		{
			_scoreDisplay.text = StatsManager.instance.currentScore.ToString();
			StartCoroutine(DelayedScreenshot());
		}

		private IEnumerator DelayedScreenshot()
		{
			yield return new WaitForSecondsRealtime(_screenshotDelay);
			ViralityManager.instance.CaptureScreenshot();
		}
	}
}
