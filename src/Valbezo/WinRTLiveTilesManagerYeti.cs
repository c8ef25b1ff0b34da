/*
 * Keeps one shared on/off flag for live tile updates. Init seeds the flag from the stored
 * "AndroidNotification" setting, and Enable changes it. Enable runs UpdateTiles whenever the flag
 * is turned on, and UpdateTiles logs and returns early when the flag is off.
 */
using UnityEngine;
using Valbezo.Game;
using Valbezo;

namespace Valbezo {
    public class WinRTLiveTilesManagerYeti {
        private bool _enable = false;
        private static WinRTLiveTilesManagerYeti _instance;

        /// <summary>
        /// The instance is created on first read and reused for every later call.
        /// </summary>
        public static WinRTLiveTilesManagerYeti Instance {
            get {
                if (_instance == null) {
                    _instance = new WinRTLiveTilesManagerYeti();
                }
                return _instance;
            }
        }

        public void Init() {
            // If the setting is missing, notifications stay on. A stored false turns them off.
            if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_SETTINGS, "AndroidNotification", out _enable)) {
                _enable = true;
            }

            Debug.Log("[LiveTilesManager] Notifications are: " + _enable);
            Enable(_enable);
        }

        public void UpdateTiles() {
            if (!_enable) {
                Debug.Log("[LiveTilesManager] Not updating live tiles because disabled.");
                return;
            }
        }

        public void Enable(bool enable) {
            _enable = enable;
            if (!enable) {
            }
            else {
                UpdateTiles();
            }
        }

        private string getHighScoreString()
        {
            int score = 0;
            UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "TotalScore", out score);
            int highScore = 0;
            // The key is the easy mission's enum name followed by "HighScore". If nothing is
            // stored under that key, the method returns "0".
            string key = global::WaveManager.EMission.E_MISSION_EASY.ToString() + "HighScore";
            if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, key, out highScore))
            {
                highScore = 0;
            }
            return highScore.ToString();
        }

        private void UpdateTilesWP8() {
        }

        private void UpdateTilesWindowsStore() {
        }
    }
}
