/*
 * Tracks a screen's open state in isOpen, separately from its GameObject's active flag, so that
 * closing can play out before the object is hidden. Initialize reads the starting state and then
 * calls OnInitialize. Open cancels any close in progress and activates the object at once. Close
 * clears isOpen at once and deactivates the object when CloseUI's coroutine ends.
 */
using System.Collections;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A screen of the game, opened and closed by the game's flow; its ViewManager initializes it once.
    /// </summary>
    public class View : MonoBehaviour
    {
        protected ViewManager _viewController;

        private Coroutine _closing;

        public bool isOpen { get; private set; }

        internal void Initialize(ViewManager viewController)
        {
            _viewController = viewController;
            // A view left active in the scene starts as open without a call to OnOpen.
            isOpen = gameObject.activeSelf;
            OnInitialize();
        }

        public void Open()
        {
            // Without this, a close still playing would deactivate the object after this reopen.
            if (_closing != null)
            {
                StopCoroutine(_closing);
                _closing = null;
            }

            isOpen = true;
            gameObject.SetActive(true);
            OnOpen();
        }

        public void Close()
        {
            if (!isOpen)
            {
                return;
            }

            isOpen = false;
            // Unity can't start a coroutine on an object that is inactive in the hierarchy, so
            // that case hides at once.
            if (gameObject.activeInHierarchy)
            {
                _closing = StartCoroutine(CloseRoutine());
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        private IEnumerator CloseRoutine()
        {
            yield return CloseUI();
            _closing = null;
            gameObject.SetActive(false);
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnOpen()
        {
        }

        /// <summary>
        /// Plays the view's way out; the view is hidden once it ends.
        /// </summary>
        protected virtual IEnumerator CloseUI()
        {
            yield break;
        }

        public virtual void OnBackButton()
        {
        }
    }
}
