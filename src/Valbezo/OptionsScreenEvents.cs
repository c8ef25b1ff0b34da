/*
 * Runs the options screen. The volume buttons and sliders change the sliders and then call
 * Refresh, which reloads the sliders, the control-side label, the notification buttons and the
 * restore button from stored settings. The notification buttons store the new state and then
 * register with the messaging service. A static instance, set in OnEnable and cleared in
 * OnDisable, lets other code refresh the screen only while it is enabled, and settings are saved
 * on disable. The navigation handlers swap the options panel for the main menu, help or credits
 * panel.
 */
namespace Valbezo
{
    using Valbezo.Game;
    using UnityEngine;

    public class OptionsScreenEvents : MonoBehaviour
    {
        [SerializeField]
        private UIPanel _panelHelp;

        [SerializeField]
        private UIPanel _panelCredits;

        [SerializeField]
        private UIPanel _mainMenu;

        [SerializeField]
        private UIPanel _optionsMenu;

        [SerializeField]
        private UISlider MusicSlide;

        [SerializeField]
        private UISlider SoundSlide;

        [SerializeField]
        private Color disabledColor;

        [SerializeField]
        private UILabel HUDOrientControlText;

        [SerializeField]
        private UILabel _QualityText;

        [SerializeField]
        private GameObject _notifications;

        [SerializeField]
        private UISprite _ButtonNotificationOffSprite;
        [SerializeField]
        private UISprite _ButtonNotificationOnSprite;

        [SerializeField]
        private UISprite _musicOffSprite;
        [SerializeField]
        private UISprite _soundOffSprite;

        [SerializeField]
        private GameObject _restoreButton;

        /// <summary>
        /// Step for the plus and minus buttons: at 0.05, twenty presses span a slider range from 0
        /// to 1.
        /// </summary>
        [SerializeField]
        private float _plusMinusDelta = 0.05f;

        /// <summary>
        /// Holds the most recently enabled screen; RefreshIfOpened uses it, and it is null while
        /// the screen is disabled.
        /// </summary>
        private static OptionsScreenEvents _instance = null;

        /// <summary>
        /// Current notification choice. Refresh reloads it from settings, and the On and Off
        /// handlers set it before it is stored and registered.
        /// </summary>
        private bool _androidNotificationState = true;

        /// <summary>
        /// A muted slider goes back to half volume; any other value is muted.
        /// </summary>
        private void ToggleSound(UISlider slider)
        {
            // Only an exact zero counts as muted, so any small nonzero level is muted rather than
            // raised to 0.5.
            if (slider.sliderValue.Equals(0f))
            {
                slider.sliderValue = 0.5f;
            }
            else
            {
                slider.sliderValue = 0f;
            }

            Refresh();
        }

        private void OnMusicOffClick()
        {
            ToggleSound(MusicSlide);
        }

        private void OnMusicMinusClick()
        {
            // Refresh runs right after and rereads the slider from the stored music volume.
            MusicSlide.sliderValue -= _plusMinusDelta;
            Refresh();
        }

        private void OnMusicPlusClick()
        {
            MusicSlide.sliderValue += _plusMinusDelta;
            Refresh();
        }

        private void OnSoundOffClick()
        {
            ToggleSound(SoundSlide);
        }

        private void OnSoundPlusClick()
        {
            // As with the music buttons, Refresh then resets the slider from the stored sound
            // volume.
            SoundSlide.sliderValue += _plusMinusDelta;
            Refresh();
        }

        private void OnSoundMinusClick()
        {
            SoundSlide.sliderValue -= _plusMinusDelta;
            Refresh();
        }

        /// <summary>
        /// Volume changes during a screen transition are not applied to the audio.
        /// </summary>
        private void OnSliderSoundChange(float newval)
        {
            if (!NavigationManager.IsSwitching)
            {
                AudioManager.SetVolume(newval);
            }
            Refresh();
        }

        private void OnSliderMusicChange(float newval)
        {
            if (!NavigationManager.IsSwitching)
            {
                MusicManager.Instance.SetVolume(newval);
            }
            Refresh();
        }

        public void OnExit()
        {
            // The exit uses a different transition type from the help and credits switches below.
            NavigationManager.LaunchSwitchStatic(
                _optionsMenu,
                _mainMenu,
                ETransitionType.SWITCH_MIDDLE_THEN_BACK);
        }

        public void OnHelp()
        {
            NavigationManager.LaunchSwitchStatic(_optionsMenu, _panelHelp, ETransitionType.SWITCH_MIDDLE);
        }

        private void onSwitchMiddle()
        {
            Refresh();
        }

        /// <summary>
        /// Lets code with no reference to the screen update it; nothing happens when the screen is
        /// not enabled.
        /// </summary>
        public static void RefreshIfOpened()
        {
            if (_instance != null)
            {
                _instance.Refresh();
            }
        }

        /// <summary>
        /// Slider values are reset from the stored settings, which default to 0.5 volume, left
        /// controls and notifications on.
        /// </summary>
        private void Refresh()
        {
            // The mute icons follow the slider values from before the stored volumes are reloaded
            // below.
            _soundOffSprite.enabled = (SoundSlide.sliderValue == 0.0f);
            _musicOffSprite.enabled = (MusicSlide.sliderValue == 0.0f);

            // Each volume falls back to 0.5 when nothing is stored, for example on a first launch.
            float volume;
            bool read = UserSettings.Instance.GetStoredValue(EEnvDict.E_SETTINGS, "SoundVolume", out volume);
            if (!read)
                volume = 0.5f;
            SoundSlide.sliderValue = volume;
            // Only the sound volume also sets NGUI's global sound volume; the music volume goes
            // only to its slider.
            NGUITools.soundVolume = volume;

            read = UserSettings.Instance.GetStoredValue(EEnvDict.E_SETTINGS, "MusicVolume", out volume);
            if (!read)
                volume = 0.5f;
            MusicSlide.sliderValue = volume;

            string value;
            read = UserSettings.Instance.GetStoredValue(EEnvDict.E_SETTINGS, "ScreenControl", out value);
            if (!read)
            {
                value = "Left";
                // A missing control side is stored as "Left" so the toggle below has a value to
                // flip.
                UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS, "ScreenControl", value);
            }

            UpdateScreenControlLabel(value);

            // Reads straight into the field; a failed read leaves no usable value, so the field is
            // then forced to true.
            read = UserSettings.Instance.GetStoredValue(EEnvDict.E_SETTINGS, "AndroidNotification", out _androidNotificationState);
            if (!read)
            {
                _androidNotificationState = true;
            }

            // Because UpdateNotificationButton stores the state, every Refresh writes the
            // notification setting back, including the default true.
            UpdateNotificationButton();

            // The restore button is optional; when it is set, it is shown only while the shop
            // reports that purchases can be restored.
            if (_restoreButton != null)
            {
                _restoreButton.SetActive(Shop.Instance.InAppsCanBeRestored);
            }
        }

        /// <summary>
        /// Shows the notification buttons again when a switch ends, and this also stores the
        /// current state.
        /// </summary>
        void onSwitchFinished()
        {
            UpdateNotificationButton();
        }

        void OnEnable()
        {
            // Registers this screen for RefreshIfOpened; a later enabled instance replaces it.
            _instance = this;
        }

        /// <summary>
        /// Settings are saved each time the options screen is hidden, and the static reference is
        /// cleared so RefreshIfOpened does nothing.
        /// </summary>
        void OnDisable()
        {
            UserSettings.Instance.Save();
            _instance = null;
        }

        /// <summary>
        /// Flips between "Left" and "Right"; a missing value becomes "Left".
        /// </summary>
        void onClickHudControl()
        {
            string value;
            bool read = UserSettings.Instance.GetStoredValue(EEnvDict.E_SETTINGS, "ScreenControl", out value);
            // Any stored value other than "Left" counts as the right side and is flipped to
            // "Left".
            if (read)
            {
                if (value == "Left")
                {
                    UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS, "ScreenControl", "Right");
                    UpdateScreenControlLabel("Right");
                }
                else
                {
                    UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS, "ScreenControl", "Left");
                    UpdateScreenControlLabel("Left");
                }
            }
            else
            {
                UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS, "ScreenControl", "Left");
                UpdateScreenControlLabel("Left");
            }
        }

        /// <summary>
        /// Any value other than "Right" shows the left-side key, and a missing label is skipped
        /// without error.
        /// </summary>
        private void UpdateScreenControlLabel(string newvalue)
        {
            if (HUDOrientControlText != null)
            {
                if (newvalue == "Right") {
                    HUDOrientControlText.GetComponent<UILabelValbezo>().KeyLoc = "OptionsMenu_InterfacePosition_Right";
                } else {
                    HUDOrientControlText.GetComponent<UILabelValbezo>().KeyLoc = "OptionsMenu_InterfacePosition_Left";
                }
            }
        }

        private void OnSupportGARTAROClick()
        {
            // Opens a support email with a preset subject through the platform's mail handler.
            Application.OpenURL("mailto:support@publisher.example?subject=Yeti%20on%20Furry%20Android");
        }

        private void OnNotificationOffClick()
        {
            // The button state and stored setting are updated first, then the service registration
            // follows the same value.
            _androidNotificationState = false;
            UpdateNotificationButton();
            OnNotificationChanged();
        }

        private void OnNotificationOnClick()
        {
            _androidNotificationState = true;
            UpdateNotificationButton();
            OnNotificationChanged();
        }

        /// <summary>
        /// Stores the current state as well as showing it, so every call also saves the setting.
        /// </summary>
        private void UpdateNotificationButton()
        {
            // The Off and On sprites are opposite, so exactly one of them is active at a time.
            UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS, "AndroidNotification", _androidNotificationState);
            _ButtonNotificationOffSprite.gameObject.SetActive(!_androidNotificationState);
            _ButtonNotificationOnSprite.gameObject.SetActive(_androidNotificationState);
        }

        /// <summary>
        /// Registration with the messaging service follows the chosen state.
        /// </summary>
        private void OnNotificationChanged()
        {
            GoogleCloudMessaging.Instance.Register(_androidNotificationState);
        }


        void OnCreditsClick()
        {
            // Credits use the same transition type as help.
            NavigationManager.LaunchSwitchStatic(_optionsMenu, _panelCredits, ETransitionType.SWITCH_MIDDLE);
        }

        void OnRestoreClick()
        {
            // The shop handles the restore request; this screen only refreshes the restore
            // button's visibility in Refresh.
            Shop.Instance.RestoreNonConsumable();
        }
    }
}
