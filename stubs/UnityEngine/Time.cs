// Stand-in for Unity's Time and Input: the clock the host steps and the buttons it presses.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Fixed at 0.02 seconds in this stub, whereas Unity lets scripts set Time.fixedDeltaTime.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public class Input
    {
        static readonly HashSet<string> _held = new HashSet<string>(), _down = new HashSet<string>(), _up = new HashSet<string>();

        public static bool GetButtonDown(string buttonName) => _down.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => _up.Contains(buttonName);

        internal static void Press(string buttonName)
        {
            if (_held.Add(buttonName))
                _down.Add(buttonName);
        }

        internal static void Release(string buttonName)
        {
            if (_held.Remove(buttonName))
                _up.Add(buttonName);
        }

        internal static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
        }

        internal static void Reset()
        {
            _held.Clear();
            EndFrame();
        }
    }
}
