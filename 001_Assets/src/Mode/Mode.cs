using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A state of the game (menu, in game...), owned and selected by the MainProcess.
    /// </summary>
    public class Mode : ScriptableObject
    {
        public enum ID
        {
            HOME,
            IN_GAME
        }

        public int id;

        protected MainProcess _process;

        internal void Initialize(MainProcess process)
        {
            _process = process;
            OnInitialize();
        }

        internal void Select()
        {
            OnSelected();
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnSelected()
        {
        }
    }
}
