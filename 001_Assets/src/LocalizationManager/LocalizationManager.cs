using C = System.Char;
using S = System.String;
using I = System.Int32;
using O = System.Object;
using B = System.Boolean;
using SS = System.StringComparison;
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
        public event Action<S> onLanguageChanged;
        #endregion // Events

        #region Properties
        public S language { get; private set; }
        #endregion // Properties

        #region Private member
        private Dictionary<I, S> _localizedStrings = new Dictionary<I, S>();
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

        private void ChangeLanguage(S language)
        {
            this.language = language;
            CsvParser.ParseLocalizationCSV(_csv.text, language, ref _localizedStrings);
            if (onLanguageChanged != null)
            {
                onLanguageChanged(language);
            }
        }

        private S GetDefaultLanguage()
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

        public S GetLocalizedString(LocalizationKey id)
        {
            return GetLocalizedString((I)id);
        }

        public S GetLocalizedString(I id)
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
