/*
 * Persists the ids of notifications already sent as repeated notification children, plus one
 * notif_order counter. IsReceived looks an id up in that list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EvbeRo.Utils.XmlUtils;

namespace EvbeRo.State.Notifications
{
    internal class State : XmlNodeSerializable<State>
    {
        public List<int> SendedNotifications = new List<int>();

        public int NotifOrder;

        public State Load(XmlNode node)
        {
            // Replaces the list on each load; each child's id attribute is read with 0 as the
            // default, and a missing counter also becomes 0.
            SendedNotifications = node.LoadNodeList("notification", "id", 0);
            NotifOrder = node.GetAttrValue("notif_order", 0);

            return this;
        }

        public void Save(XmlElement elem)
        {
            elem.SaveNodeList("notification", "id", SendedNotifications);
            elem.AddAttrValue("notif_order", NotifOrder);
        }

        public bool IsReceived(int id)
        {
            // Linear scan; duplicates in the list do not change the answer.
            return SendedNotifications.Any(x => x == id);
        }
    }
}
