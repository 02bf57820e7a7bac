using UnityEngine;

/// <summary>
/// Lets the editor keep running while unfocused; reset to false when this is destroyed.
/// </summary>
public class PreventBackgroundPause : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        if (Application.isEditor)
        {
            Application.runInBackground = true;
        }
    }

    void OnDestroy()
    {
        if (Application.isEditor)
        {
            Application.runInBackground = false;
        }
    }
}
