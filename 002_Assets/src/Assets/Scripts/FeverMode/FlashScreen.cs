/*
 * Plays the FeverModeFire animator trigger on each Gun.onFire event, but only while
 * ShouldFlash(true) is in effect. FeverModeEffects turns that on and off.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator), typeof(Image))]
public class FlashScreen : MonoBehaviour
{ 
    private Animator _animator;
    private bool _shouldFlash;

    #region Monobehaviours
    void Awake()
    {
        _animator = GetComponent<Animator>();
        Gun.onFire += Animate;
    }

    private void OnDestroy()
    {
        Gun.onFire -= Animate;
    }

    #endregion

    public void Animate()
    {
        if(_shouldFlash)
            _animator.SetTrigger("FeverModeFire");
    }

    public void ShouldFlash(bool shouldFlash)
    {
        _shouldFlash = shouldFlash;
    }
}
