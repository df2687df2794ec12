/*
 * Describes a chapter-chest reward and the booster amounts it grants. It is loaded from the
 * configuration and saved with the player's state. Flags and the level go in attributes, while
 * coins, immortality and boosters go in child elements.
 */
using System.Collections.Generic;
using System.Xml;
using EvbeRo.State.Common;
using EvbeRo.Utils;
using EvbeRo.Utils.XmlUtils;

namespace EvbeRo.State
{
    public class BoosterRewardInfo: XmlNodeSerializable<BoosterRewardInfo>
    {
        public string Name { get; private set; }
        public int Value { get; private set; }

        public BoosterRewardInfo()
        {
            this.Name = string.Empty;
            this.Value = 0;
        }

        public BoosterRewardInfo(string booster_name, int value)
        {
            Name = booster_name;
            Value = value;
        }

        /// <summary>
        /// Missing attributes give an empty name and 0.
        /// </summary>
        public BoosterRewardInfo Load(XmlNode node)
        {
            Name = node.GetAttrValue("name", "");
            Value = node.GetAttrValue("value", 0);

            return this;
        }

        public void Save(XmlElement elem)
        {
            elem.AddAttrValue("name", Name);
            elem.AddAttrValue("value", Value);
        }
    }

    public class RewardInfo: XmlNodeSerializable<RewardInfo>
    {
        /// <summary>
        /// Matched by CheckReward against the finished level's index plus one.
        /// </summary>
        public int Level;
        public List<BoosterRewardInfo> Boosters;
        public int Immortality;
        public int Coins;

        public bool IsLast;
        public bool Active;

        public RewardInfo() { }
        
        public RewardInfo Load(XmlNode node)
        {
            Level = node.GetAttrValue("level", 0);
            // Missing flags keep their current field values instead of resetting to false.
            IsLast = node.GetAttrValue("is_last", IsLast);
            Active = node.GetAttrValue("active", Active);

            // Booster elements are read directly under the reward node, with no wrapping
            // container.
            Boosters = node.LoadNodeList<BoosterRewardInfo>("booster", index => new BoosterRewardInfo());
            Coins = node.GetDirectNode("coins", 0);
            Immortality = node.GetDirectNode("immortal", 0);
            
            return this;
        }
        
        public void Save ( XmlElement elem )
        {   
            elem.AddAttrValue( "level", Level );
            elem.AddAttrValue( "is_last", IsLast);
            elem.AddAttrValue( "active", Active);
            elem.SaveToNewChild( "coins", Coins );
            elem.SaveToNewChild( "immortal", Immortality );
            // An empty or null booster list is not written at all.
            if (Boosters != null && Boosters.Count > 0)
                elem.SaveNodeList<BoosterRewardInfo>( "booster", Boosters );
        }
    }
}
