using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily missions' global bonus: how many of the day's missions are claimed, and its reward.
/// </summary>
public class MissionBonus : MonoBehaviour
{
    [SerializeField] private MissionFillBar _fillBar;
    [SerializeField] private Text _rewardText;
    [SerializeField] private GameObject _claimedObject;

    public void Set(int completed, int total, bool claimed, int reward)
    {
        _fillBar.SetFill(completed, total);
        _rewardText.text = reward.ToString();
        _claimedObject.SetActive(claimed);
    }
}
