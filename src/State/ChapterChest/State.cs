/*
 * Reads and writes the chapter chest's saved state on an XML node: the count of rewards collected
 * as an attribute and, when one is pending, the reward as a child element.
 */
using System.Xml;
using EvbeRo.Utils.XmlUtils;

namespace EvbeRo.State.ChapterChest
{
    internal class State : XmlNodeSerializable<State>
    {
        /// <summary>
        /// Null until ChapterChestController.CheckReward runs; saved as a "reward" child, so a
        /// pending reward survives a restart.
        /// </summary>
        public RewardInfo CurrentRewardInfo;
        public int RewardsCollected;

        public State Load(XmlNode node)
        {
            // A missing attribute keeps the current count, so a fresh State keeps 0.
            RewardsCollected = node.GetAttrValue("rewards_collected", RewardsCollected);
            var reward = node.SelectSingleNode("reward");
            // Without a reward child, CurrentRewardInfo keeps whatever it held before Load.
            if (reward != null)
                CurrentRewardInfo = new RewardInfo().Load(reward);

            return this;
        }

        public void Save(XmlElement elem)
        {
            elem.AddAttrValue("rewards_collected", RewardsCollected);
            if (CurrentRewardInfo != null)
                XmlUtils.SaveToNewChild(elem, "reward", CurrentRewardInfo);
        }
    }
}
