/*
 * Shows one boss in a UI slot. SetBoss fills in the name, sprite and life icons. In on-top mode it
 * instantiates the boss prefab as a child scaled to fit and hides the placeholder visuals.
 * Otherwise it shows a beaten boss plainly and an unbeaten one as a rarity-tinted silhouette with
 * question marks. SetEmote restarts a short horizontal shake that Update plays on the prefab
 * instance or the sprite. OnClick passes the stored boss and this transform to the callback given
 * to SetBoss.
 */
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	public class SGSimpleBossDisplayer : MonoBehaviour
	{
		[SerializeField]
		private EmoteBoss bossEmote;
		[SerializeField]
		private Text _bossName;
		[SerializeField]
		private Image _bossImage;
        [SerializeField]
        public SpriteRenderer _bossSprite;
		[SerializeField]
		private Image _bossMask;
		[SerializeField]
		public SpriteRenderer _questionMarkSprite;
		[SerializeField]
		private Image _bossOneLifeImageTemplate;
		[SerializeField]
		private Transform _bossLifeImagesContainer;
        [SerializeField]
        private GameObject _questionMark;
		
		public BossStageDatas _thisbossData;
		private Action<BossStageDatas, Transform> _onClick;

		[SerializeField]
		private Text _unlockSecretBossText;
		public GameObject bossInstantiated;
		/// <summary>
		/// -1 means no shake. SetEmote sets it to 0, and Update advances it until it reaches
		/// timeShakingMax.
		/// </summary>
		private float timeShaking = -1f;
		[SerializeField]
		private float timeShakingMax = .3f;
		[SerializeField]
		private float shakingAmplitude = 20;
		[SerializeField]
		private float shakingSpeed = 100;
		
		/// <summary>
		/// Filled by SetBoss with the starting alpha of every SpriteRenderer in the instantiated
		/// prefab, including inactive ones.
		/// </summary>
		public Dictionary<SpriteRenderer, float> normalAlphaColorsSpritesBoss = new Dictionary<SpriteRenderer, float>();
		public void SetEmote()
		{
			if(bossEmote != null)
			{
				timeShaking = 0;
				bossEmote.TriggerEmoteBossList();
			}
		}

		public void DeactivateEmote()
		{
			if(bossEmote != null)
			{
				bossEmote.Deactivate();
			}
		}
		
		
		
		
		void Update()
		{
			// An instantiated prefab takes precedence over the sprite as the shake target.
			Transform t = null;
			if(bossInstantiated != null)
			{
				t = bossInstantiated.transform;
			}
			else if(_bossSprite != null)
			{
				t = _bossSprite.transform;
			}
			if (t != null)
			{
				

				if (timeShaking < timeShakingMax && timeShaking >= 0)
				{
					
					// Amplitude divides, so a larger value means a smaller shake. With 20 the x
					// offset swings between -0.05 and 0.05.
					t.localPosition = new Vector3(Mathf.Sin(Time.time * shakingSpeed) / shakingAmplitude, 0, 0);
					timeShaking += Time.deltaTime;
				}
				else if(t.localPosition != Vector3.zero)
				{
					// Resets the position once after the shake. The comparison avoids rewriting it
					// every frame.
					t.localPosition = Vector3.zero;
				}
			}

			
		}

		/// <summary>
		/// Sets alpha 0 on the image, sprite, mask and question mark, then stops the emote. The
		/// instantiated prefab is not touched.
		/// </summary>
		public void SetColorsTransparent()
		{
			if(_bossImage != null)
			{
				_bossImage.color = new Color(1, 1, 1, 0);
			}

            if (_bossSprite != null)
            {
                _bossSprite.color = new Color(1, 1, 1, 0);
                
            }

            if(_bossMask != null)
			{
				_bossMask.color = new Color(1, 1, 1, 0);
			}

			if(_questionMarkSprite != null)
			{
				_questionMarkSprite.color = new Color(1, 1, 1, 0);
			}
            DeactivateEmote();
        }
        
        public void SetBoss(BossStageDatas boss, Action<BossStageDatas, Transform> onClick, bool isBossOnTop = false)
		{
			// Both null checks return before any field changes, so the previous callback and boss
			// stay in place.
			if (boss == null)
			{
				Debug.LogError("Null boss");
				return;
			}
			var bossStage = boss.stageBoss;
			if (bossStage == null)
			{
				Debug.LogError("Null bossStage");
				return;
			}

			// This is a reference comparison, taken before _thisbossData is overwritten below.
			bool bossDiff = boss != _thisbossData;
			if (_bossName != null)
			{
				_bossName.text = LocalizationManager.instance.GetLocalizedString(bossStage.bossNameKey);
			}
			
			// first fetch of boss data
			if (bossStage.bossSprite == null || bossStage.bossHp == 0)
			{
				bossStage.UpdateBossInfo();
			}

			if (_bossImage != null)
			{
				_bossImage.sprite = bossStage.bossSprite;
			}

			if (_bossSprite != null)
			{
				_bossSprite.sprite = bossStage.bossSprite; 
				// Scales the sprite so its larger side is 1.2. For example, 2.4 x 1.2 gives scale
				// 0.5, and the question mark then gets 0.5/0.5 = 1.
				var bounds = _bossSprite.sprite.bounds;
				if (bounds.size.x > 0 || bounds.size.y > 0)
				{
					float scale = 1.2f / Mathf.Max(bounds.size.x, bounds.size.y);
					_bossSprite.transform.localScale = new Vector3(scale, scale, 1);
					if(_questionMarkSprite != null && scale > 0)
					{
						_questionMarkSprite.transform.localScale = new Vector3(0.5f/scale, 0.5f/scale, 1);
					}
				}
				else
				{
					Debug.LogError("No sprite, bounds 0");
				}
				
			}

			if (_bossOneLifeImageTemplate != null && _bossLifeImagesContainer != null)
			{
				// Add new life
				for (var i = _bossLifeImagesContainer.childCount; i < bossStage.bossHp; i++)
				{
					Instantiate(_bossOneLifeImageTemplate, _bossLifeImagesContainer);
				}

				// Remove lives
				for (var i = _bossLifeImagesContainer.childCount; i > bossStage.bossHp; i--)
				{
					Destroy(_bossLifeImagesContainer.GetChild(i - 1).gameObject);
				}
			}

			_onClick = onClick;

			// In on-top mode the prefab is rebuilt only while SpinnyGunMode is not playing and the
			// boss changed or no instance exists. Otherwise the instance and _thisbossData are
			// kept.
			if (isBossOnTop && boss.bossPrefab != null)
			{
				if (!MainProcess.instance.GetMode<SpinnyGunMode>().isPlaying)
				{
					if (bossDiff || bossInstantiated == null)
					{
						_thisbossData = boss;
						if(bossInstantiated != null)
						{
							Destroy(bossInstantiated);
						}
						bossInstantiated = Instantiate(boss.bossPrefab, transform);
						// The prefab needs a BoxCollider2D. Its larger bound side is scaled to
						// 1.8, so a 3.6-wide collider gives 0.5.
						var bounds = bossInstantiated.GetComponent<BoxCollider2D>().bounds;
						if (bounds.size.x > 0 || bounds.size.y > 0)
						{
							float scale = 1.8f / Mathf.Max(bounds.size.x, bounds.size.y);
							bossInstantiated.transform.localScale = new Vector3(scale, scale, 1);
						}

						// Cleared first, because the old entries belong to the destroyed instance.
						normalAlphaColorsSpritesBoss.Clear();
						
						var allSpritesBoss = bossInstantiated.GetComponentsInChildren<SpriteRenderer>(true);
						foreach (var item in allSpritesBoss)
						{
							normalAlphaColorsSpritesBoss.Add(item, item.color.a);
						}
					}
				}

				
				if(bossInstantiated != null)
				{
					// Every descendant is moved to the Player layer on each on-top call, even when
					// the instance is reused.
					foreach (var child in bossInstantiated.GetComponentsInChildren<Transform>())
					{
						child.gameObject.layer = LayerMask.NameToLayer("Player");
					}
					
					bossInstantiated.transform.localPosition = Vector3.zero;
				}

				if(_questionMarkSprite != null)
				{
					_questionMarkSprite.gameObject.SetActive(false);
				}
				
				if (_bossSprite != null)
				{
					// Zero alpha plus zero scale hides the placeholder sprite, so only the prefab
					// shows.
					_bossSprite.color = new Color(0, 0, 0, 0);
					_bossSprite.transform.localScale = Vector3.zero;
				}

				if (_bossMask != null)
				{
					_bossMask.enabled = false;
				}

				if (_questionMark != null)
				{
					_questionMark.SetActive(false);
				}
			}
			else
			{
				// The placeholder path destroys any prefab instance. Beaten bosses show their
				// name, lives and a white sprite. Unbeaten ones show a tinted mask, question marks
				// and a black silhouette, and their sprite alpha is kept.
				_thisbossData = boss;
				if (bossInstantiated != null)
				{
					Destroy(bossInstantiated);
				}

				if (!_thisbossData.hasBeenBeaten)
				{
					DeactivateEmote();

					if (_bossMask != null)
					{
						var rarity = BossManager.instance.GetRarityFromDifficulty(_thisbossData.bossDifficulty);
						var rarityColor = RarityManager.instance.GetRarityColor(rarity);
						// The current mask alpha is kept, so a mask made transparent stays
						// invisible while its tint changes.
						_bossMask.color = new Color(rarityColor.r, rarityColor.g, rarityColor.b, _bossMask.color.a);
					}
				}

				if (_bossName != null)
				{
					_bossName.enabled = _thisbossData.hasBeenBeaten;
				}

				if (_bossLifeImagesContainer != null)
				{
					_bossLifeImagesContainer.gameObject.SetActive(_thisbossData.hasBeenBeaten);
				}

				if (_bossMask != null)
				{
					_bossMask.enabled = !_thisbossData.hasBeenBeaten;
				}
				
				if(_questionMarkSprite != null)
				{
					_questionMarkSprite.gameObject.SetActive(!_thisbossData.hasBeenBeaten);
				}

                if (_questionMark != null)
                {
                    _questionMark.SetActive(!_thisbossData.hasBeenBeaten);
                }
                

                if (_bossSprite != null)
				{
					if (_thisbossData.hasBeenBeaten)
					{
						_bossSprite.color = new Color(1, 1, 1, _bossSprite.color.a);
					}
					else
					{
						_bossSprite.color = new Color(0, 0, 0, _bossSprite.color.a);
					}
				}
			}

			if (_unlockSecretBossText != null)
			{
				// Only legendary, unbeaten bosses show their secret stage's unlock condition. A
				// missing secret stage logs an error and returns, leaving the text as it was.
				if (BossManager.instance.GetBossRarity(boss.stageBoss.id) == SkinRarity.Legendary
					&& !boss.hasBeenBeaten)
				{
					var secretStage = BossManager.instance.GetBossSecretStageFromBoss(boss.stageBoss.id);

					if (secretStage == null)
					{
						Debug.LogError("Boss secret but not secret ? " +
									   LocalizationManager.instance.GetLocalizedString(boss.stageBoss
										   .bossNameKey));
						return;
					}
					
					if (!_unlockSecretBossText.enabled)
					{
						_unlockSecretBossText.enabled = true;
					}

					_unlockSecretBossText.text = secretStage.GetUnlockConditionDescription();
				}
				else if(_unlockSecretBossText.enabled)
				{
					_unlockSecretBossText.enabled = false;
				}
			}
		}

		public void OnClick()
		{
			// Passes the last stored boss, which in on-top mode can differ from the boss most
			// recently given to SetBoss.
			_onClick?.Invoke(_thisbossData, transform);
		}
	}
}
