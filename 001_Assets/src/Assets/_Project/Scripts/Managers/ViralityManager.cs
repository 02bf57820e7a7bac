/*
 * Singleton MonoBehaviour that opens store and social pages, shares a score message with an image
 * through NativeShare, and decides when to show a rating prompt. The rating decision reads three
 * counters kept in PlayerPrefs: game overs, times the prompt was shown, and days since a stored
 * date. OnAwake must run first, because it sets the store URL, the default share texture and the
 * capture camera that TakeScreenshot renders from. OpenURLWithApp works with OnApplicationFocus
 * and the OpenWithBrowser coroutine through the _wasAppPaused flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace TORDATRA.TelbetorStarterKit
{
    sealed public class ViralityManager : SingletonMB<ViralityManager>
    {
        [Tooltip("App's store page url on iTunes (Google Play Store's is assigned automatically).")]
        [SerializeField] string _storeUrl = string.Empty;

        [Tooltip("Tag of the camera to capture the share image (overlay UI should directly draw to this camera).")]
        [SerializeField] string _captureCameraTag = string.Empty;
        /// <summary>
        /// Locale id of the format string used by Share(int); the attribute lets data saved under
        /// the listed older name load into this field.
        /// </summary>
        [FormerlySerializedAs("_defaultShareTextLocaleId")] [SerializeField] int _scoreShareLocaleId;

        [SerializeField] Texture2D _defaultShareImage;

        Camera _captureCamera;
        Texture2D _shareScoreTexture;

        string _nonWsTitle;
        bool _wasAppPaused;
        bool _isSharing;

        /// <summary>
        /// Per-stage thresholds, indexed by how many times the rating prompt has been shown; once
        /// that count passes the last index, the last entry is reused.
        /// </summary>
        List<int> _stageDaysRating = new List<int> { 0, 3, 3, 3 };
        List<int> _stagesNumberOfGameOverRating = new List<int> { 10, 3, 3, 3 };

        /// <summary>
        /// PlayerPrefs keys for the three counters handled by the DatasPlayerPrefs switches.
        /// </summary>
        readonly string _keyNumberOfGameOverPlayerPref = "Rating_GameOver_Save";
        readonly string _keyNumberOfTimesRatingDisplayPlayerPref = "Rating_Times_Displayed_Save";
        readonly string _keyDaysPlayerPref = "Rating_Days_Save";

        public Texture2D currentShareTexture { get { return _shareScoreTexture; } }

        public string nonWsTitle
        {
            get
            {
                if (_nonWsTitle == null)
                {
                    // Computed on first access and cached, so later changes to productName are not
                    // picked up.
                    _nonWsTitle = Application.productName.Replace(" ", string.Empty);
                }

                return _nonWsTitle;
            }
        }

        public string storeUrl { get { return _storeUrl; } }

        public void IncreaseData(DatasPlayerPrefs typeData)
        {
            // For Days this back-dates the stored date: if it was 2 days ago, Get returns 2, and
            // Set(3) stores now minus 3 days.
            SetDataFromPlayerPref(typeData, GetDataFromPlayerPref(typeData) + 1);
        }

        public void SetDataFromPlayerPref(DatasPlayerPrefs typeData, int datatoSet)
        {
            switch (typeData)
            {
                case DatasPlayerPrefs.Days:
                    // Days is stored as an OLE Automation date shifted back by datatoSet days, so
                    // a later Get returns datatoSet plus the time elapsed since this call.
                    DateTime date = DateTime.Now.AddDays(-datatoSet);
                    PlayerPrefs.SetString(_keyDaysPlayerPref, date.ToOADate().ToString());
                    break;
                case DatasPlayerPrefs.GameOver:
                    PlayerPrefs.SetInt(_keyNumberOfGameOverPlayerPref, datatoSet);
                    break;
                case DatasPlayerPrefs.NumberOfTimesDisplayed:
                    PlayerPrefs.SetInt(_keyNumberOfTimesRatingDisplayPlayerPref, datatoSet);
                    break;
            }
        }

        public int GetDataFromPlayerPref(DatasPlayerPrefs typeData)
        {
            switch (typeData)
            {
                case DatasPlayerPrefs.Days:
                    string stringDate = string.Empty;
                    if (PlayerPrefs.HasKey(_keyDaysPlayerPref))
                    {
                        stringDate = PlayerPrefs.GetString(_keyDaysPlayerPref);
                    }

                    // With no key or an unparsable string, the date stays MinValue, so the elapsed
                    // day count becomes very large.
                    DateTime dateTime = DateTime.MinValue;
                    if (stringDate != string.Empty)
                    {
                        double value = 0;
                        if (double.TryParse(stringDate, out value))
                        {
                            dateTime = DateTime.FromOADate(value);
                        }
                    }
                    TimeSpan difTime = DateTime.Now - dateTime;
                    double days = difTime.TotalDays;
                    // The cast truncates toward zero, so 2.9 elapsed days counts as 2.
                    return (int)days;
                case DatasPlayerPrefs.GameOver:
                    int gameOverNumber = 0;
                    if (PlayerPrefs.HasKey(_keyNumberOfGameOverPlayerPref))
                    {
                        gameOverNumber = PlayerPrefs.GetInt(_keyNumberOfGameOverPlayerPref);
                    }
                    return gameOverNumber;
                case DatasPlayerPrefs.NumberOfTimesDisplayed:
                    int nbTimeRatingDisplayed = 0;
                    if (PlayerPrefs.HasKey(_keyNumberOfTimesRatingDisplayPlayerPref))
                    {
                        nbTimeRatingDisplayed = PlayerPrefs.GetInt(_keyNumberOfTimesRatingDisplayPlayerPref);
                    }
                    return nbTimeRatingDisplayed;
            }

            // Reached only for values outside the three cases; the enum aliases share their
            // values, so they take the matching cases.
            return -1;
        }

        public bool ShouldDisplayRating()
        {
            int gameOverNumber = GetDataFromPlayerPref(DatasPlayerPrefs.GameOver);
            int nbTimeRatingDisplayed = GetDataFromPlayerPref(DatasPlayerPrefs.NumberOfTimesDisplayed);
            int nbDayInstalled = GetDataFromPlayerPref(DatasPlayerPrefs.Days);
            int daysToCompare = 0;
            // Clamps the index so counts beyond the table reuse the last stage.
            if (nbTimeRatingDisplayed > _stageDaysRating.Count - 1)
            {
                daysToCompare = _stageDaysRating[_stageDaysRating.Count - 1];
            }
            else
            {
                daysToCompare = _stageDaysRating[nbTimeRatingDisplayed];
            }

            int gameOverToCompare = 0;
            if (nbTimeRatingDisplayed > _stagesNumberOfGameOverRating.Count - 1)
            {
                gameOverToCompare = _stagesNumberOfGameOverRating[_stagesNumberOfGameOverRating.Count - 1];
            }
            else
            {
                gameOverToCompare = _stagesNumberOfGameOverRating[nbTimeRatingDisplayed];
            }

            // Needs both thresholds met. After 0 displays, that means at least 10 game overs and
            // at least 0 days. After 5 displays, the index is clamped to the last entries, so it
            // means 3 game overs and 3 days.
            return gameOverToCompare <= gameOverNumber && !(daysToCompare > nbDayInstalled);
        }

        protected override void OnAwake()
        {
            // Replaces whatever was set in the inspector with the Play Store URL built from the
            // app identifier.
            _storeUrl = GetPlayStoreUrl();
            _shareScoreTexture = _defaultShareImage;

            GameObject captureCameraGameObject = null;
            try
            {
                // FindGameObjectWithTag throws when the tag is not defined in the project.
                captureCameraGameObject = GameObject.FindGameObjectWithTag(_captureCameraTag);
            }
            catch (UnityException)
            {
                // Do nothing, GameObject is null and will use main camera
            }

            if (captureCameraGameObject == null)
            {
                Debug.LogWarning(string.Format("A camera with the tag \"{0}\" was not found. Main Camera will be used instead", _captureCameraTag));
                _captureCamera = Camera.main;
            }
            else
            {
                _captureCamera = captureCameraGameObject.GetComponent<Camera>();
            }
        }

        public void OpenURLWithApp(string url, string fallbackUrl)
        {
            // Cleared before opening, so only a focus loss after this call counts as the app link
            // having opened.
            _wasAppPaused = false;
            Application.OpenURL(url);
            // The coroutine waits one frame. If focus was not lost by then, it opens the web
            // fallback.
            StartCoroutine(OpenWithBrowser(fallbackUrl));
        }

        public void OpenStorePage()
        {
            Application.OpenURL(_storeUrl);
        }

        public bool RequestNativeReviewPopup()
        {
            // Always reports that no native review popup was shown.
            return false;
        }

        [Obsolete]
        public void CaptureScreenshot()
        {
            // The default image is a shared asset, so only a texture created by an earlier capture
            // is destroyed.
            if (_shareScoreTexture != _defaultShareImage)
            {
                Destroy(_shareScoreTexture);
            }
            _shareScoreTexture = TakeScreenshot();
        }

        public void Share(int score)
        {
            // The localized format string receives the score as {0}, the space-free product name
            // as {1} and the store URL as {2}.
            string message = string.Format(
                 LocalizationManager.instance.GetLocalizedString(_scoreShareLocaleId),
                score, nonWsTitle, _storeUrl);
            Share(message, _shareScoreTexture);
        }

        public void Share(string message, Texture2D image = null)
        {
            // The flag is set and cleared around a synchronous call, so it only blocks a call
            // re-entering during ShareImageAndText.
            if (_isSharing)
            {
                return;
            }

            _isSharing = true;

            // A null image falls back to the default share image.
            Texture2D shareTexture = image ?? _defaultShareImage;
            NativeShare.ShareImageAndText(Application.productName, message, shareTexture, null);

            _isSharing = false;
        }

        public void OpenFacebookPage()
        {
            OpenURLWithApp("fb://page/000000000000000/", "https://www.facebook.com/examplegamestudio");
        }

        public void OpenInstagramPage()
        {
            OpenURLWithApp("instagram://user?username=examplegamestudio", "https://www.instagram.com/examplegamestudio/");
        }

        public void OpenTwitterPage()
        {
            OpenURLWithApp("twitter:///user?screen_name=examplegamestudio", "https://www.twitter.com/examplegamestudio/");
        }

        public void OpenYouTubePage()
        {
            // Opened straight in the browser, with no app-scheme attempt.
            Application.OpenURL("https://www.youtube.com/channel/YOUR_CHANNEL_ID");
        }

        string GetPlayStoreUrl()
        {
            return string.Format("https://play.google.com/store/apps/details?id={0}", Application.identifier);
        }
        
        /// <summary>
        /// Losing focus after OpenURLWithApp is taken as a sign that the app link worked;
        /// OpenWithBrowser reads this flag.
        /// </summary>
        void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                _wasAppPaused = true;
            }
        }

        IEnumerator OpenWithBrowser(string url)
        {
            yield return null;

            if (!_wasAppPaused)
            {
                Application.OpenURL(url);
            }
        }

        Texture2D TakeScreenshot()
        {
            // Screen-sized temporary buffer with no depth buffer; it is released at the end of the
            // method.
            RenderTexture cameraBuffer = RenderTexture.GetTemporary(Screen.width, Screen.height, 0);

            // Render camera directly into the cameraBuffer
            _captureCamera.targetTexture = cameraBuffer;
            _captureCamera.Render();
            _captureCamera.targetTexture = null; // null = renders direct to screen

            // Copy cameraBuffer into a Texture2D which we can write to png
            RenderTexture activeRenderTexture = RenderTexture.active;
            // ReadPixels copies from the active render texture, so the buffer is made active here
            // and the previous one is restored afterwards.
            RenderTexture.active = cameraBuffer;
            Texture2D screenTexture = new Texture2D(
                cameraBuffer.width,
                cameraBuffer.height,
                TextureFormat.RGB24,
                false);
            screenTexture.ReadPixels(
                new Rect(0f, 0f, screenTexture.width, screenTexture.height),
                0, 0);
            // Uploads the read pixels so the texture can be used for rendering and sharing.
            screenTexture.Apply();
            RenderTexture.active = activeRenderTexture;
            RenderTexture.ReleaseTemporary(cameraBuffer);
            
            return screenTexture;
        }

        /// <summary>
        /// Take a screenshot and share it
        /// </summary>
        IEnumerator TakeScreenshotAndShare(string title, string text)
        {
            string fileName = "share_image.png";

            string path = System.IO.Path.Combine(Application.persistentDataPath, fileName);
            // The old file is deleted first, so the wait loop below cannot pick up a stale image.
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }

            ScreenCapture.CaptureScreenshot(fileName);

            // The capture is written asynchronously, so the coroutine polls once per frame until
            // the file exists.
            while (!System.IO.File.Exists(path))
            {
                yield return null;
            }

            NativeShare.ShareImageAndText(title, text, path, null);

            // Releases the sharing guard once the file has been handed to NativeShare.
            _isSharing = false;
        }

        string GetEditorScreenshotPath()
        {
            if (!System.IO.Directory.Exists("Screenshots"))
            {
                System.IO.Directory.CreateDirectory("Screenshots");
            }

            // The timestamped name goes under a relative Screenshots folder, which is created if
            // it does not exist.
            return string.Format("Screenshots/screenshot_{0:dd-MM-yyyy_HH-mm-ss}.png", DateTime.Now);
        }

        public enum DatasPlayerPrefs
        {
            GameOver,
            NumberOfTimesDisplayed,
            Days,
            /// <summary>
            /// These aliases share values with the three counters, so they read and write the same
            /// PlayerPrefs keys.
            /// </summary>
            GameTurn = GameOver,
            HowManyGamesPlayed = NumberOfTimesDisplayed,
            ForceRate = Days
        }
    }
}
