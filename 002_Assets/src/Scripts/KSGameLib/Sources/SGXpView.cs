/*
 * XP HUD that subscribes to progression, achievement and game-mode events in Awake and
 * unsubscribes in OnDestroy. XP gains and level-ups animate the bar, and claimed rewards spawn a
 * flying XP animation. Level-up and skin-unlock popups are shown only outside play. A skin
 * unlocked during play is stored and shown as a popup 2.6 s after game over. The XP panel is not
 * interactable during play; game over restores it and refreshes the bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public sealed class SGXpView : View 
{
	[SerializeField]
	PlayerXPBar _xpBar;
	[SerializeField]
	UISpawnAndMoveAnimation _xpAnimation;
	[SerializeField]
	CanvasGroup _playerXpCanvas;
	[SerializeField]
	float _xpAnimationDuration = 1.5f;
	[SerializeField]
	Canvas _canvas;
	[SerializeField]
	Button _button;

	/// <summary>
	/// Set when a skin unlocks during play, and cleared when game over schedules its popup.
	/// </summary>
	private bool _shouldDisplayUnlockedGunOnGameOver = false;

	private SGSkinData _skinToUnlockOnGameOver;

	void Awake()
	{
		ProgressionManager.onPlayerLevelUp += OnPlayerLevelUp;
		ProgressionManager.onXpIncremented += OnXpIncremented;
		ProgressionManager.onXPSkinUnlocked += OnXPSkinUnlocked;
		SGAchievementsPage.onClaim += OnAchievementsClaimed;
		ProgressionManager.onGlobalMissionClaimed += OnGlobalMissionClaimed;
		GameMode<SpinnyGunMode>.onGameOver += OnGameOver;
		GameMode<SpinnyGunMode>.onPlay += OnPlay;

		_button.onClick.AddListener(ShowLevelRecapPopup);
	}

	private void OnPlay()
	{
		_playerXpCanvas.interactable = false;
	}

	private void ShowLevelRecapPopup()
	{
		PopupView.ShowPopup<SGLevelRecapPopup>();
	}

	private void RefreshXpBar()
	{
		_xpBar.Refresh();
	}

	void OnDestroy()
	{
		ProgressionManager.onPlayerLevelUp -= OnPlayerLevelUp;
		ProgressionManager.onXpIncremented -= OnXpIncremented;
		ProgressionManager.onXPSkinUnlocked -= OnXPSkinUnlocked;
		SGAchievementsPage.onClaim -= OnAchievementsClaimed;
		ProgressionManager.onGlobalMissionClaimed -= OnGlobalMissionClaimed;

		GameMode<SpinnyGunMode>.onGameOver -= OnGameOver;
		GameMode<SpinnyGunMode>.onPlay -= OnPlay;
	}

	private void OnGlobalMissionClaimed(GlobalMissionReward reward)
	{
		// Only the first reward entry's XP is animated.
		_xpAnimation.SpawnAndMove(reward.Rewards[0].XpReward, this.transform.position, false);
	}

	/// <summary>
	/// The bar animation always starts. The popup is skipped while SGLevelPopup reports a skin
	/// unlock in progress, and during play. Otherwise it is shown at once, or queued behind an
	/// already open popup.
	/// </summary>
	void OnPlayerLevelUp(int level)
	{
		StartCoroutine(_xpBar.LevelUpCoroutine(0, level - 1));

		if(SGLevelPopup.isPlayerUnlockingASkin) return;

		int levelsBeforeNextUnlockableSkin = ProgressionManager.instance.GetLevelsBeforeNextUnlockableSkin();
		var nextSkin 									 = ProgressionManager.instance.GetNextUnlockableSkin();
		var popup 										 = PopupView.GetPopup<SGLevelPopup>();

		if(!MainProcess.instance.GetMode<SpinnyGunMode>().isPlaying)
		{
			popup.SetParameters(levelsBeforeNextUnlockableSkin ,nextSkin as SGSkinData, false);

			if(!ViewManager.instance.GetView<PopupView>().isOpen)
				PopupView.ShowPopup<SGLevelPopup>();
			else
				PopupView.QueuePopup(popup);
		}
	}

	/// <summary>
	/// During play, increments are not animated; the bar is refreshed on game over instead.
	/// </summary>
	void OnXpIncremented(int newXpAmount)
	{
		if(!MainProcess.instance.GetMode<SpinnyGunMode>().isPlaying)
			StartCoroutine(_xpBar.XpIncrementedCoroutine(_xpAnimationDuration, newXpAmount));
	}

	void OnAchievementsClaimed(ProgressionReward reward)
	{
		_xpAnimation.SpawnAndMove(reward.XpReward, this.transform.position, false);
	}

	/// <summary>
	/// Outside play it shows the level popup, selects the skin, queues the skin popup and focuses
	/// the inventory page. During play it only records the skin for OnGameOver.
	/// </summary>
	void OnXPSkinUnlocked(SkinData skin)
	{
		var popup = PopupView.GetPopup<SGLevelPopup>();

		if(!MainProcess.instance.GetMode<SpinnyGunMode>().isPlaying)
		{
			popup.SetParameters(skin as SGSkinData, false);
			PopupView.ShowPopup<SGLevelPopup>();
		}

		if(!MainProcess.instance.GetMode<SpinnyGunMode>().isPlaying)
		{
			SkinManager.instance.SetSelectedSkin(skin);
			var skinPopup = PopupView.GetPopup<SGSkinPopup>();
			skinPopup.SetParameters(skin);
			PopupView.QueuePopup(skinPopup);
			var page = transform.parent.GetComponentInChildren<PageView>();
			page.Focus("SGInventoryPage");
		}
		else
		{
			_shouldDisplayUnlockedGunOnGameOver = true;
			_skinToUnlockOnGameOver = skin as SGSkinData;
		}
	}

	void OnGameOver(bool isNewBestScore)
	{
		_playerXpCanvas.interactable = true;
		RefreshXpBar();
		if(_shouldDisplayUnlockedGunOnGameOver)
		{
			_shouldDisplayUnlockedGunOnGameOver = false;
			StartCoroutine(DelayedSkinPopup(_skinToUnlockOnGameOver));
		}
	}

	/// <summary>
	/// Reads _skinToUnlockOnGameOver rather than its argument; both hold the same skin when
	/// OnGameOver starts this coroutine.
	/// </summary>
	IEnumerator DelayedSkinPopup(SGSkinData gun) 
	{
		yield return new WaitForSeconds(2.6f);
		SGSkinPopup skinPopup = PopupView.GetPopup<SGSkinPopup>();
		skinPopup.SetParameters(_skinToUnlockOnGameOver);
		PopupView.ShowPopup<SGSkinPopup>();
	}
}
