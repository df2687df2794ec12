using EvbeRo.Events;
using EvbeRo.State;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace EvbeRo.UI
{
    /// <summary>
    /// PlayWindow's button for one booster: its icon and count. A tap takes the booster for the level
    /// or gives it back; with none left it offers a pack for coins. A booster the level is too early
    /// for is locked.
    /// </summary>
    public class BoosterButton : MonoBehaviour
    {
        public BoosterName booster;
        public Image icon;
        public TMP_Text count;
        public GameObject active;
        public GameObject locked;

        public void SetupButton()
        {
            var button = GetComponent<Button>();
            icon.sprite = BoostersController.GetSprite(booster, "icon");
            button.interactable = BoostersController.IsBoosterAvailable(booster);
            locked.SetActive(!button.interactable);
            button.onClick.AddListener(OnClick);
            EventManager.Subscribe<Booster_CountChange>(this, OnCountChange);
            UpdateButton();
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<Booster_CountChange>(OnCountChange);
        }

        private void OnClick()
        {
            var boosters = StateController<BoostersController>.Instance;
            if (boosters.IsBoosterActive(booster))
                boosters.DeactivateBooster(booster);
            else if (boosters.GetBoosterCount(booster) > 0)
                boosters.ActivateBooster(booster);
            else
                WindowManager.ShowWindow<AdditionalWindow>(w => w.Show(booster));
        }

        private void OnCountChange(Booster_CountChange e)
        {
            if (e.Booster == booster)
                UpdateButton();
        }

        private void UpdateButton()
        {
            var boosters = StateController<BoostersController>.Instance;
            count.text = boosters.GetBoosterCount(booster).ToString();
            active.SetActive(boosters.IsBoosterActive(booster));
        }
    }
}
