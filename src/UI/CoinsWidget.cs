/*
 * Shows the coin balance on a button that opens the shop. Init draws the balance, hooks the click
 * and subscribes to Coins_CountChange, whose payload updates the text; OnDisable removes the
 * subscription.
 */
using EvbeRo.Events;
using EvbeRo.State;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace EvbeRo.UI
{
    public class CoinsWidget : MonoBehaviour
    {
        public TMP_Text coinsText;
        
        public void Init()
        {
            coinsText.text = StateController<BalanceController>.Instance.Coins.ToString();
            GetComponent<Button>().onClick.AddListener(ShowShopWindow);
            EventManager.Subscribe<Coins_CountChange>(this, OnCoinsHadChanged);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<Coins_CountChange>(OnCoinsHadChanged);
        }

        private void ShowShopWindow()
        {
            WindowManager.ShowWindow<ShopWindow>();

        }

        private void OnCoinsHadChanged(Coins_CountChange e)
        {
            // Uses the count carried by the event rather than reading the balance again.
            coinsText.text = e.Coins.ToString();
        }
    }
}
