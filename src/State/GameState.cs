/*
 * Holds the single game-wide state object. It owns a keyed set of state controllers and drives
 * them through a fixed lifecycle: construction, Init, PostInit, local then global load, then local
 * then global post-load. Each controller's data sits under an XML element named by its key, in
 * both a global save file and a separate local save file. Saving asks every controller to fill its
 * element in a fresh document. Frame updates, focus and pause are passed to every controller, and
 * the upload calls run only after both files have been saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using EvbeRo.Events;
using EvbeRo.State.Immortality;
using EvbeRo.State.Lives;
using EvbeRo.State.Locale;
using EvbeRo.State.Notifications;
using EvbeRo.State.Common;
using UnityEngine;
using EvbeRo.Utils;
using EvbeRo.Utils.XmlUtils;

namespace EvbeRo.State
{
    public class GameState
    {
        /// <summary>
        /// Set once by the constructor to the result of Reload, which returns the same object. The
        /// constructor throws if it is already set.
        /// </summary>
        public static GameState Instance { get; private set; }

        /// <summary>
        /// True only when the global save had no root element on the last global load. A local load
        /// never changes it, and if loading throws before the check it keeps its previous value.
        /// </summary>
        public bool IsFirstSession { get; private set; }

        /// <summary>
        /// Maps each XML element name to its controller. Reload is the only place that fills it, so
        /// these keys must match the element names in existing save files.
        /// </summary>
        private Dictionary<string, IStateController> _controllers = new Dictionary<string, IStateController>();
        
        /// <summary>
        /// Not public, so outside code creates the instance through TryCreate, which checks
        /// Instance first.
        /// </summary>
        GameState()
        {
            if (Instance != null)
                throw new UnityException("GameState. Instance already created!");
            
            Instance = Reload(false);
        }

        GameState Init()
        {
            _controllers.ForEach(p => p.Value.Init());
            return this;
        }

        GameState PostInit()
        {
            _controllers.ForEach(p => p.Value.PostInit());
            return this;
        }

        /// <summary>
        /// Passes each controller its own child node from the chosen file. Controllers with no
        /// matching node are skipped and keep what Init and PostInit set. Any exception is logged
        /// and swallowed, so a broken file leaves the state partly loaded or at its defaults.
        /// </summary>
        GameState Load(bool localSave)
        {
            try
            {
                var save = XmlUtils.LoadXmlDocumentFromSave(GetStateName(localSave), localSave);
                var root = save != null ? XmlUtils.SelectSingleNode(save, "root") : null;

                if (!localSave)
                    IsFirstSession = root == null;
                if (root != null)
                {
                    var clientId = XmlUtils.GetAttrValue(root, "client", 0);

                    _controllers.ForEach(p =>
                    {
                        var node = XmlUtils.SelectSingleNode(root, p.Key);
                        if (node != null)
                        {
                            // Local files go to LocalLoad and global ones to Load, so a controller
                            // can split its data between the two files.
                            if (localSave)
                                p.Value.LocalLoad(node);
                            else
                                p.Value.Load(node);
                        }
                    });

                    // Migration runs only after a global load, once every controller has read its
                    // node.
                    var versionController = _controllers["version"];
                    if (versionController != null && !localSave)
                        (versionController as VersionController).CheckMigrate();

                    Debug.LogFormat("GameState.Load(full) Path: '{0}'", GetStatePath(localSave));
                }
                else
                {
                    //Нет сейва - ничего не делаем, прогресс - с нуля
                    Debug.LogFormat("GameState.Load(empty) Path: '{0}'", GetStatePath(localSave));
                }
            }
            catch (Exception e)
            {
                Debug.LogFormat("GameState.Load(localSave: {0}) Error: {1}", localSave, e);
            }

            return this;
        }

        GameState PostLoad(bool localSave)
        {
            _controllers.ForEach(p =>
            {
                if (localSave)
                    p.Value.PostLocalLoad();
                else
                    p.Value.PostLoad();
            });

            return this;
        }

        /// <summary>
        /// Builds a root element with one child per key, such as balance or lives, filled by Save
        /// or LocalSave. A child is appended even if its controller writes nothing into it. Returns
        /// null if any controller throws.
        /// </summary>
        XmlDocument GenerateStateXmlDoc(bool localSave)
        {
            try
            {
                var doc = new XmlDocument();
                var root = doc.CreateElement("root");
                doc.AppendChild(root);

                _controllers.ForEach(p =>
                {
                    var ctrl = doc.CreateElement(p.Key);

                    if (localSave)
                        p.Value.LocalSave(ctrl);
                    else
                        p.Value.Save(ctrl);

                    root.AppendChild(ctrl);
                });

                return doc;
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("GameState.GenerateStateXmlDoc(localSave: {0}) Error: {1}", localSave, e);
                return null;
            }
        }

        bool SaveStateXmlDoc(XmlDocument xmldoc, bool localSave)
        {
            if (XmlUtils.SaveXmlDocument(xmldoc, GetStateName(localSave), false, true))
                return true;
            
            return false;
        }

        /// <summary>
        /// With reset_profile, both save files and their temp and backup copies are deleted first,
        /// so the load steps find nothing and every controller starts from its defaults.
        /// </summary>
        public GameState Reload(bool reset_profile)
        {
            Debug.LogFormat("GameState.Reload() ResetProfile: '{0}'", reset_profile);

            if (reset_profile)
            {
                DeleteSaveFiles(true);
                DeleteSaveFiles(false);
            }

            // Old controllers get Reset before they are dropped, and fresh instances replace them,
            // so nothing loaded earlier survives a reload.
            _controllers.Values.ForEach(p => p.Reset());
            _controllers.Clear();

            _controllers.Add("balance", new BalanceController(this));
            _controllers.Add("boosters", new BoostersController(this));
            _controllers.Add("confs", new ConfsController(this));
            _controllers.Add("download", new DownloadController(this));
            _controllers.Add("cut_scenes", new CutscenesStateController(this));
            _controllers.Add("lives", new LivesController(this));
            _controllers.Add("loading", new LoadingController(this));
            _controllers.Add("locale", new LocaleController(this));
            _controllers.Add("pause", new PauseController(this));
            _controllers.Add("progress", new ProgressController(this));
            _controllers.Add("chapter_chest", new ChapterChestController(this));
            _controllers.Add("purchases", new PurchasesController(this));
            _controllers.Add("settings", new SettingsController(this));
            _controllers.Add("scenes", new ScenesController(this));
            _controllers.Add("social", new SocialController(this));
            _controllers.Add("time", new TimeController(this));
            
            _controllers.Add("notification", new NotificationController(this));
            _controllers.Add("analytics", new AnalyticsController(this));
            _controllers.Add("objectives", new ObjectivesController(this));
            _controllers.Add("immortality", new ImmortalityController(this));
            _controllers.Add("version", new VersionController(this));
            _controllers.Add("first_cut_scene", new FirstCutSceneController(this));

            // Init and PostInit set defaults before any file is read. The local file loads before
            // the global one, and post-load hooks run only after both files are in, local hooks
            // first.
            return this
                .Init()
                .PostInit()
                .Load(true)
                .Load(false)
                .PostLoad(true)
                .PostLoad(false)
                ;
        }

        /// <summary>
        /// Writes the local file, then the global one. &amp;&amp; short-circuits, so a failed local
        /// save skips the global save and returns false.
        /// </summary>
        public bool Save()
        {
            return 
                SaveLocalOnly() && 
                SaveGlobalOnly();
        }

        public bool SaveLocalOnly()
        {
            return SaveStateXmlDoc(GenerateStateXmlDoc(true), true);
        }

        public bool SaveGlobalOnly()
        {
            return SaveStateXmlDoc(GenerateStateXmlDoc(false), false);
        }


        public bool SaveAndUpload()
        {
            return SaveAndUpload(null);
        }


        /// <summary>
        ///   <para>Метод сохранения осуществляет как локальное сохранение, так и синхронизацию с сервером.</para>
        /// </summary>
        /// <param name="act">Полученный ответ</param>
        /// <returns>Отправился ли запрос</returns>
        public bool SaveAndUpload(Action<Download_SaveUploaded> act)
        {
            // The upload is attempted only after both files are written. An exception from either
            // step is logged and reported as false.
            try
            {
                return
                    Save() &&
                    StateController<DownloadController>.Instance.SaveUpload(act);
            }
            catch (Exception e)
            {
                Debug.LogFormat("GameState.SaveAndUpload() Error: {0}", e);
                return false;
            }
        }

        public bool SaveAndEnqueueUpload()
        {
            try
            {
                // Same flow as SaveAndUpload, but the upload is handed to EnqueueUpload instead of
                // being sent with a callback.
                return
                    Save() &&
                    StateController<DownloadController>.Instance.EnqueueUpload();
            }
            catch (Exception e)
            {
                Debug.LogFormat("GameState.SaveAndUpload() Error: {0}", e);
                return false;
            }
        }

        public void Update()
        {
            foreach (var ctrl in _controllers)
                ctrl.Value.Update();
        }


        public bool ReplaceSave(string new_state)
        {
            try
            {
                File.WriteAllText(GetStatePath(false), new_state);
                DeleteSaveFiles(true); // Необходимо удалить локальное сохранение, чтобы данные игры загрузились с глобального
            }
            catch (Exception e)
            {
                // The file may be half-written at this point, so the in-memory state is saved
                // again and nothing is reloaded.
                Debug.LogFormat("GameState.ReplaceSave() Error: {0}", e);
                Save();
                return false;
            }

            // Every controller is recreated and reads the new global file. The local file is
            // already gone, so local-only data comes back as defaults.
            Instance.Reload(false);
            return true;
        }

        /// <summary>
        /// Controllers see the change before State_AppFocus fires. NotificationController listens
        /// for that event to schedule or cancel notifications.
        /// </summary>
        public void OnAppFocus(bool yesno)
        {
            foreach (var ctrl in _controllers)
                ctrl.Value.OnAppFocus(yesno);
            EventManager.Fire<State_AppFocus>(new State_AppFocus(yesno));
        }

        public void OnAppPause(bool yesno)
        {
            foreach (var ctrl in _controllers)
                ctrl.Value.OnAppPause(yesno);
        }

        public static void TryCreate()
        {
            if (Instance == null)
                new GameState();
        }

        /// <summary>
        /// File.Delete does not throw for a missing file, but any other error skips the remaining
        /// deletes and is only logged.
        /// </summary>
        public static void DeleteSaveFiles(bool localSave)
        {
            try
            {
                var fullpath = GetStatePath(localSave);

                File.Delete(fullpath);
                File.Delete(fullpath + XmlUtils.TempExt);
                File.Delete(fullpath + XmlUtils.BackupExt);
            }
            catch (Exception e)
            {
                Debug.LogFormat("GameState.DeleteSaveFiles(localSave: {0}) Error: {1}", localSave, e);
            }
        }

        /// <summary>
        /// The global state lives in save.xml and the local state in localSave.xml, both resolved
        /// to full paths through XmlUtils.
        /// </summary>
        public static string GetStateName(bool localSave)
        {
            if (!localSave)
            {
                return "save.xml";
            }
            return "localSave.xml";
        }

        public static string GetStatePath(bool localSave)
        {
            return XmlUtils.XmlDocumentPathFromName(GetStateName(localSave));
        }
    }
}
