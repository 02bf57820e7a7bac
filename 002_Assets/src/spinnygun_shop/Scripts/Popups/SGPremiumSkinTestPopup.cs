/*
 * Lets the player try a premium gun skin, then either buy it or unlock it by watching rewarded
 * videos. Other components listen to the static events. onShow receives the fire button's world
 * position shortly after the popup appears, onFire and onFireStop follow pointer down and up on
 * the fire button, and onClose follows closing. SetParameters must run before the popup shows,
 * because OnShow reads the selected item. On failure, purchase and video results queue this popup
 * again; on success, they hand over to the skin-unlock popup.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGPremiumSkinTestPopup : Popup
{
    /// <summary>
    /// These events are static, so their listeners are shared by every instance of this popup.
    /// </summary>
    public static event Action<Vector3> onShow;
    public static event Action onClose;
    public static event Action onFire;
    public static event Action onFireStop;

    [SerializeField] private GameObject _premiumSkinGameObject;
    [SerializeField] protected LocalizationKey _closeButtonTextId;
    [SerializeField] protected LocalizationKey _titleTextId;

    [SerializeField] protected Button _fireButton;

    [SerializeField] protected Button _advertisementButton;
    [SerializeField] protected Text _advertisementButtonText;
    [SerializeField] protected LocalizationKey _advertisementButtonTextId;

    [SerializeField] protected Button _buyButton;
    [SerializeField] protected Text _buyButtonText;

    private GunUI _gunUI;
    private SGPremiumGunItem _selectedItem;
    private SGPremiumItemView _selectedItemView;

    private void Awake()
    {
        _buyButton.onClick.AddListener(OnBuyClicked);
        _advertisementButton.onClick.AddListener(OnAdvertisementClicked);


        // ButtonPressable is not used to avoid having effect
        EventTrigger trigger = _fireButton.gameObject.AddComponent<EventTrigger>();
        // A press maps to onFire on pointer down and onFireStop on release, so listeners can track
        // the whole time the button is held.
        EventTrigger.Entry pointerUpEntry = new EventTrigger.Entry();
        pointerUpEntry.eventID = EventTriggerType.PointerUp;
        pointerUpEntry.callback.AddListener((e) =>
        {
            if (onFireStop != null)
                onFireStop();
        });
        trigger.triggers.Add(pointerUpEntry);

        EventTrigger.Entry pointerDownEntry = new EventTrigger.Entry();
        pointerDownEntry.eventID = EventTriggerType.PointerDown;
        pointerDownEntry.callback.AddListener((e) =>
        {
            if (onFire != null)
                onFire();
        });
        trigger.triggers.Add(pointerDownEntry);
    }

    protected override void OnShow()
    {
        SetUIElementsActive(true, false, true, false);
        _premiumSkinGameObject.SetActive(true);

        _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(_closeButtonTextId);

        SGSkinData skin = (SGSkinData)_selectedItem.skin;

        if (skin == null)
        {
            Debug.LogError("Error : the selected skin is not a spinny gun data skin");
        }

        // The title takes the rarity color, and OnClose resets it to white.
        _titleTextUI.color = RarityManager.instance.GetRarityColor(skin.Rarity);
        _titleTextUI.text = LocalizationManager.instance.GetLocalizedString(skin.displayNameKey);

        if (onShow != null)
            StartCoroutine(DelayedCallback(0.1f));
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so the 0.1 second delay stretches when Time.timeScale is
    /// below 1.
    /// </summary>
    private IEnumerator DelayedCallback(float delay)
    {
        yield return new WaitForSeconds(delay);
        onShow(_fireButton.transform.position);
    }

    public override void OnMainButtonPressed()
    {
        // The main button here acts as the close button, and it also hides the gun UI.
        HideGunUi();
    }

    private void HideGunUi()
    {
        if (_gunUI == null)
            _gunUI = FindObjectOfType<GunUI>();
        if (_gunUI != null)
            _gunUI.Hide();
    }

    public override void OnClose()
    {
        _premiumSkinGameObject.SetActive(false);

        _titleTextUI.color = Color.white;

        // Refreshes the item view that opened this popup, so that an unlock from a purchase or
        // from the final video shows in the list.
        _selectedItemView.RefreshLockStatus();
        HideGunUi();

        if (onClose != null)
            onClose();
    }

    public void SetParameters(SGPremiumGunItem gunItem, SGPremiumItemView itemView)
    {
        _selectedItem = gunItem;
        _selectedItemView = itemView;

        _buyButtonText.text = gunItem.GetPriceString();

        UpdateVideoCount(gunItem);
    }

    private void OnBuyClicked()
    {
        if (_selectedItem == null)
        {
            Debug.LogError("No item was selected");
            return;
        }

        // Buy returns false when the purchase could not start. In that case, as with a false
        // result, this popup is queued again one frame later.
        bool failedToStart = !_selectedItem.Buy((result) =>
        {
            if (result)
            {
                StartCoroutine(DelayedSkinUnlockPopup()); // need a coroutine because the queue startcoroutine if we dont have one itself
            }
            else
            {
                StartCoroutine(DelayedQueuePopup());
            }
        }, true);

        if (failedToStart)
        {
            StartCoroutine(DelayedQueuePopup());
        }
    }

    private IEnumerator DelayedQueuePopup()
    {
        // Queuing waits one frame before putting this popup back in the queue.
        yield return null;
        PopupView.QueuePopup(this);
    }

    private IEnumerator DelayedSkinUnlockPopup()
    {
        yield return null;
        var popupGun = PopupView.GetPopup<SGSkinPopup>();
        popupGun.SetParameters(_selectedItem.skin);
        PopupView.QueuePopup(popupGun);
    }

    private void OnAdvertisementClicked()
    {
        if (_selectedItem == null)
        {
            Debug.LogError("No item was selected");
            return;
        }

        bool failedToStart = !_selectedItem.WatchVideoToUnlock((result) =>
        {
            if (!result)
            {
                AdsManager.instance.ShowVideoErrorPopup();
                PopupView.QueuePopup(this);
                return;
            }

            // While at least one video remains, only the counter text is updated. Once none
            // remain, the skin popup is shown directly with ShowPopup rather than queued.
            if (_selectedItem.GetRemainingVideoAmount() >= 1)
            {
                UpdateVideoCount(_selectedItem);
            }
            else
            {
                var popupGun = PopupView.GetPopup<SGSkinPopup>();
                popupGun.SetParameters(_selectedItem.skin);
                PopupView.ShowPopup<SGSkinPopup>();
                //this popup will open on it own after the animation finish playing.
            }
        });

        // If the video could not start, the error popup is shown and this popup is queued again,
        // the same as a failed result.
        if (failedToStart)
        {
            AdsManager.instance.ShowVideoErrorPopup();
            PopupView.QueuePopup(this);
        }
    }

    private void UpdateVideoCount(SGPremiumGunItem gunItem)
    {
        int progression = gunItem.GetCurrentVideoProgression();
        // The template takes the current progression as {0} and the required video count as {1}.
        // For example, with 1 and 3, a "{0}/{1}" template shows 1/3.
        _advertisementButtonText.text = string.Format(LocalizationManager.instance.GetLocalizedString(_advertisementButtonTextId), progression, gunItem.videoAmount);
    }
}
