using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Base class for a behaviour that drives the Button it sits on.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ButtonController : MonoBehaviour
    {
        protected Button _button;

        protected virtual void Awake()
        {
            _button = GetComponent<Button>();
        }
    }
}
