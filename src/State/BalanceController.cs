/*
 * Holds the player's coin count in saved state. Each change is reported to analytics as currency
 * earned or spent, announced with Coins_CountChange carrying the new total, and saved at once
 * through the owner.
 */
using System.Xml;
using EvbeRo.Configs;
using EvbeRo.State.Balance;
using EvbeRo.Events;
using UnityEngine;

namespace EvbeRo.State
{
    public class BalanceController : StateController<BalanceController>
    {
        private Balance.State _state = new Balance.State();

        public BalanceController(GameState owner) : base(owner)
        {
        }

        public override void PostInit() {
            // A negative count after loading is replaced by GeneralConfigs.InitialCoins, so the
            // player starts with the configured amount.
            if (_state.Coins < 0) {
                _state.Coins = GeneralConfigs.InitialCoins;
            }
        }

        public override void Load(XmlNode node)
        {
            _state.Load(node);
        }

        public override void Save(XmlElement elem)
        {
            _state.Save(elem);
        }

        public int Coins
        {
            get { return _state.Coins; }
        }

        public void AddCoins(int value)
        {
            _state.Coins += value;
            // Analytics receives the requested amount under the currency name "coins", not the
            // resulting total.
            StateController<AnalyticsController>.Instance.CurencyEvent(value,"coins", true);
            EventManager.Fire(new Coins_CountChange(Coins));
            Owner.Save();
        }

        public void RemoveCoins(int value)
        {
            _state.Coins -= value;
            StateController<AnalyticsController>.Instance.CurencyEvent(value,"coins", false);
            EventManager.Fire(new Coins_CountChange(Coins));
            Owner.Save();
        }
    }
}
