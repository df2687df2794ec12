using System.Xml;
using EvbeRo.Utils.XmlUtils;

namespace EvbeRo.State.Balance
{
    internal class State : XmlNodeSerializable<State>
    {
        /// <summary>
        /// Negative means unset; BalanceController.PostInit then gives the initial coins.
        /// </summary>
        public int Coins = -1;

        public State Load(XmlNode node)
        {
            Coins = node.GetAttrValue("coins", Coins);

            return this;
        }

        public void Save(XmlElement elem)
        {
            elem.AddAttrValue("coins", Coins);
        }
    }
}
