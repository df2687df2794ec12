/*
 * Binds the music and sound toggles to SettingsController with inverted meaning: a toggle that is
 * on means that audio is off. Awake copies the saved settings into the toggles before adding the
 * listeners, so the initial assignment cannot write back to the settings.
 */
using UnityEngine;
using UnityEngine.UI;
using EvbeRo.State;

namespace EvbeRo.UI
{
    public class AudioButtons : MonoBehaviour
    {
        public Toggle MusicToggle;
        public Toggle SoundsToggle;

        void Awake()
        {
            MusicToggle.isOn = !StateController<SettingsController>.Instance.MusicOn;
            SoundsToggle.isOn = !StateController<SettingsController>.Instance.SoundsOn;
            
            MusicToggle.onValueChanged.AddListener(a => OnMusicToggle());
            SoundsToggle.onValueChanged.AddListener(a => OnSoundsToggle());
        }

        public void OnMusicToggle()
        {
            StateController<SettingsController>.Instance.MusicOn = !MusicToggle.isOn;
        }

        public void OnSoundsToggle()
        {
            StateController<SettingsController>.Instance.SoundsOn = !SoundsToggle.isOn;
        }
    }
}
