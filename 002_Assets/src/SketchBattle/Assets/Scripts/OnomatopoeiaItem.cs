using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OnomatopoeiaItem : MonoBehaviour
{
    private float _originalScale;
    private float _scaleInDuration = 0.2f;
    private float _waitBetweenDuration = 0.2f;
    private float _scaleOutDuration = 0.2f;
    
    private System.Collections.IEnumerator Start()
    {
        // Store orignal scale to replicate it
        _originalScale = transform.localScale.x;
            
        // LERP on scale to present item
        float t = 0;
        // Grows for 0.2 s, holds for 0.2 s and shrinks for 0.2 s, so the item lives about 0.6 s.
        while (t < _scaleInDuration)
        {
            // Lerp from 0 to desired scale
            float newScale = Mathf.Lerp(0, _originalScale, t / _scaleInDuration);
            transform.localScale = new Vector3(newScale, newScale, 1);
            t += Time.deltaTime;
            yield return null;
        }
            
        // Ensure the final ratio is good
        transform.localScale = new Vector3(_originalScale, _originalScale, 1);
            
        // Wait before hiding item
        yield return new WaitForSeconds(_waitBetweenDuration);
            
        // LERP on scale to hide item
        t = 0;
        while (t < _scaleOutDuration)
        {
            // Lerp from desired scale to 0
            float newScale = Mathf.Lerp(_originalScale, 0, t / _scaleOutDuration);
            transform.localScale = new Vector3(newScale, newScale, 1);
            t += Time.deltaTime;
            yield return null;
        }
        
        // Let item be destroyed
        transform.localScale = new Vector3(0, 0, 1);

        Destroy(gameObject);
    }
}
