/*
 * Shows current out of complete, both on a fill image and as text.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionFillBar : MonoBehaviour
{
    [SerializeField] private Image _fill;
    [SerializeField] private Text _progressText;

    public void SetFill(int current, int complete)
    {
        // A complete of 0 or less shows a full bar.
        _fill.fillAmount = complete > 0 ? (float)current / complete : 1f;
        _progressText.text = $"{current}/{complete}";
    }
}
