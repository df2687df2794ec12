/*
 * Plays a sound each time the attached Button is clicked, using the AudioEvent whose name matches
 * the chosen Clicks value.
 */
using System;
using EvbeRo.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace EvbeRo.UI
{
    [RequireComponent(typeof(Button))]
    public class ButtonSoundClicker : MonoBehaviour
    {
        public enum Clicks
        {
            CommonButtonTap,
            AcceptButtonTap,
            CancelButtonTap
        }

        public Clicks sound;
        
        void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnButtonClicked);
        }

        public void OnButtonClicked()
        {
            // Enum.Parse matches by name and throws if AudioEvent has no member named like the
            // Clicks value.
            Sound.Play((AudioEvent)Enum.Parse(typeof(AudioEvent), sound.ToString()));
        }
    }
}
