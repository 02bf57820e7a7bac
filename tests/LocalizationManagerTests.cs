using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using Xunit;

namespace SpinnyGun.Tests
{
    public class LocalizationManagerTests
    {
        /// <summary>
        /// The last row has a numeric key, 1004, read back as Common_Rate, and quoted cells holding
        /// a comma and doubled quotes, each pair of which must come out as one quote character.
        /// </summary>
        const string Csv = "key,en,fr\nCommon_Loading,Loading,Chargement\n1004,\"Rate us, please\",\"Notez-nous, \"\"svp\"\"\"\n";

        static void Scene()
        {
            var managers = new GameObject("Managers");
            // Kept inactive while the private fields are set, so the manager, activated
            // afterwards, already has them when it wakes.
            managers.SetActive(false);
            managers.AddComponent<LocalizationManager>()
                .Set("_csv", new TextAsset(Csv))
                .Set("_supportedLanguages", new[]
                {
                    new Language { languageCode = "en", systemLanguage = SystemLanguage.English },
                    new Language { languageCode = "fr", systemLanguage = SystemLanguage.French },
                });
            managers.SetActive(true);
        }

        [Fact]
        public void TextsAreInTheSystemLanguage()
        {
            Kit.Start(() => { StandIn.systemLanguage = SystemLanguage.French; Scene(); });
            Assert.Equal("fr", LocalizationManager.instance.language);
            Assert.Equal("Chargement", LocalizationManager.instance.GetLocalizedString(LocalizationKey.Common_Loading));
            Assert.Equal("Notez-nous, \"svp\"", LocalizationManager.instance.GetLocalizedString(LocalizationKey.Common_Rate));
        }

        [Fact]
        public void AnUnsupportedSystemLanguageFallsBackToTheDefault()
        {
            Kit.Start(() => { StandIn.systemLanguage = SystemLanguage.German; Scene(); });
            Assert.Equal("Rate us, please", LocalizationManager.instance.GetLocalizedString(LocalizationKey.Common_Rate));
        }
    }
}
