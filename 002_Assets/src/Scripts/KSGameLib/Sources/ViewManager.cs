/*
 * Gathers every View under this object at awake, inactive ones included, and initializes each one
 * with itself. GetView returns the first view, in hierarchy order, that is a T or derives from it,
 * or null if none is.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// The canvas that holds the game's views: it initializes them and finds them by type.
    /// </summary>
    public class ViewManager : SingletonMB<ViewManager>
    {
        private View[] _views;

        /// <summary>
        /// The cast throws unless this object has a RectTransform.
        /// </summary>
        public float viewportWidth => ((RectTransform)transform).rect.width;

        public float viewportHeight => ((RectTransform)transform).rect.height;

        protected override void OnAwake()
        {
            _views = GetComponentsInChildren<View>(true);
            foreach (View view in _views)
            {
                view.Initialize(this);
            }
        }

        public T GetView<T>() where T : View
        {
            foreach (View view in _views)
            {
                if (view is T found)
                {
                    return found;
                }
            }

            return null;
        }

        public void Open(View view)
        {
            view.Open();
        }

        public void Open<T>() where T : View
        {
            // Throws NullReferenceException when no view of type T exists.
            GetView<T>().Open();
        }
    }
}
