/*
 * Drives the visual effects of the SpinnyGunMode fever state: camera shake, a flash overlay, a
 * translucent background mask, lightning particles and a tinted track rail. Start fits the object
 * to the screen aspect, caches the mask material and the camera's rest position, and subscribes to
 * SpinnyGunMode's static events; OnDestroy removes those handlers. Each enter event rescales every
 * effect by how far fieverLevel is above fieverModeEnterCap - 1, and the exit event resets them. A
 * single shake coroutine, guarded by _shakingCoroutineOn, ends on pause and is restarted on
 * continue if fever is still active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class FeverModeEffects : MonoBehaviour
{
    #region Camera Shake
    [SerializeField] private ParticleSystem[] lightningsParticleSystems;

    private Transform _cameraTransform;
    private Vector3 _initalCameraPosition;
    private float _shakeAmount;
    private bool _shouldShake;
    private bool _shakingCoroutineOn;
    [SerializeField] private AnimationCurve _shakingCurve;
    #endregion

    private Material _backgroundMaskMaterial;
    private FlashScreen _flashScreen;
    private SpinnyGunMode _spinnyGunMode;
    private SpriteRenderer _trackRail;
    private Color _originalRailColor;
    [SerializeField] private Color _finalRailColor;
    private bool _isPaused;

    // Start is called before the first frame update
    void Start()
    {
        Vector3 scale = transform.localScale;
        // Width is height times the screen aspect. For example, a height of 10 on a 1920x1080
        // screen gives a width of about 17.78.
        scale.x = scale.y * Screen.width / Screen.height;
        transform.localScale = scale;

        // Reading Renderer.material gives this renderer its own material instance, so the alpha
        // changes below affect only this object.
        _backgroundMaskMaterial = GetComponent<Renderer>().material;

        _cameraTransform = Camera.main.transform;
        // The shake offsets are added to this rest position, and the camera is put back to it when
        // shaking stops.
        _initalCameraPosition = _cameraTransform.localPosition;

        SpinnyGunMode.onEnterFieverMode += OnEnterFieverMode;
        SpinnyGunMode.onExitFieverMode += OnExitFieverMode;
        SpinnyGunMode.onPause += OnPause;
        SpinnyGunMode.onContinue += OnContinue;
        _spinnyGunMode = MainProcess.instance.GetMode<SpinnyGunMode>();
    }

    private void OnDestroy()
    {
        SpinnyGunMode.onEnterFieverMode -= OnEnterFieverMode;
        SpinnyGunMode.onExitFieverMode -= OnExitFieverMode;
        SpinnyGunMode.onPause -= OnPause;
        SpinnyGunMode.onContinue -= OnContinue;
    }

    private void OnEnterFieverMode(int fieverLevel)
    {
        _shouldShake = true;
        // The offset is 1 at the entry level. It is divided by 6 and clamped, then run through the
        // curve and divided by 28. For example, with cap 3 and level 3 the curve input is 1/6;
        // from level 8 upward it is 1.
        _shakeAmount = _shakingCurve.Evaluate(Mathf.Clamp01((fieverLevel - (_spinnyGunMode.fieverModeEnterCap - 1)) / 6f)) / 28f; //28f arbitrary
        // Later enter events only change _shakeAmount, which the running loop reads on every
        // frame.
        if (!_shakingCoroutineOn)
            StartCoroutine(ShakeCoroutine());
        
        if (!_flashScreen)
            _flashScreen = FindObjectOfType<FlashScreen>();
        if(_flashScreen)
            _flashScreen.ShouldFlash(true);

        Color backgroundMaskColor = _backgroundMaskMaterial.color;
        // Mathf.Lerp clamps t, so alpha goes from 0.1 at offset 1 (t 0.2) up to a maximum of 0.5
        // from offset 5 on.
        backgroundMaskColor.a = Mathf.Lerp(0f, 0.5f, (fieverLevel - (_spinnyGunMode.fieverModeEnterCap - 1)) / 5f);
        _backgroundMaskMaterial.color = backgroundMaskColor;

        // At offset 1, t is 0.25 and the lifetime is 0.2875 s. From offset 4 on it stays at 0.4 s.
        float lifeTimeMinValue = Mathf.Lerp(0.25f, 0.4f, Mathf.Clamp01((fieverLevel - (_spinnyGunMode.fieverModeEnterCap - 1)) / 4f));
        foreach (ParticleSystem particleSystem in lightningsParticleSystems)
        {
            ParticleSystem.MainModule main = particleSystem.main;
            main.startLifetime = lifeTimeMinValue;
            particleSystem.Play();
        }

        // The rail is looked up once, and its colour is captured at that moment, so exit can
        // restore it.
        if (!_trackRail)
        {
            _trackRail = FindObjectOfType<Track>().gameObject.GetComponentInChildren<SpriteRenderer>();
            _originalRailColor = _trackRail.color;
        }
        float t = Mathf.Clamp01((fieverLevel - (_spinnyGunMode.fieverModeEnterCap - 1)) / 4f);
        _trackRail.color = Color.Lerp(_originalRailColor, _finalRailColor, t);
    }

    private void OnExitFieverMode(int fieverLevel)
    {
        // Clearing the flag lets the coroutine finish on its next frame and re-centre the camera.
        _shouldShake = false;
        if (!_flashScreen)
            _flashScreen = FindObjectOfType<FlashScreen>();
        if (_flashScreen)
            _flashScreen.ShouldFlash(false);

        Color backgroundMaskColor = _backgroundMaskMaterial.color;
        backgroundMaskColor.a = 0f;
        _backgroundMaskMaterial.color = backgroundMaskColor;


        foreach (ParticleSystem particleSystem in lightningsParticleSystems)
        {
            particleSystem.Stop();
        }

        if (!_trackRail)
        {
            _trackRail = FindObjectOfType<Track>().gameObject.GetComponentInChildren<SpriteRenderer>();
            _originalRailColor = _trackRail.color;
        }
        _trackRail.color = _originalRailColor;
    }

    private IEnumerator ShakeCoroutine()
    {
        _shakingCoroutineOn = true;
        while (_shouldShake && !_isPaused)
        {
            // The Vector2 becomes a Vector3 with z set to 0, so the shake moves only local x and
            // y.
            Vector3 random = Random.insideUnitCircle;
            _cameraTransform.localPosition = _initalCameraPosition + random * _shakeAmount;
            yield return null;
        }

        _cameraTransform.localPosition = _initalCameraPosition;
        _shakingCoroutineOn = false;
    }

    private void OnPause()
    {
        _isPaused = true;
    }

    private void OnContinue()
    {
        _isPaused = false;
        // The coroutine is restarted only if fever is still active and no loop is running.
        if (_shouldShake && !_shakingCoroutineOn)
            StartCoroutine(ShakeCoroutine());
    }
}
