/*
 * OnAwake initializes every mode in _modes once with this process, before Start selects mode 0.
 * Selecting a mode calls its Select, then raises the static onModeChanged with the new mode and
 * the previous one. The lookups search _modes by type or fetch a mode by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Owns the game's modes: initializes each once, selects one at a time and tells who listens.
    /// </summary>
    public class MainProcess : SingletonMB<MainProcess>
    {
        public enum InGameModes
        {
            Base,
            InstantReplay
        }

        public static event Action<Mode, Mode> onModeChanged;

        [SerializeField][Tooltip("The game's modes, by index: the first one is selected at start.")]
        private Mode[] _modes;

        [SerializeField][Tooltip("Index of the mode a run is played in.")]
        private int _inGameModeIndex = 1;

        private Mode _currentMode;

        protected override void OnAwake()
        {
            foreach (Mode mode in _modes)
            {
                mode.Initialize(this);
            }
        }

        private void Start()
        {
            SetMode(0);
        }

        public Mode currentMode()
        {
            return _currentMode;
        }

        /// <summary>
        /// Returns the first mode of type T in array order, or null when there is none.
        /// </summary>
        public T GetMode<T>() where T : Mode
        {
            foreach (Mode mode in _modes)
            {
                if (mode is T found)
                {
                    return found;
                }
            }

            return null;
        }

        public T GetMode<T>(int index) where T : Mode
        {
            // Gives null when the mode at that index is not a T; an index out of range throws.
            return _modes[index] as T;
        }

        public List<T> GetAllModes<T>() where T : Mode
        {
            var modes = new List<T>();
            foreach (Mode mode in _modes)
            {
                if (mode is T found)
                {
                    modes.Add(found);
                }
            }

            return modes;
        }

        public void SetMode(InGameModes mode)
        {
            SetMode(_inGameModeIndex);
        }

        public void SetMode(GameModeIndex mode)
        {
            SetMode((int)mode);
        }

        private void SetMode(int index)
        {
            // On the first call _currentMode is null, so the previous mode equals the new one: at
            // Start, both are _modes[0].
            Mode previousMode = _currentMode ?? _modes[index];
            _currentMode = _modes[index];
            // Select runs before the event, so listeners get a mode that is already set up.
            _currentMode.Select();
            onModeChanged?.Invoke(_currentMode, previousMode);
        }
    }
}
