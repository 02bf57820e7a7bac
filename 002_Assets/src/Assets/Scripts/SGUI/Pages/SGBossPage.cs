/*
 * Lists boss stages grouped by rarity, lets the player pick one to preview, and tracks how many
 * bosses have been beaten toward unlocking the next gun. PopulateItems creates a displayer for
 * each boss inside the container whose rarity maps to that boss's difficulty, counts beaten bosses
 * into the static numberFoughtBosses, selects a starting boss and then calls
 * InitUnlockingProgress. Selections go through OnItemSelected, which updates the preview
 * displayer, the staged boss and the static _currentSelectedBoss. Boss-unlock events raise the
 * count and refresh the claim bar. Claiming unlocks the gun, shows a skin popup and switches to
 * the inventory page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    public class SGBossPage : Page
    {
        [SerializeField]
        private RectTransform _itemSelection;
        [SerializeField]
        private SGSimpleBossDisplayer _bossSelected;
        [SerializeField]
        private List<BossRarityContainer> _bossContainers;
        [SerializeField]
        private GameObject _bossTemplate;

        [SerializeField]
        private Image _unlockableGun;
        [SerializeField]
        private GameObject _completedBar;
        [SerializeField]
        private Text _inProgresText;
        [SerializeField]
        private Image _inProgressImage;
        [SerializeField]
        private Image _inProgressBorder;
        [SerializeField]
        private CanvasGroup _claimCanvas;
        [SerializeField]
        protected ScrollRect _scrollRect;

        /// <summary>
        /// Mirrors the claim canvas's interactable flag and is reset by every InitUnlockingProgress
        /// call; it is false once all guns are unlocked.
        /// </summary>
        private bool _isRewardAvailable = false;

        /// <summary>
        /// Filled with the clamped progression and the target, for example progression 3 and target
        /// 5 give "3/5".
        /// </summary>
        private string _textProgressionUnlocking = "{0}/{1}";

        /// <summary>
        /// Raised at the end of every InitUnlockingProgress call, including its early return when
        /// all guns are unlocked.
        /// </summary>
        public event System.Action onUnlockProgress;

        /// <summary>
        /// Built by PopulateItems; OnBossUnloked searches it to find the displayer that matches an
        /// unlocked boss.
        /// </summary>
        private List<SGSimpleBossDisplayer> _bossDatasDisplayers;
        /// <summary>
        /// Static, so it is shared by every instance. PopulateItems resets it to zero and recounts
        /// it, and each unlock event that changes a boss's beaten flag adds one.
        /// </summary>
        public static int numberFoughtBosses = 0;
        /// <summary>
        /// Static, so the choice outlives the page; OnFocused pushes it back into the preview
        /// displayer.
        /// </summary>
        public static BossStageDatas _currentSelectedBoss;

        public bool isRewardAvailable()
        {
            return _isRewardAvailable;
        }

        protected override void OnInitialize()
        {
            // Both subscriptions are removed in OnDestroy.
            BossManager.onBossUnloked += OnBossUnloked;
            MainProcess.onModeChanged += MainProcess_onModeChanged;
            base.OnInitialize();
            // The gun sprite is set before PopulateItems, which ends by rebuilding the progress
            // bar from the new count.
            UpdateUnlockableItem();
            PopulateItems();
        }

        void MainProcess_onModeChanged(Mode newMode, Mode previousMode)
        {
            // Reacts only to the switch from mode 1 to mode 5 and reopens the page view on this
            // page.
            if (newMode.id == 5 && previousMode.id == 1)
            {
                // Avoid home page instead
                this.pageView.SetPageOnNextOpen(this.id);
                this.pageView.Open();
            }
        }

        protected override void OnHide()
        {
            // Recentring on hide means the scroll already shows the selection when the page is
            // next shown.
            CenterOnSelected();
        }

        protected override void OnFocused()
        {
            CenterOnSelected();
            UpdateUnlockableItem();
            // Passes OnItemSelected as the callback, so clicks on the preview are also routed
            // through selection.
            _bossSelected.SetBoss(_currentSelectedBoss, OnItemSelected);
        }

        private void CenterOnSelected()
        {
            // Sets the vertical scroll from InventoryPage.GetNormalizedPosition for the selection
            // frame; nothing happens when either reference is unassigned.
            if(_itemSelection != null && _scrollRect != null)
                _scrollRect.verticalNormalizedPosition = InventoryPage.GetNormalizedPosition(_itemSelection, _scrollRect);
        }

        private void UpdateUnlockableItem()
        {
            // When the manager returns null, the sprite keeps its previous value.
            var item = BossManager.instance.GetCurrentUnlockableGun();
            if (item != null)
            {
                _unlockableGun.sprite = item.sprite;
            }
        }

        /// <summary>
        /// Rebuilds the unlock bar, the counter text and the claim button state from
        /// numberBossesFought, then notifies onUnlockProgress listeners.
        /// </summary>
        public void InitUnlockingProgress(int numberBossesFought)
        {
            // The bar starts full and the claim starts disabled; the fill is lowered only while
            // progression is below the target.
            _inProgressImage.fillAmount = 1;
            _claimCanvas.interactable = false;

            // Once every gun is unlocked, the claim block is hidden and replaced by the completed
            // bar.
            if (BossManager.instance.HasUnlockedAllGuns())
            {
                _claimCanvas.gameObject.SetActive(false);
                _completedBar.SetActive(true);
                _isRewardAvailable = false;
                if(onUnlockProgress != null)
                    onUnlockProgress();
                return;
            }
            else
            {
                _claimCanvas.gameObject.SetActive(true);
                _completedBar.SetActive(false);
            }

            var bossMgr = BossManager.instance;
            var target = bossMgr.currentBossCountToUnlock;
            var currentProgression = bossMgr.ComputeCurrentProgression(numberBossesFought);

            // Clamping keeps the text from going past the target. Progression 7 with target 5
            // shows "5/5", keeps a full bar and enables the claim. Progression 2 with target 5
            // shows "2/5", a 0.4 fill and 0.5 alpha.
            currentProgression = Mathf.Min(currentProgression, target);
            _inProgresText.text = string.Format(_textProgressionUnlocking, currentProgression, target);

            if (currentProgression < target)
            {
                // The float cast prevents integer division, which would give 0 for any value below
                // the target.
                _inProgressImage.fillAmount = (float) currentProgression / target;
            }
            else
            {
                _claimCanvas.interactable = true;
            }

            // Half alpha marks the claim as not yet available.
            _claimCanvas.alpha = _claimCanvas.interactable ? 1f : 0.5f;

            _isRewardAvailable = _claimCanvas.interactable;

            if(onUnlockProgress != null)
                onUnlockProgress();
        }

        public void OnClickClaim()
        {
            // The skin is fetched before UnlockCurrentGun runs, so the popup gets the gun as it
            // was before the unlock.
            SkinData skin = BossManager.instance.GetCurrentUnlockableGun();

            BossManager.instance.UnlockCurrentGun();
            // Refreshes the bar against the next gun's target using the current beaten count.
            InitUnlockingProgress(numberFoughtBosses);
            SGSkinPopup popup = PopupView.GetPopup<SGSkinPopup>();
            popup.SetParameters(skin);

            PopupView.ShowPopup<SGSkinPopup>();
            PageView pageView = GetComponentInParent<PageView>();
            // Switches to the inventory page by its string id.
            pageView.Focus("SGInventoryPage");

        }

        /// <summary>
        /// Every displayer receives this method as its click callback. It updates the preview, the
        /// staged boss, the highlight frame and the static selection.
        /// </summary>
        public void OnItemSelected(BossStageDatas boss, Transform selected)
        {
            if (_bossSelected != null)
            {
                _bossSelected.SetBoss(boss, OnItemSelected);
            }
            if (StageStaging._bossScript != null)
            {
                // The emote is cleared only when the staged boss actually changes.
                if(StageStaging._bossScript._thisbossData != boss)
                {
                    StageStaging._bossScript.DeactivateEmote();
                }
                StageStaging._bossScript.SetBoss(boss, null);
            }
            if(_itemSelection != null)
            {
                // The highlight frame moves under the clicked item as its first sibling, so it is
                // drawn behind that item's content, and is centred at local zero.
                _itemSelection.SetParent(selected);
                _itemSelection.SetAsFirstSibling();
                _itemSelection.localPosition = Vector3.zero;
            }
            _currentSelectedBoss = boss;
        }

        protected virtual void OnDestroy()
        {
            BossManager.onBossUnloked -= OnBossUnloked;
            MainProcess.onModeChanged -= MainProcess_onModeChanged;
        }

        /// <summary>
        /// A displayer matches only on the same stage id and a different beaten flag, so a repeated
        /// event for a boss already shown as beaten does not raise the count. The break stops after
        /// the first match.
        /// </summary>
        public void OnBossUnloked(BossStageDatas boss)
        {
            if (boss == null)
            {
                Debug.LogError("No boss");
                return;
            }
            foreach(SGSimpleBossDisplayer displayer in _bossDatasDisplayers)
            {
                if (displayer._thisbossData.stageBoss.id == boss.stageBoss.id && displayer._thisbossData.hasBeenBeaten != boss.hasBeenBeaten)
                {
                    numberFoughtBosses++;
                    InitUnlockingProgress(numberFoughtBosses);

                    UpdateItem(boss, displayer);
                    // Clicking selects the boss that just changed.
                    displayer.OnClick();
                    break;
                }
            }
        }

        public void UpdateItem(BossStageDatas boss, SGSimpleBossDisplayer displayer)
        {
            if (boss == null)
            {
                Debug.LogError("No boss");
                return;
            }

            if (displayer == null)
            {
                Debug.LogError("No displayer");
                return;
            }
                
            displayer.SetBoss(boss, OnItemSelected);
            // Clicks again only when this boss is the current selection, so the preview picks up
            // the new data.
            if(_currentSelectedBoss != null && _currentSelectedBoss.stageBoss.id == boss.stageBoss.id)
            {
                displayer.OnClick();
            }
        }

        public void PopulateItems()
        {
            // The static count is reset here, so it reflects only the bosses counted below.
            numberFoughtBosses = 0;
            _bossDatasDisplayers = new List<SGSimpleBossDisplayer>();
            List<BossStageDatas> bosses = BossManager.instance.GetListBossesAfterAnalyseBeaten();
            //Define colors
            foreach (var container in _bossContainers)
            {
                container.GetComponentInChildren<LocalizedText>().color = RarityManager.instance.GetRarityColor(container.bossRarity);
            }

            SGSimpleBossDisplayer minBossBeaten = null;
            foreach (var bossDatas in bosses)
            {
                if (bossDatas != null)
                {
                    foreach (var container in _bossContainers)
                    {
                        // Each boss goes into the first container whose rarity maps to its
                        // difficulty. A boss with no matching container gets no displayer but is
                        // still counted if beaten.
                        if (BossManager.instance.GetBossDifficultyLevel(container.bossRarity) == bossDatas.bossDifficulty)
                        {
                            GameObject bossChoice = Instantiate(_bossTemplate, container._bossContainer);
                            SGSimpleBossDisplayer displayer = bossChoice.GetComponent<SGSimpleBossDisplayer>();
                            if (displayer != null)
                            {
                                _bossDatasDisplayers.Add(displayer);
                                displayer.SetBoss(bossDatas, OnItemSelected);
                                if(bossDatas.hasBeenBeaten)
                                {
                                    // Keeps the beaten boss with the lowest difficulty value as
                                    // the fallback selection.
                                    if(minBossBeaten == null || minBossBeaten._thisbossData.bossDifficulty > displayer._thisbossData.bossDifficulty)
                                    {
                                        minBossBeaten = displayer;
                                    }
                                }
                            }
                            break;
                        }
                    }
                    if(bossDatas.hasBeenBeaten)
                    {
                        numberFoughtBosses++;
                    }
                }
            }

            SGSimpleBossDisplayer firstBoss = null;

            // With nothing beaten, the code looks for the lowest-level non-empty container. For A
            // (level 2, empty), B (level 3, two children) and C (level 1, one child): A is taken
            // first, B replaces it because A is empty, and C replaces B because 1 < 3 and C has
            // children.
            if(numberFoughtBosses == 0)
            {
                BossRarityContainer easiestContainer = null;
                foreach (var container in _bossContainers)
                {
                    if (easiestContainer == null || easiestContainer._bossContainer.childCount == 0)
                    {
                        easiestContainer = container;
                    }
                    else
                    {
                        if (BossManager.instance.GetBossDifficultyLevel(easiestContainer.bossRarity) > BossManager.instance.GetBossDifficultyLevel(container.bossRarity) && container._bossContainer.childCount > 0)
                        {
                            easiestContainer = container;
                        }
                    }      
                }
                firstBoss = easiestContainer._bossContainer.GetChild(0).GetComponent<SGSimpleBossDisplayer>();
            }
            else if(minBossBeaten != null)
            {
                firstBoss = minBossBeaten;
            }
            else
            {
                Debug.LogError("No minBossBeaten");
            }

            if (firstBoss != null)
            {
                // OnClick goes through OnItemSelected, which sets the selection, the staging and
                // the highlight.
                firstBoss.OnClick();
            }
            else
            {
                Debug.LogError("No boss");
            }

            if(StageStaging._bossScript != null)
            {
                StageStaging._bossScript.SetColorsTransparent();
            }

            // Builds the bar from the freshly recounted total.
            InitUnlockingProgress(numberFoughtBosses);
        }

        public void OnClickBoss()
        {
            // The staged boss plays its emote only if it has been beaten.
            if(StageStaging._bossScript._thisbossData.hasBeenBeaten)
            {
                StageStaging._bossScript.SetEmote();
            }
        }
    }

}
