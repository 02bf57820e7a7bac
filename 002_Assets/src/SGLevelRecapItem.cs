/*
 * Fills one level recap row: the level number as text, the badge and gun sprites, and the mask
 * image tinted with the given colour.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGLevelRecapItem : MonoBehaviour
{
    [SerializeField] private Text _levelNumber;
    [SerializeField] private Image _badgeImg;
    [SerializeField] private Image _gunImg;
    [SerializeField] private Image _maskColor;

    public void SetParameters(int levelNumber, Sprite badgeSprite, Sprite gunSprite, Color col)
    {
        _levelNumber.text = levelNumber.ToString();
        _badgeImg.sprite = badgeSprite;
        _gunImg.sprite = gunSprite;
        _maskColor.color = col;
    }
}
