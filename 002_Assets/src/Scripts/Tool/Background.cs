using UnityEngine;
using System.Collections;

public class Background : UnityEngine.MonoBehaviour {
    
    public float fadeDuration = 0.25f;
    
    public UnityEngine.Texture2D[] textures;
    
    private UnityEngine.Material _material;
    
    private int _currentBackground;
    
    private void Awake() {
        this._material = base.GetComponent<UnityEngine.Renderer>().material;
        UnityEngine.Vector3 s = base.transform.localScale;
        s.x = ((s.y 
                    * UnityEngine.Screen.width) 
                    / UnityEngine.Screen.height);
        base.transform.localScale = s;
    }
    
    public void SelectNextBackground() {
        base.StartCoroutine(this.FadeFront());
    }
    
    private IEnumerator FadeFront(int index = -1) {
        int newIndex = index;
        if ((newIndex < 0)) {
            newIndex = this._currentBackground;
            while ((newIndex == this._currentBackground) && (this.textures.Length > 1)) {
                newIndex = UnityEngine.Random.Range(0, this.textures.Length);
            }
        }
        this._currentBackground = newIndex;
        this._material.SetTexture("_SwitchTex", this.textures[this._currentBackground]);
        UnityEngine.Color color = UnityEngine.Color.white;
        for (
        float t = 0; (t <= this.fadeDuration); t = (t + UnityEngine.Time.deltaTime)) {
            color.a = UnityEngine.Mathf.Lerp(1f, 0f, (t / this.fadeDuration));
            this._material.color = color;
            yield return null;
        }
        this._material.color = UnityEngine.Color.white;
        this._material.mainTexture = this.textures[this._currentBackground];
    }
    
    public void Clear(bool withFade = false) {
        if (withFade) {
            base.StartCoroutine(this.FadeFront(0));
        }
        else {
            this._currentBackground = 0;
            this._material.mainTexture = this.textures[0];
            this._material.color = UnityEngine.Color.white;
        }
    }
}
