/*
 * Works out whether finishing a level earns a chapter-chest reward, and hands that reward out.
 * CheckReward looks up the chapter's reward list through the config controller and stores the
 * matching entry, or an inactive placeholder, in the state object. IsRewardTime and GetRewardInfo
 * read that stored reward. GainReward pays it out through the booster, balance and immortality
 * controllers, then deactivates it, counts it and saves the owner. Load and Save pass the XML
 * straight through to the state object.
 */
using EvbeRo.State.ChapterChest;
using EvbeRo.State.Common;
using System.Xml;
using UnityEngine;

namespace EvbeRo.State
{
    /// <summary>
    /// class that controls the state of chapter chest
    /// </summary>
    public class ChapterChestController : StateController<ChapterChestController>
    {
        ChapterChest.State _state = new ChapterChest.State();

        public ChapterChestController ( GameState owner ) : base( owner )
        {
        }

        public override void Load(XmlNode node)
        {
            _state.Load(node);
        }

        public override void Save(XmlElement elem)
        {
            _state.Save(elem);
        }

        public void CheckReward ( LevelId li )
        {
            var confs = StateController<ConfsController>.Instance;
            var rList = confs.FindChapterInfo( li ).Rewards;
            // Rewards are numbered from one above the level's index, so finishing the level at
            // index 4 looks for a reward with Level 5.
            var level = li.Level + 1;

            int index = 0;
            var reward = new RewardInfo { Active = false };
            // The loop stops at the first match, but index has already moved one past the matching
            // entry.
            while ( index < rList.Count && !reward.Active )
            {
                if (rList[index].Level == level)
                {
                    // The entry is taken by reference, so Active is set on the configured
                    // RewardInfo itself.
                    reward = rList[index];
                    reward.Active = true;
                }
                index++;
            }

            // index equals Count after a match only when the match was the final entry. For
            // example, with 3 rewards and a match at index 2, index ends at 3 and the reward is
            // flagged last.
            if (index == rList.Count && reward.Active)
            {
                reward.IsLast = true;
            }

            // With no match, the inactive placeholder is stored, so IsRewardTime turns false.
            _state.CurrentRewardInfo = reward;
        }

        public bool IsRewardTime
        {
            get
            {
                return _state.CurrentRewardInfo != null && _state.CurrentRewardInfo.Active;
            }
        }

        public RewardInfo GetRewardInfo ()
        {
            return _state.CurrentRewardInfo;
        }

        public void GainReward ()
        {
            if (!IsRewardTime)
                return;

            var reward = _state.CurrentRewardInfo;
            for ( int i = 0; i < reward.Boosters.Count; i++ )
            {
                // Enum.Parse throws when the configured booster name is not a BoosterName member.
                var name = (BoosterName)System.Enum.Parse( typeof( BoosterName ), reward.Boosters[i].Name );
                StateController<BoostersController>.Instance.AddBooster(name, reward.Boosters[i].Value );
            }

            if ( reward.Coins > 0 )
                StateController<BalanceController>.Instance.AddCoins( reward.Coins );
            if ( reward.Immortality > 0 )
                StateController<ImmortalityController>.Instance.BecomeImmortal( reward.Immortality );

            // Clearing Active before saving keeps IsRewardTime false, so a repeat call grants
            // nothing.
            _state.CurrentRewardInfo.Active = false;
            _state.RewardsCollected++;
            Owner.Save();
        }
    }
}
