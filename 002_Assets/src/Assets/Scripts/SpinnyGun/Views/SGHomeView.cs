/*
 * Shows the home screen's best score and best stage. It opens when the mode becomes HOME and
 * closes for any other mode.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

namespace SpinnyGun
{
    public class SGHomeView : View
    {
        public Button shopBtn;
        public Button switchGunBtn;
        public Text bestScore;
        public Text bestStage;

        private SpinnyGunMode _mode;
        
        protected override void OnInitialize()
        {
            MainProcess.onModeChanged += MainProcess_onModeChanged;
            _mode = MainProcess.instance.GetMode<SpinnyGunMode>();
        }

        private void MainProcess_onModeChanged(Mode newMode, Mode previousMode)
        {
            // Every mode change either opens or closes this view, so it only stays visible in
            // HOME.
            if (newMode.id == (int) SpinnyGunMode.ID.HOME) // If we are in menu mode
            {
                Open();
            }
            else
            {
                Close();
            }
        }

        protected override void OnOpen()
        {
            // The best-score panel is only turned on once a stage above 0 exists; nothing here
            // turns it off again.
            if (_mode.bestStage > 0)
            {
                bestScore.transform.parent.gameObject.SetActive(true);
            }
            bestScore.text = string.Format("Best: {0}", StatsManager.instance.bestScore);
            bestStage.text = string.Format("Stage {0}", _mode.bestStage);
        }
    }
}
