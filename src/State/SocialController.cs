using System;
using System.Xml;
using EvbeRo.State.Social;

namespace EvbeRo.State
{
    public class SocialController : StateController<SocialController>, ISocialController
    {
        Social.State _state = new Social.State();

        public SocialController(GameState owner) : base(owner) { }

        public override void Load(XmlNode node)
        {
            _state.Load(node);
        }

        public override void Save(XmlElement elem)
        {
            _state.Save(elem);
        }

        public UserInfo CurrentUser => _state.CurrentUser;

        public bool IsLogged => throw new NotImplementedException();

        public void TryLogin(Action act)
        {
            throw new NotImplementedException();
        }

        public void TryLogout()
        {
            throw new NotImplementedException();
        }

        public bool TryShowAccountInfo()
        {
            throw new NotImplementedException();
        }

        public void TryUpdateCurrentUser()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The name is what %username% stands for in translated texts.
        /// </summary>
        public void SetPlayerName(string name)
        {
            _state.CurrentUser.DisplayName = name;
            Owner.Save();
        }

        public void ResolveConflictTheirs()
        {
            throw new NotImplementedException();
        }

        public void ResolveConflictOurs()
        {
            throw new NotImplementedException();
        }
    }
}
