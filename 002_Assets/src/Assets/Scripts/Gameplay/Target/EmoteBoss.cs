using System.Collections;
using UnityEngine;

/// <summary>
/// A boss's speech bubble: shows the emote of a moment of the fight over the boss for a while.
/// </summary>
public class EmoteBoss : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _bubble;

    [SerializeField]
    [Tooltip("One emote per BossEmoteState, in the enum's order.")]
    private Sprite[] _emotes;

    [SerializeField]
    private Vector3 _offset = new Vector3(0f, 1f, 0f);

    [SerializeField]
    private float _duration = 1.5f;

    /// <summary>Set once the emote is over and the bubble about to go: a new one is needed.</summary>
    public bool toDestroy;

    private Transform _boss;
    private bool _keepUpright;
    private Coroutine _showing;

    /// <summary>Shows the emote of state over the boss, then goes away.</summary>
    public void IntializeEmote(BossEmoteState state, Transform parent, bool disableRotation)
    {
        _boss = parent;
        _keepUpright = !disableRotation;
        transform.SetParent(parent, false);
        transform.localPosition = _offset;

        int index = (int)state;
        Show(index < _emotes.Length ? _emotes[index] : null, true);
    }

    /// <summary>Shows one of the boss's emotes, picked at random.</summary>
    public void TriggerEmoteBossList()
    {
        Show(_emotes.Length > 0 ? _emotes[Random.Range(0, _emotes.Length)] : null, false);
    }

    public void Deactivate()
    {
        if (_showing != null)
        {
            StopCoroutine(_showing);
            _showing = null;
        }
        _bubble.enabled = false;
    }

    private void Show(Sprite emote, bool destroyAfter)
    {
        Deactivate();
        _bubble.sprite = emote;
        _bubble.enabled = true;
        _showing = StartCoroutine(HideAfterDuration(destroyAfter));
    }

    private IEnumerator HideAfterDuration(bool destroyAfter)
    {
        yield return new WaitForSeconds(_duration);

        _showing = null;
        _bubble.enabled = false;
        if (destroyAfter)
        {
            toDestroy = true;
            Destroy(gameObject);
        }
    }

    private void LateUpdate()
    {
        if (_keepUpright && _boss != null)
        {
            transform.position = _boss.position + _offset;
            transform.rotation = Quaternion.identity;
        }
    }
}
