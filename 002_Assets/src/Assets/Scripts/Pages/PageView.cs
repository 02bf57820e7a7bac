using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// The menu's view: open in the home mode, it shows one of its pages at a time.
    /// Its pages are initialized once, then hidden until focused.
    /// </summary>
    public class PageView : View
    {
        [SerializeField][Tooltip("The page shown when the view next opens (the home page at start).")]
        private Page _pageOnNextOpen;

        private Page[] _pages;
        private Page _currentPage;

        protected override void OnInitialize()
        {
            // Before the pages: a page that opens the view on a mode change must come after its closing.
            MainProcess.onModeChanged += OnModeChanged;
            _pages = GetComponentsInChildren<Page>(true);
            foreach (Page page in _pages)
            {
                page.Initialize(this);
                page.SetVisible(false);
            }
        }

        private void OnDestroy()
        {
            MainProcess.onModeChanged -= OnModeChanged;
        }

        private void OnModeChanged(Mode newMode, Mode previousMode)
        {
            if (newMode.id == (int)Mode.ID.HOME)
            {
                Open();
            }
            else
            {
                Close();
            }
        }

        protected override void OnOpen()
        {
            Page page = _pageOnNextOpen != null ? _pageOnNextOpen : _currentPage;
            _pageOnNextOpen = null;
            Focus(page);
        }

        /// <summary>
        /// Shows the page of that name now, or when the view next opens.
        /// </summary>
        public void Focus(string pageName)
        {
            Focus(Array.Find(_pages, page => page.name == pageName));
        }

        /// <summary>
        /// The footer's button of that index was pressed: its page is shown as the menu mode is selected.
        /// </summary>
        public void OnButtonFooterClicked(int index)
        {
            SetPageOnNextOpen(index);
        }

        public void SetPageOnNextOpen(int pageId)
        {
            _pageOnNextOpen = Array.Find(_pages, page => page.id == pageId);
        }

        private void Focus(Page page)
        {
            if (!isOpen)
            {
                _pageOnNextOpen = page;
                return;
            }

            if (_currentPage != null && _currentPage != page)
            {
                _currentPage.Hide();
            }

            _currentPage = page;
            page.Show();
        }
    }
}
