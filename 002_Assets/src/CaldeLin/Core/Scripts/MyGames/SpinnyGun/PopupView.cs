/*
 * Keeps one current popup, a stack of the popups it covers and a queue of popups waiting.
 * ShowPopup shows a popup at once and pushes the current one onto the stack with its buttons off.
 * QueuePopup shows a popup only when nothing is current, and otherwise enqueues it. ClosePopup
 * hides the current popup, then brings back the latest covered one, else the next queued one, else
 * closes the view. The static methods go through _instance, set in OnInitialize, so they need the
 * view initialized first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// The view that shows the popups: a popup shown over another covers it until it closes; queued ones wait their turn.
    /// </summary>
    public class PopupView : View
    {
        public static event Action onPopupClose;
        public static event Action onPopupShow;

        private static PopupView _instance;

        [SerializeField] private GameObject _backButton;

        private Popup[] _popups;
        private Popup _current;

        public Popup current => _current;
        private readonly Queue<Popup> _queue = new Queue<Popup>();
        private readonly Stack<Popup> _covered = new Stack<Popup>();

        protected override void OnInitialize()
        {
            _instance = this;
            // true also finds inactive popups; Initialize deactivates each one found.
            _popups = GetComponentsInChildren<Popup>(true);
            foreach (Popup popup in _popups)
            {
                popup.Initialize(this);
            }
        }

        public static T GetPopup<T>() where T : Popup
        {
            foreach (Popup popup in _instance._popups)
            {
                // The first popup assignable to T wins, so asking for a base type can return a
                // subclass; null when none matches.
                if (popup is T found)
                {
                    return found;
                }
            }

            return null;
        }

        public static void ShowPopup<T>() where T : Popup
        {
            _instance.Show(GetPopup<T>());
        }

        public static void QueuePopup(Popup popup)
        {
            if (popup == _instance._current || _instance._covered.Contains(popup))
            {
                return;
            }

            if (_instance._current == null)
            {
                _instance.Show(popup);
            }
            else
            {
                _instance._queue.Enqueue(popup);
            }
        }

        public void SetBackButtonActive(bool active)
        {
            _backButton.SetActive(active);
        }

        public void ClosePopup()
        {
            if (_current == null)
            {
                return;
            }

            Popup closed = _current;
            // Cleared before the callbacks so that a popup shown from OnClose or onPopupClose
            // becomes current without being pushed as covered; the check below then leaves it up.
            _current = null;
            closed.Hide();
            closed.OnClose();
            onPopupClose?.Invoke();

            if (_current != null)
            {
                return;
            }

            if (_covered.Count > 0)
            {
                // The restored popup was never deactivated, so only its listeners come back;
                // OnShow and onPopupShow do not run again.
                _current = _covered.Pop();
                _current.Listen(true);
            }
            else if (_queue.Count > 0)
            {
                Show(_queue.Dequeue());
            }
            else
            {
                Close();
            }
        }

        private void Show(Popup popup)
        {
            // Showing the current popup again skips the push, so a popup never covers itself.
            if (_current != null && _current != popup)
            {
                _current.Listen(false);
                _covered.Push(_current);
            }

            if (!isOpen)
            {
                Open();
            }

            _current = popup;
            popup.Show();
            onPopupShow?.Invoke();
        }
    }
}
