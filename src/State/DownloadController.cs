/*
 * Tracks the connection state and uploads the saved game for a logged-in user. Update counts a
 * timer down each frame and calls IsConnectedRightNow, which fires Connection_Change when the
 * status flips and resets the timer. SaveUpload posts the state file's text, tagged with the
 * user's id, to the configured save link. Load and Save pass the XML through to the state object.
 */
using EvbeRo.Configs;
using EvbeRo.Events;
using EvbeRo.Utils;
using System;
using System.IO;
using System.Xml;
using UnityEngine;

namespace EvbeRo.State
{
    public class DownloadController : StateController<DownloadController>
    {
        //CONST
        private const float CHECK_CONNECTION_TIMEOUT = 1f;

        public bool CheckConnection()
        {
            return true;
        }
        
        private float _checkConnectionTimeout = 0;
        private bool _isConnected = true;
        public bool IsConnected => _isConnected;
        /// <summary>
        /// The event fires only when the status changes, and the timer restarts on every call.
        /// </summary>
        public bool IsConnectedRightNow()
        {
            var con = CheckConnection();
            if (_isConnected != con)
            {
                _isConnected = con;
                EventManager.Fire<Connection_Change>(new Connection_Change(_isConnected));
            }
            _checkConnectionTimeout = CHECK_CONNECTION_TIMEOUT;
            return _isConnected;
        }
        public override void Update()
        {
            // With a one-second timeout, the check repeats roughly once per second of frame time.
            _checkConnectionTimeout -= Time.deltaTime;
            if (_checkConnectionTimeout < 0)
            {
                IsConnectedRightNow();
            }
        }
        private Download.State _state = new Download.State();

        public DownloadController(GameState owner) : base(owner) { }
        public override void Load(XmlNode node)
        {
            _state.Load(node);
        }

        public override void Save(XmlElement elem)
        {
            _state.Save(elem);
        }
        
        public bool SaveUpload()
        {
            return SaveUpload(null);
        }
        /// <summary>
        /// Returns true once the request is sent, not once it succeeds. The callback runs only on a
        /// success status code.
        /// </summary>
        public bool SaveUpload(Action<Download_SaveUploaded> act)
        {
            if (!CheckConnection())
            {
                Debug.LogFormat("CheckConnection failed");
                return false;
            }

            var soc = StateController<SocialController>.Instance;
            // Without a logged-in user the id is empty and nothing is sent.
            var uid = soc.IsLogged ? soc.CurrentUser.FacebookId : string.Empty;
            if (!String.IsNullOrEmpty(uid))
            {
                var url = $"{GeneralConfigs.SaveLink}?user_id={uid}";
                var body = File.ReadAllText(GameState.GetStatePath(false));
                // An empty state file gives false without any request.
                if (body.Length > 0)
                {
                    HttpUtils.PostRequest(url, body, resp => { if (resp.IsSuccessStatusCode) act?.Invoke(new Download_SaveUploaded()); });
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reports only whether a logged-in user with an id exists; nothing is queued here.
        /// </summary>
        public bool EnqueueUpload()
        {
            var soc = StateController<SocialController>.Instance;
            var uid = soc.IsLogged ? soc.CurrentUser.FacebookId : string.Empty;
            if (String.IsNullOrEmpty(uid))
            {
                return false;
            }
            return true;
        }

        private void UpdateUserCode(string userCode)
        {
            // Saving only on change avoids writing the game state for a repeated code.
            if (userCode != _state.UserCode)
            {
                _state.UserCode = userCode;
                Owner.Save();
            }
        }
    }
}
