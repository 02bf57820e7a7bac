/*
 * Singleton that picks a language at startup and loads that language's strings from a CSV asset
 * into an int-keyed table that lookups read. The language is the first supported entry matching
 * the device's system language, otherwise the default code. ChangeLanguage reparses the CSV and
 * raises onLanguageChanged. When runtime changes are disabled, the CSV asset is unloaded after the
 * first parse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    public sealed class LocalizationManager : SingletonMB<LocalizationManager>
    {
        #region Fields
        [SerializeField] private TextAsset _csv;
        [SerializeField] private bool _canChangeLanguage;
        [SerializeField] private Language[] _supportedLanguages;
        [SerializeField] private string _defaultLanguageCode = "en";
        #endregion // Fields

        #region Events
        public event Action<string> onLanguageChanged;
        #endregion // Events

        #region Properties
        public string language { get; private set; }
        #endregion // Properties

        #region Private member
        /// <summary>
        /// Filled by CsvParser for the current language; GetLocalizedString(LocalizationKey) casts
        /// its key to int to look it up here.
        /// </summary>
        private Dictionary<int, string> _localizedStrings = new Dictionary<int, string>();
        #endregion // Private member

        #region Methods
        protected override void OnAwake()
        {
            language = GetDefaultLanguage();
            ChangeLanguage(language);
            // Free the memory used by the CSV if it cannot be changed at runtime
            if (!_canChangeLanguage)
            {
                Resources.UnloadAsset(_csv);
            }
        }

        private void ChangeLanguage(string language)
        {
            this.language = language;
            CsvParser.ParseLocalizationCSV(_csv.text, language, ref _localizedStrings);
            if (onLanguageChanged != null)
            {
                onLanguageChanged(language);
            }
        }

        /// <summary>
        /// With no supported list configured it returns "en" whatever _defaultLanguageCode says.
        /// Example: on a French device whose list holds English and French entries, it returns the
        /// French entry's code.
        /// </summary>
        private string GetDefaultLanguage()
        {
            if (_supportedLanguages == null)
            {
                return "en";
            }

            SystemLanguage systemLanguage = Application.systemLanguage;
            foreach (var language in _supportedLanguages)
            {
                if (language.systemLanguage == systemLanguage)
                {
                    return language.languageCode;
                }
            }

            return _defaultLanguageCode;
        }

        public string GetLocalizedString(LocalizationKey id)
        {
            return GetLocalizedString((int)id);
        }

        /// <summary>
        /// Ids with no entry return null instead of fallback text.
        /// </summary>
        public string GetLocalizedString(int id)
        {
            if (_localizedStrings.ContainsKey(id))
            {
                return _localizedStrings[id];
            }
            else
            {
                return null;
            }
        }
        #endregion // Methods
    }
}
