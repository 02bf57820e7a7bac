/*
 * A full-screen background that cross-fades between textures. A coroutine puts the new texture in
 * the shader's _SwitchTex slot and fades the material's alpha from 1 to 0. It then makes that
 * texture the main one and resets the colour to opaque white.
 */
using UnityEngine;
using System.Collections;

public class Background : MonoBehaviour {
    
    public float fadeDuration = 0.25f;
    
    public Texture2D[] textures;
    
    private Material _material;
    
    private int _currentBackground;
    
    private void Awake() {
        // Accessing material gives this renderer its own copy, so colour and texture changes don't
        // affect other objects.
        _material = GetComponent<Renderer>().material;
        Vector3 s = transform.localScale;
        // Keeps the height and matches the width to the screen's aspect ratio. For example, a
        // height of 10 at 1920x1080 gives a width of about 17.78.
        s.x = s.y * Screen.width / Screen.height;
        transform.localScale = s;
    }
    
    public void SelectNextBackground() {
        StartCoroutine(FadeFront());
    }
    
    private IEnumerator FadeFront(int index = -1) {
        int newIndex = index;
        if (newIndex < 0) {
            newIndex = _currentBackground;
            // Picks a random index different from the current one. With a single texture the loop
            // is skipped and index 0 is reused.
            while (newIndex == _currentBackground && textures.Length > 1) {
                newIndex = Random.Range(0, textures.Length);
            }
        }
        _currentBackground = newIndex;
        _material.SetTexture("_SwitchTex", textures[_currentBackground]);
        Color color = Color.white;
        // Runs once per frame until t passes fadeDuration. The assignment after the loop
        // guarantees the colour ends at exactly full alpha.
        for (float t = 0; t <= fadeDuration; t += Time.deltaTime) {
            color.a = Mathf.Lerp(1f, 0f, t / fadeDuration);
            _material.color = color;
            yield return null;
        }
        _material.color = Color.white;
        _material.mainTexture = textures[_currentBackground];
    }
    
    /// <summary>
    /// With a fade, this runs the same cross-fade to texture 0. Without one, it switches at once.
    /// </summary>
    public void Clear(bool withFade = false) {
        if (withFade) {
            StartCoroutine(FadeFront(0));
        }
        else {
            _currentBackground = 0;
            _material.mainTexture = textures[0];
            _material.color = Color.white;
        }
    }
}
