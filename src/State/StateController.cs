using System.Xml;
using EvbeRo.Events;

namespace EvbeRo.State
{
    /// <summary>
    /// One section of the player state, driven by GameState in a fixed order (see GameState.Reload).
    /// </summary>
    public interface IStateController
    {
        void Init();
        void PostInit();
        void Load(XmlNode node);
        void LocalLoad(XmlNode node);
        void PostLoad();
        void PostLocalLoad();
        void Save(XmlElement elem);
        void LocalSave(XmlElement elem);
        void Update();
        void Reset();
        void OnAppFocus(bool yesno);
        void OnAppPause(bool yesno);
    }

    /// <summary>
    /// Every hook does nothing unless overridden. Instance is the controller built last, so after
    /// GameState.Reload it is the one GameState holds.
    /// </summary>
    public abstract class StateController<T> : IStateController where T : StateController<T>
    {
        public static T Instance { get; private set; }

        protected GameState Owner { get; private set; }

        protected StateController(GameState owner)
        {
            Owner = owner;
            Instance = (T)this;
        }

        public virtual void Init() { }
        public virtual void PostInit() { }
        public virtual void Load(XmlNode node) { }
        public virtual void LocalLoad(XmlNode node) { }
        public virtual void PostLoad() { }
        public virtual void PostLocalLoad() { }
        public virtual void Save(XmlElement elem) { }
        public virtual void LocalSave(XmlElement elem) { }
        public virtual void Update() { }
        public virtual void OnAppFocus(bool yesno) { }
        public virtual void OnAppPause(bool yesno) { }

        /// <summary>
        /// A dropped controller stops hearing events and no longer answers as Instance.
        /// </summary>
        public virtual void Reset()
        {
            EventManager.UnsubscribeAll(this);
            if (Instance == this)
                Instance = null;
        }
    }
}
