using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A bool kept in PlayerPrefs under a key (1 or 0). PlayerPrefs is only read when the value is asked for,
    /// so a TogglePref can be a field initializer of a ScriptableObject.
    /// </summary>
    public class TogglePref
    {
        private readonly string _key;
        private readonly bool _defaultValue;

        public TogglePref(string key, bool defaultValue)
        {
            _key = key;
            _defaultValue = defaultValue;
        }

        public bool value
        {
            get { return PlayerPrefs.GetInt(_key, _defaultValue ? 1 : 0) != 0; }
        }

        /// <param name="save">Also write PlayerPrefs to disk now.</param>
        public void Set(bool value, bool save)
        {
            PlayerPrefs.SetInt(_key, value ? 1 : 0);
            if (save)
            {
                PlayerPrefs.Save();
            }
        }
    }
}
