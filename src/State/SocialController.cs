using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using EvbeRo.Configs;
using EvbeRo.State.Social;
using EvbeRo.UI;
using EvbeRo.Utils;
using Facebook.Unity;

namespace EvbeRo.State
{
    /// <summary>
    /// The player's Facebook account: its user is kept in the save, and its id names the player's
    /// save on the server.
    /// </summary>
    public class SocialController : StateController<SocialController>, ISocialController
    {
        Social.State _state = new Social.State();

        public SocialController(GameState owner) : base(owner) { }

        public override void Load(XmlNode node)
        {
            _state.Load(node);
        }

        /// <summary>
        /// The SDK starts once, after the save is in, and then refreshes a signed-in user.
        /// </summary>
        public override void PostLoad()
        {
            if (!FB.IsInitialized)
                FB.Init(TryUpdateCurrentUser);
        }

        public override void Save(XmlElement elem)
        {
            _state.Save(elem);
        }

        public UserInfo CurrentUser => _state.CurrentUser;

        public bool IsLogged => FB.IsLoggedIn;

        /// <summary>
        /// act runs once the user has signed in and their profile is read. A save kept on the server
        /// (when SAVE_LINK names one) for this user that differs from ours asks which one to keep.
        /// </summary>
        public void TryLogin(Action act)
        {
            FB.LogInWithReadPermissions(new List<string> { "public_profile", "email" }, result =>
            {
                if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
                    return;
                TryUpdateCurrentUser();
                if (!string.IsNullOrEmpty(GeneralConfigs.SaveLink))
                    HttpUtils.GetRequest($"{GeneralConfigs.SaveLink}?user_id={CurrentUser.FacebookId}", resp =>
                    {
                        var theirs = resp.ReadAsString();
                        if (resp.IsSuccessStatusCode && !string.IsNullOrEmpty(theirs) && theirs != File.ReadAllText(GameState.GetStatePath(false)))
                            WindowManager.ShowWindow<FacebookConflictWindow>();
                    });
                act?.Invoke();
            });
        }

        public void TryLogout()
        {
            FB.LogOut();
            _state.CurrentUser.FacebookId = string.Empty;
            Owner.Save();
        }

        /// <summary>
        /// Only a signed-in user has account info; it is refreshed before it is shown.
        /// </summary>
        public bool TryShowAccountInfo()
        {
            if (!IsLogged)
                return false;
            TryUpdateCurrentUser();
            return true;
        }

        public void TryUpdateCurrentUser()
        {
            if (!IsLogged)
                return;
            FB.API("/me?fields=id,name,first_name,email", HttpMethod.GET, result =>
            {
                if (!string.IsNullOrEmpty(result.Error))
                    return;
                var user = _state.CurrentUser;
                var d = result.ResultDictionary;
                user.FacebookId = Field(d, "id", user.FacebookId);
                user.RealName = Field(d, "name", user.RealName);
                user.Username = Field(d, "first_name", user.Username);
                user.Email = Field(d, "email", user.Email);
                if (string.IsNullOrEmpty(user.DisplayName))
                    user.DisplayName = user.Username;
                Owner.Save();
            });
        }

        static string Field(IDictionary<string, object> d, string key, string def)
        {
            object v;
            return d.TryGetValue(key, out v) ? v.ToString() : def;
        }

        /// <summary>
        /// The name is what %username% stands for in translated texts.
        /// </summary>
        public void SetPlayerName(string name)
        {
            _state.CurrentUser.DisplayName = name;
            Owner.Save();
        }

        /// <summary>
        /// The save kept on the server for this user replaces ours.
        /// </summary>
        public void ResolveConflictTheirs()
        {
            HttpUtils.GetRequest($"{GeneralConfigs.SaveLink}?user_id={CurrentUser.FacebookId}", resp =>
            {
                if (resp.IsSuccessStatusCode && !string.IsNullOrEmpty(resp.ReadAsString()))
                    Owner.ReplaceSave(resp.ReadAsString());
            });
        }

        /// <summary>
        /// Our save replaces the one on the server.
        /// </summary>
        public void ResolveConflictOurs()
        {
            Owner.SaveAndUpload();
        }
    }
}
