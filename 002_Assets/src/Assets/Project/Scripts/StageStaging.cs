using System.Collections;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Stages the run: each stage's intro plays before the stage starts (the gun spins, the targets run), and at
    /// game over the stage is taken away before the game-over screen goes on. The track is only shown in a run.
    /// </summary>
    public class StageStaging : MonoBehaviour
    {
        /// <summary>The boss shown big on the boss page.</summary>
        public static SGSimpleBossDisplayer _bossScript;

        /// <summary>Yielded by the game-over screen: over once the stage has been taken away.</summary>
        public Coroutine gameOverBarrier;

        [SerializeField]
        private SGSimpleBossDisplayer _bossDisplayer;

        [SerializeField]
        [Tooltip("Seconds between a stage being set and its start.")]
        private float _stageIntroDuration = 1f;

        [SerializeField]
        [Tooltip("Seconds between a boss stage being set and its start (the boss view's intro lasts 3.9 s).")]
        private float _bossIntroDuration = 4f;

        [SerializeField]
        [Tooltip("Seconds the stage stays after a game over.")]
        private float _gameOverDuration = 1f;

        private Track _track;

        private void Awake()
        {
            _bossScript = _bossDisplayer;

            SpinnyGunMode.onStageChanged += SpinnyGunMode_onStageChanged;
            GameMode<SpinnyGunMode>.onGameOver += SpinnyGunMode_onGameOver;
            MainProcess.onModeChanged += MainProcess_onModeChanged;
        }

        private void OnDestroy()
        {
            SpinnyGunMode.onStageChanged -= SpinnyGunMode_onStageChanged;
            GameMode<SpinnyGunMode>.onGameOver -= SpinnyGunMode_onGameOver;
            MainProcess.onModeChanged -= MainProcess_onModeChanged;
        }

        private void SpinnyGunMode_onStageChanged(int stage, bool isBoss, bool isBossHard)
        {
            StartCoroutine(StageIntro(isBoss));
        }

        private IEnumerator StageIntro(bool isBoss)
        {
            yield return new WaitForSeconds(isBoss ? _bossIntroDuration : _stageIntroDuration);

            // After a boss stage, the boss's outro (defeat, XP, fortune wheel) ends first.
            SGBossView bossView = FindObjectOfType<SGBossView>();
            while (bossView != null && bossView.isClosing)
                yield return null;

            MainProcess.instance.GetMode<SpinnyGunMode>().StartStage();
        }

        private void SpinnyGunMode_onGameOver(bool isNewBestScore)
        {
            gameOverBarrier = StartCoroutine(GameOverOutro());
        }

        private IEnumerator GameOverOutro()
        {
            yield return new WaitForSeconds(_gameOverDuration);
            HideTrack();
        }

        private void MainProcess_onModeChanged(Mode newMode, Mode previousMode)
        {
            if (!(newMode is SpinnyGunMode))
                HideTrack();
        }

        private void HideTrack()
        {
            if (_track == null)
                _track = FindObjectOfType<Track>();
            if (_track != null)
                _track.gameObject.SetActive(false);
        }
    }
}
