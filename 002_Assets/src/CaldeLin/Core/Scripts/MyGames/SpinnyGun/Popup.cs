/*
 * Runs one popup's lifecycle as PopupView drives it. Initialize stores the view and hides the
 * object, Show activates it and wires its buttons, and Hide unwires them and deactivates it.
 * Subclasses hook in through OnInitialize, OnShow, OnClose and OnMainButtonPressed. The main
 * button runs its hook first and closes the popup only if it is still the current one, so a hook
 * that showed another popup over it leaves that popup up.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A popup shown by the PopupView over the other views, with its title, content and buttons.
    /// </summary>
    public class Popup : MonoBehaviour
    {
        [SerializeField] protected Text _titleTextUI;
        [SerializeField] protected Text _contentTextUI;
        [SerializeField] protected Text _mainBtnText;
        [SerializeField] protected Button _mainButton;
        [SerializeField] private Button _closeButton;

        protected PopupView popupView;

        internal void Initialize(PopupView view)
        {
            popupView = view;
            // Starts hidden; only Show, called by PopupView, makes it visible.
            gameObject.SetActive(false);
            OnInitialize();
        }

        internal void Show()
        {
            gameObject.SetActive(true);
            Listen(true);
            OnShow();
        }

        internal void Hide()
        {
            Listen(false);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Its buttons answer only while it is on top.
        /// </summary>
        internal void Listen(bool listen)
        {
            // Removing first keeps at most one listener per button however often Listen(true)
            // runs, as when PopupView restores a covered popup.
            _mainButton?.onClick.RemoveListener(MainButtonPressed);
            _closeButton?.onClick.RemoveListener(popupView.ClosePopup);
            if (listen)
            {
                _mainButton?.onClick.AddListener(MainButtonPressed);
                _closeButton?.onClick.AddListener(popupView.ClosePopup);
            }
        }

        /// <summary>
        /// Shows or hides its elements: title, content, main button and close button.
        /// </summary>
        protected void SetUIElementsActive(bool title, bool content, bool mainButton, bool closeButton)
        {
            SetActive(_titleTextUI, title);
            SetActive(_contentTextUI, content);
            SetActive(_mainButton, mainButton);
            SetActive(_closeButton, closeButton);
        }

        /// <summary>
        /// Absent elements are skipped, so a popup built without, say, a close button still works.
        /// </summary>
        private static void SetActive(Component element, bool active)
        {
            if (element != null)
            {
                element.gameObject.SetActive(active);
            }
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnShow()
        {
        }

        public virtual void OnClose()
        {
        }

        private void MainButtonPressed()
        {
            OnMainButtonPressed();
            // If the hook showed another popup, that popup is now current and this one stays
            // covered instead of closing.
            if (popupView.current == this)
            {
                popupView.ClosePopup();
            }
        }

        public virtual void OnMainButtonPressed()
        {
        }
    }
}
