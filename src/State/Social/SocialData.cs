/*
 * Persists the current user's profile strings as attributes on one element. State wraps a single
 * UserInfo and passes its node straight through for loading and saving. A new UserInfo starts with
 * null fields. After a load each field is an empty string instead, since missing attributes
 * default to "".
 */
using EvbeRo.Events;
using EvbeRo.Utils.XmlUtils;
using System.Xml;

namespace EvbeRo.State.Social
{
    /// <summary>
    /// Seven string fields map one-to-one to attributes of the same names that Load and Save use.
    /// </summary>
    public class UserInfo : XmlNodeSerializable<UserInfo>, XmlNodeLoadable<UserInfo>, XmlNodeSaveable<UserInfo>
    {
        public string FacebookId = null;
        public string Gender = null;
        public string Picture = null;

        public string RealName = null;

        public string Username = null;

        public string DisplayName = null;
        
        public string Email = null;

        /// <summary>
        /// IsFakeUser is not saved or loaded, so it is false after every load into a fresh
        /// instance.
        /// </summary>
        public bool IsFakeUser = false;

        public UserInfo Load(XmlNode node)
        {
            // Missing attributes become "" rather than null, so string checks after loading need
            // not handle null.
            FacebookId = node.GetAttrValue("facebookid", _default: "");
            Gender = node.GetAttrValue("gender", _default: "");
            Picture = node.GetAttrValue("picture", _default: "");
            RealName = node.GetAttrValue("realName", _default: "");
            Username = node.GetAttrValue("username", _default: "");
            DisplayName = node.GetAttrValue("displayName", _default: "");
            Email = node.GetAttrValue("email", _default: "");
            return this;
        }

        public void Save(XmlElement elem)
        {
            // Null and empty both save as "", so they cannot be told apart after a reload.
            elem.AddAttrValue("facebookid", string.IsNullOrEmpty(FacebookId) ? "" : FacebookId);
            elem.AddAttrValue("gender", string.IsNullOrEmpty(Gender) ? "" : Gender);
            elem.AddAttrValue("picture", string.IsNullOrEmpty(Picture) ? "" : Picture);
            elem.AddAttrValue("realName", string.IsNullOrEmpty(RealName) ? "" : RealName);
            elem.AddAttrValue("username", string.IsNullOrEmpty(Username) ? "" : Username);
            elem.AddAttrValue("displayName", string.IsNullOrEmpty(DisplayName) ? "" : DisplayName);
            elem.AddAttrValue("email", string.IsNullOrEmpty(Email) ? "" : Email);
        }
    }

    internal class State : XmlNodeSerializable<State>
    {
        public UserInfo CurrentUser = new UserInfo();

        public State Load(XmlNode node)
        {
            // Load fills the existing UserInfo and returns it, so the reference normally stays the
            // same.
            CurrentUser = CurrentUser.Load(node);
            return this;
        }

        public void Save(XmlElement elem)
        {
            CurrentUser.Save(elem);
        }
    }
}
