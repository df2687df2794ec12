/*
 * Reads the game configuration XML from assets into an object tree. ConfsHolder holds a list of
 * locations, and each location holds chapters. Each chapter holds ordered levels and rewards.
 * ConfsHolder also keeps booster and lock settings keyed by name. Each type fills itself in Load
 * and returns itself, which lets the LoadNodeList and LoadNodeDict factories build and load
 * entries in one step.
 */
using EvbeRo.Utils.XmlUtils;
using XmlUtils = EvbeRo.Utils.XmlUtils;
using System;
using System.Collections.Generic;
using System.Xml;
using Object = UnityEngine.Object;

namespace EvbeRo.State
{
    public class LocksInfo: XmlNodeLoadable<LocksInfo>
    {
        public string Name { get; private set; }
        public int LockBeforeLevel { get; private set; }

        public LocksInfo(string name)
        {
            Name = name;
        }

        public LocksInfo Load(XmlNode node)
        {
            // A missing lock_before_level attribute gives 0.
            LockBeforeLevel = node.GetAttrValue("lock_before_level", 0);

            return this;
        }
    }
    
    public class BoosterInfo: XmlNodeLoadable<BoosterInfo>
    {
        public string Name { get; private set; }
        public int MinLevel { get; private set; }
        public int Price { get; private set; }
        public int PackAmount { get; private set; }

        public BoosterInfo( string name )
        {
            Name = name;
        }

        public BoosterInfo Load( XmlNode node )
        {
            // Defaults apply when attributes are absent: minimum level 0, price 500, pack of 5.
            MinLevel = node.GetAttrValue("min_level", 0);
            Price = node.GetAttrValue("price", 500);
            PackAmount = node.GetAttrValue("pack_amount", 5);

            return this;
        }
    }

    public class LevelInfo: XmlNodeLoadable<LevelInfo>
    {
        /// <summary>
        /// Levels without director_name get this value, so FindLevelId with a director must pass
        /// the same value to match them.
        /// </summary>
        public const string DefaultDirector = "";
        
        public class IScores
        {
            public int Goal { get; private set; }

            public IScores(XmlNode node)
            {
                // Reads the goal child of the score element and falls back to 0.
                Goal = node.GetDirectNode("goal", 0);
            }

            public override string ToString()
            {
                return $"Goal: {Goal};";
            }
        }

        public class ICustomObjective
        {
            public string EventName { get; private set; }
            public int Count { get; private set; }

            public ICustomObjective(XmlNode node)
            {
                // Without a limits/custom element, EventName stays null and Count stays 0.
                if (node != null)
                {
                    EventName = node.GetDirectNode("event", "");
                    Count = node.GetDirectNode("count", 0);
                }
            }

            public override string ToString()
            {
                return $"EventName: {EventName}, Count: {Count}";
            }
        }

        public string SceneName { get; private set; }
        public string IntroScene { get; private set; }
        public string OutroScene { get; private set; }
        public string DirectorName { get; private set; }
        public string MenuTutor { get; private set; }
        public string MenuTutorOnce { get; private set; }

        public IScores Scores { get; private set; }

        public int TimeLimit { get; private set; }
        public int Guests { get; private set; }
        public ICustomObjective Custom { get; private set; }
        
        public bool NoExpire { get; private set; }
        public bool NoTrash { get; private set; }
        public bool NoBanished { get; private set; }
        
        public LevelInfo() { }
        
        public LevelInfo Load(XmlNode node)
        {         
            SceneName = node.GetNotEmptyStringAttr( "scene_name" );
            DirectorName = node.GetAttrValue("director_name", DefaultDirector);
            // Optional scenes and tutors default to null rather than empty.
            IntroScene = node.GetAttrValue("intro", (string)null);
            OutroScene = node.GetAttrValue("outro", (string)null);
            MenuTutor = node.GetAttrValue("menu_tutor", (string)null);
           	MenuTutorOnce = node.GetAttrValue("menu_tutor_once", (string)null);

            // Scores and Custom are always created, even when their elements are missing.
            Scores = new IScores( node.SelectSingleNode( "score" ) );

            TimeLimit = node.GetDirectNode( "time_limit", 0 );
            Guests = node.GetDirectNode( "guests", 0);
            Custom = new ICustomObjective( node.SelectSingleNode( "limits/custom" ) );
            
            // These flags depend only on whether the element exists; its content is ignored.
            NoExpire = node.SelectSingleNode( "limits/no_expire" ) != null;
            NoTrash = node.SelectSingleNode( "limits/no_trash" ) != null;
            NoBanished = node.SelectSingleNode( "limits/no_banished" ) != null;
            return this;
        }

        public override string ToString ()
        {
            return $"LevelInfo:\n\tScene name : {SceneName};\n\tScores: {Scores};\n" +
                   $"\tTime : {TimeLimit};\n\tGuests : {Guests};\n" +
                   $"\tCustom: {Custom};\n" +
                   $"\tNoExpire: {NoExpire};\n\tNoTrash: {NoTrash}\n\tNoBanished: {NoBanished}\n" +
                   $"\tDirector name: {DirectorName}\n";
        }

    }

    public class ChapterInfo: XmlNodeLoadable<ChapterInfo>
    {
        public List<LevelInfo> Levels;
        /// <summary>
        /// The order of rewards matters, because CheckReward flags a reward as last by its
        /// position.
        /// </summary>
        public List<RewardInfo> Rewards;
        public string Name { get; private set; }

        public ChapterInfo() { }
        
        public ChapterInfo Load(XmlNode node)
        {
            Name = node.GetAttrValue( "name", "" );
            // The factory ignores the index; each entry is filled by its own Load.
            Levels = node.LoadNodeList( "levels", "level", ind => new LevelInfo() );
            Rewards = node.LoadNodeList( "rewards", "reward", ind => new RewardInfo() );

            return this;
        }
    }

    public class LocationInfo : XmlNodeLoadable<LocationInfo>
    {
        public string Name { get; private set; }
        public List<ChapterInfo> Chapters { get; private set; }

        public LocationInfo() { }

        public LocationInfo Load(XmlNode node)
        {
            Name = node.GetAttrValue("name", "");
            Chapters = node.LoadNodeList("chapters", "chapter", ind => new ChapterInfo());

            return this;
        }

    }

    /// <summary>
    /// All loading happens in the constructor; Load only returns the instance unchanged.
    /// </summary>
    public class ConfsHolder: XmlNodeLoadable<ConfsHolder>
    {
        public List<LocationInfo> Locations { get; private set; }
        public Dictionary<string, BoosterInfo> Boosters { get; private set; }
        public Dictionary<string, LocksInfo> Locks { get; private set; }

        public ConfsHolder(XmlNode node)
        {
            Locations = node.LoadNodeList("locations", "location", ind => new LocationInfo());
            // Entries are keyed by name, and each key is also passed to the constructor.
            Boosters = node.LoadNodeDict("boosters", "booster", name => new BoosterInfo( name ));
            Locks = node.LoadNodeDict("locks", "lock", name => new LocksInfo( name ));
        }
        
        public ConfsHolder Load (XmlNode node)
        {
            return this;
        }

        public static ConfsHolder CreateFromAssets()
        {
            // A missing asset throws at once, so no holder exists without configuration.
            var doc = XmlUtils.XmlUtils.LoadXmlDocumentFromAssets("Configs/Confs");
            if (doc == null)
                throw new Exception("ConfsHolder. Can't load assets defs!");
            // Parsing starts from the root element of the document.
            return new ConfsHolder(doc.SelectSingleNode("root"));
        }
    }

}
