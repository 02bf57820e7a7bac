/*
 * Shows the player's level, title, badge and a fill bar of progress toward the next level, all
 * read from ProgressionManager. Refresh snaps the bar to the current values.
 * XpIncrementedCoroutine animates the bar from its current fill to a new XP amount, rolling over
 * one level for each full bar, then calls Refresh. _isXpIncrementedCoroutineActive stops runs from
 * overlapping: a call made while one is running only raises the target XP. _currentBarLevel and
 * _xpAmount are the displayed state, which can lag the manager during animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TORDATRA.TelbetorStarterKit;

public class PlayerXPBar : MonoBehaviour
{

	[System.Serializable] public struct LevelBadges
	{
		public int levelToUnlock;
		public Sprite badge;
		public Color  color;
	}

	[SerializeField] private Text _title;
	[SerializeField] private Text _level;
	[SerializeField] private Image _fillBar;
	[SerializeField] private Image _tempFillBar;
	[SerializeField] private Animator _barAnimator;
	[SerializeField] private Image _badge;

	[SerializeField] private bool _refreshOnStart = true;

	private bool _isXpIncrementedCoroutineActive = false;
	private float _targetFillAmount;

	private int _currentBarLevel;
	private int _xpAmount;

	public bool IsXpIncrementedCoroutineActive(){ return _isXpIncrementedCoroutineActive; }

	private void Start()
	{
		if (_refreshOnStart)
		{
			Refresh();	
		}
		
	}
	
	/// <summary>
	/// Fill is (xp - GetXpToLevel(level)) / PlayerLevels[level-1].XP, and 0 when xp is at or below
	/// the threshold or the level is at or past the last one. With a threshold of 200, a level XP
	/// of 100 and xp 250, the fill is 0.5. With xp 320 it is 1.2, and a value of 1 or more means a
	/// level-up.
	/// </summary>
	private float GetFillValue(int level, int xp)
	{
		int levelXp = ProgressionManager.instance.GetXpToLevel(level);

		if (xp <= levelXp)
		{
			return 0;
		}

		if(level >= ProgressionManager.instance.Data.PlayerLevels.Length)
		{
			return 0f;
		}

		return (float)(xp - levelXp) / ProgressionManager.instance.Data.PlayerLevels[level-1].XP;
	
	}
	public void Refresh()
	{
		_currentBarLevel = ProgressionManager.instance.GetLevel();
		_xpAmount = ProgressionManager.instance.GetXP();
		RefreshBadge(_currentBarLevel);

		_title.text = ProgressionManager.instance.GetLevelTitle();
		_level.text = _currentBarLevel.ToString();
		// At the last level or beyond, the bar is shown full.
		if (_currentBarLevel < ProgressionManager.instance.Data.PlayerLevels.Length)
		{
			_fillBar.fillAmount = GetFillValue(_currentBarLevel, _xpAmount);
			_tempFillBar.fillAmount = 0f;
			
		}
		else
		{
			_fillBar.fillAmount = 1f;
			_tempFillBar.fillAmount = 0f;
		}
		
	}

	public IEnumerator LevelUpCoroutine(float duration, int previousLevel)
	{
		yield break;
	}
	
	public IEnumerator XpIncrementedCoroutine(float duration, int newXpAmount)
	{
		// At max level it only holds the active flag for the duration, so anything polling the
		// flag still waits.
		if (_currentBarLevel >= ProgressionManager.instance.Data.PlayerLevels.Length)
		{
			_isXpIncrementedCoroutineActive = true;
			yield return new WaitForSeconds(duration);
			_isXpIncrementedCoroutineActive = false;
			yield break;
		}

		//If coroutine already taking care of level up animation
		if (_isXpIncrementedCoroutineActive)
		{
			//Update xp amount if new amount is higher (can be possible considering control flow between coroutines)
			if (newXpAmount > _xpAmount)
			{
				_xpAmount = newXpAmount;
				_targetFillAmount = GetFillValue(_currentBarLevel, _xpAmount);
			}
			yield break;
		}

		_isXpIncrementedCoroutineActive = true;
		_xpAmount = newXpAmount;

		float originalFillAmount = _fillBar.fillAmount;

		_targetFillAmount = GetFillValue(_currentBarLevel, _xpAmount);

		while (true)
		{
			if (_targetFillAmount >= 1f)
			{
				_tempFillBar.fillAmount = 1;
			}

			// Each pass animates to full, resets to 0, raises the level and recomputes the target,
			// repeating while at least one more level is earned.
			while (_targetFillAmount >= 1f)
			{
				float t = 0f;

				while (t < duration)
				{
					float fill = Mathf.Clamp01(Mathf.Lerp(originalFillAmount, 1f, t / duration));
					t += Time.deltaTime;
					
					_fillBar.fillAmount = fill;
					yield return null;
				}
				
				
				//Level up ! Set fill to 0 and increase level (if applicable)
				
				
				originalFillAmount = 0f;
				_fillBar.fillAmount = 0f;
				if (_currentBarLevel <= ProgressionManager.instance.Data.PlayerLevels.Length)
				{
					_currentBarLevel++;
				}
				RefreshBadge(_currentBarLevel);

				//Update target fill in case we earned multiple levels
				_targetFillAmount = GetFillValue(_currentBarLevel, _xpAmount);
				
			
				_title.text = ProgressionManager.instance.GetLevelTitle(_currentBarLevel);
				_level.text = _currentBarLevel.ToString();
				
				_barAnimator.SetTrigger("Bump");
			}

			//Max level reached !
			if (_currentBarLevel >= ProgressionManager.instance.Data.PlayerLevels.Length)
			{
				_fillBar.fillAmount = 1f;
				yield return new WaitForSeconds(duration);
				_isXpIncrementedCoroutineActive = false;
				yield break;
			}
			
			//Update fill to XP (only if at the next XP bar!
			
			float x = 0f;
			// Temp bar jumps straight to the target while the main bar animates toward it from
			// originalFillAmount.
			_targetFillAmount = GetFillValue(_currentBarLevel, _xpAmount);
			_tempFillBar.fillAmount = _targetFillAmount;
			bool levelUpDuringAnimation = false;
			while (x < duration)
			{
				float fill = Mathf.Clamp01(Mathf.Lerp(originalFillAmount, _targetFillAmount, x / duration));
				x += Time.deltaTime;
				
				_fillBar.fillAmount = fill;

				//Level up during animation ? Play the level up animation again
				if (_targetFillAmount >= 1)
				{
					// The target can reach 1 here only if another call raised _xpAmount, so the
					// outer loop replays the level-up.
					levelUpDuringAnimation = true;
					break;
				}

				yield return null;
			}

			if (!levelUpDuringAnimation)
			{
				break;
			}
		}
		
		//In case XP was incremented during animation, refresh (can only happen with 1 XP Icon)
		Refresh();

		_isXpIncrementedCoroutineActive = false;
		
	}

	/// <summary>
	/// Scans from the last badge backward and takes the first whose levelToUnlock is at or below
	/// the level. With unlock levels 1, 5 and 10, level 7 gets the badge for 5. If none matches,
	/// the sprite is left unchanged.
	/// </summary>
	private void RefreshBadge(int level)
	{
		LevelBadgeManager.LevelBadge[] badges = LevelBadgeManager.instance.GetLevelBadges();
		for (int i = badges.Length - 1; i >= 0; i--)
		{
			if (level >= badges[i].levelToUnlock)
			{
				_badge.sprite = badges[i].badge;
				return;
			}
		}
	}
	
}
