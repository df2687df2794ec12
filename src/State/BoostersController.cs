/*
 * Tracks how many of each booster the player owns and which ones were activated for the current
 * level. Counts live in saved state, keyed by the booster name string, and are created on first
 * lookup from GeneralConfigs.BoosterInitialQuantity. Activating spends one unit and records it in
 * activeBoosters. Deactivating can give units back through AddBooster, which reports analytics,
 * fires Booster_CountChange and saves. Static helpers read sprites from the settings asset loaded
 * in Init and decide availability from the current level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using EvbeRo.State.Boosters;
using EvbeRo.Events;
using EvbeRo.Configs;
using Random = UnityEngine.Random;

namespace EvbeRo.State {
    public class BoostersController : StateController<BoostersController> {
        private List<BoosterName> _allBoosters;
        /// <summary>
        /// Static and loaded in Init; before that, GetSprite returns null.
        /// </summary>
        public static BoosterAssetBase Settings;
        private Boosters.State _state = new Boosters.State();
        /// <summary>
        /// Not saved; it holds one entry per activation, so the same booster can appear several
        /// times.
        /// </summary>
        private List<BoosterName> activeBoosters = new List<BoosterName>();
        
        
        public BoostersController(GameState owner) : base(owner) { }

        public override void Init()
        {
            Settings = Resources.Load<BoosterAssetBase>("Configs/BoostersBase");
            // Firing a count change for every enum value, None included, lets listeners show the
            // starting counts; each lookup also creates any missing state with its initial
            // quantity.
            AllBoosters.ForEach(p =>
            {
                OnBoosterCountHadChanged(p);
            });
        }
        public override void Load(XmlNode node) {
            _state.Load(node);
        }

        public override void Save(XmlElement elem) {
            _state.Save(elem);
        }

        public List<BoosterName> AllBoosters {
            get {
                // The enum values are read once and cached in declaration order.
                if (_allBoosters == null) {
                    _allBoosters = Enum.GetValues(typeof(BoosterName)).Cast<BoosterName>().ToList();
                }
                return _allBoosters;
            }
        }
        
        
        private BoosterState FindBoosterState(BoosterName boosterName) {
            BoosterState boosterState = null;
            var boosterNameStr = boosterName.ToString();
            var boosters = _state.BoosterStates;
            // A missing entry is created and stored in the state, so even read-only calls such as
            // GetBoosterCount add it; it is written out at the next save.
            if (!boosters.TryGetValue(boosterNameStr, out boosterState)) {
                boosterState = new BoosterState (boosterNameStr,GeneralConfigs.BoosterInitialQuantity[boosterName]);
                boosters.Add(boosterNameStr, boosterState);
            }
            return boosterState;
        }

        public void AddBooster(BoosterName booster_name, int count)
        {
            var boosterState = FindBoosterState(booster_name);
            if (boosterState != null) {
                StateController<AnalyticsController>.Instance.CurencyEvent(count, booster_name.ToString(), true);
                // Analytics gets the requested count as earned, while the stored count is clamped
                // at zero: a count of 2 plus -5 gives 0.
                boosterState.Count = Mathf.Max(0, boosterState.Count + count);
                OnBoosterCountHadChanged(booster_name);
                Owner.Save();
            }
        }

        public int GetBoosterCount(BoosterName booster_name)
        {
            var state = FindBoosterState(booster_name);
            if (state == null)
            {
                return 0;
            }
            return state.Count;
        }

        private void OnBoosterCountHadChanged(BoosterName booster_name)
        {
            EventManager.Fire(new Booster_CountChange(booster_name, GetBoosterCount(booster_name)));
        }

        public void ActivateBooster(BoosterName booster_name)
        {
            var state = FindBoosterState(booster_name);
            if (state != null)
            {
                // With zero stock nothing changes, and the booster is not marked active.
                if (state.Count > 0)
                {
                    state.Count = Mathf.Max(0, state.Count - 1);
                    activeBoosters.Add(booster_name);
                    OnBoosterCountHadChanged(booster_name);
                    Owner.Save();
                }
            }
        }

        public  void DeactivateBooster (BoosterName booster_name)
        {
            if (activeBoosters.Contains(booster_name))
            {
                // Every entry for this booster is removed, and each one is returned to the stock.
                var removed = activeBoosters.RemoveAll(b => b == booster_name);
                AddBooster(booster_name, removed);
                Owner.Save();
            }
        }

        public void DeactivateAllBoosters(bool returnBooster = false)
        {
            // Each recorded activation is returned as one unit, so two activations of one booster
            // add two. Without returnBooster the spent stock stays spent and only the list is
            // emptied.
            if (returnBooster)
            {
                activeBoosters.ForEach(booster_name => AddBooster(booster_name, 1));
            }
            activeBoosters.Clear();
        }

        public bool IsBoosterActive(BoosterName booster_name)
        {
            return activeBoosters.Contains(booster_name);
        }

        public Dictionary<string, int> GetActivatedBoostersPerLevel()
        {
            var dictionary = new Dictionary<string, int>();
            // Counts repeated entries: a list holding one booster twice and another once yields 2
            // and 1 under their enum names.
            foreach (var boosterName in activeBoosters)
            {
                var key = boosterName.ToString();
                if (!dictionary.ContainsKey(key))    
                {
                    dictionary[key] = 0;
                }
                dictionary[key] ++;
            }

            return dictionary;
        }

        public static Sprite GetSprite(BoosterName booster, string type) {
            if (Settings == null) {
                return null;
            }
            var item = Settings.Get(booster);
            if (item == null) {
                return null;
            }
            // Only the type strings "big" and "icon" are recognized; any other returns null.
            switch (type) {
                case "big" : return item.big;
                case "icon": return item.icon;
                default:return null;
            }
        }

        public static bool IsBoosterAvailable(BoosterName booster)
        {
            // None is never available, whatever the level.
            if (booster == BoosterName.None)
            {
                return false;
            }

            var innerLevel = StateController<ProgressController>.Instance.LevelId.InnerLevel;
            var boosterInfo = StateController<ConfsController>.Instance.GetBoosterInfo(booster);
            // Compares the inner level with the configured minimum: with MinLevel 5, inner level 4
            // gives false and 5 gives true. A booster without info is unavailable.
            return boosterInfo!=null && innerLevel >= boosterInfo.MinLevel;
        }
    }
}
