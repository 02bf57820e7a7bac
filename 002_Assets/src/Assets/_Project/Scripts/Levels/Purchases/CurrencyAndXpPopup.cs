/*
 * Shows a reward popup whose body text is a localized format string filled with XP and currency
 * amounts. SetAmounts has to be called before the popup is shown, because OnShow builds the text
 * from the stored amounts at that moment.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class CurrencyAndXpPopup : Popup
{
    

    [SerializeField] protected LocalizationKey _currencyRewardTextId = default;
    [SerializeField] protected LocalizationKey _xpRewardTextId = default;
    [SerializeField] protected LocalizationKey _xpAndCoinsRewardTextId = default;
    
    
    [SerializeField] protected LocalizationKey _buttonTextId = default;

    protected string _format;

    protected int _currencyAmount;
    protected int _xpAmount;

    public void SetAmounts(int currencyAmount, int xpAmount)
    {
        _currencyAmount = currencyAmount;
        _xpAmount = xpAmount;
    }

    /// <summary>
    /// Picks the format by which amounts are non-zero. Both non-zero uses the combined key with XP
    /// as {0} and currency as {1}. XP alone uses the XP key. Otherwise the currency key is used,
    /// even when both amounts are zero. For example, SetAmounts(0, 50) gives the XP text with 50.
    /// </summary>
    protected string Format()
    {
        if (_xpAmount != 0 && _currencyAmount != 0)
        {
            _format = LocalizationManager.instance.GetLocalizedString(_xpAndCoinsRewardTextId);
            return string.Format(_format, _xpAmount, _currencyAmount);
        }
        if (_xpAmount != 0)
        {
            _format = LocalizationManager.instance.GetLocalizedString(_xpRewardTextId);
            return string.Format(_format, _xpAmount);
        }
        _format = LocalizationManager.instance.GetLocalizedString(_currencyRewardTextId);
        return string.Format(_format, _currencyAmount);
    }
    

    protected override void OnShow()
    {
        _contentTextUI.text = Format();
        _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(_buttonTextId);
        SetUIElementsActive(false,true,true,false);
    }
}
