/*
 * Opens the serialized URL with Application.OpenURL when OpenLink is called.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class PrivateTermsButton : MonoBehaviour
{
    [SerializeField]
    string link;

    public void OpenLink()
    {
        Application.OpenURL(link);
    }
}
