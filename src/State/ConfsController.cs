/*
 * Answers lookups over the configuration tree held in the state object, which Init prepares. The
 * Find methods walk from location to chapter to level by index and return null when any index is
 * out of range. GetLevelNumber turns a location, chapter and level into one running number across
 * the game. FindLevelId goes the other way, from a scene name to a LevelId carrying that number.
 * Booster and lock settings come straight from dictionaries keyed by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvbeRo.State.Common;
using EvbeRo.Utils;
using Object = UnityEngine.Object;

namespace EvbeRo.State
{
    public class ConfsController : StateController<ConfsController>
    {
        private Confs.State _state = new Confs.State();

        public ConfsController(GameState owner) : base(owner) {}

        /// <summary>
        /// Init must run before any lookup, because every method reads _state.Confs.
        /// </summary>
        public override void Init()
        {
            _state.Init();
        }

        /// <summary>
        /// A negative or too-large location index gives null instead of throwing.
        /// </summary>
        public LocationInfo FindLocationInfo(LevelId level)
        {
            LocationInfo info = null;
            var location = level.Location;
            if (location >= 0 && location < _state.Confs.Locations.Count)
            {
                info = _state.Confs.Locations[location];
            }
            return info;
        }

        public ChapterInfo FindChapterInfo(LevelId level)
        {
            LocationInfo location = null;
            var locationIndex = level.Location;
            // Each level of the tree is bounds-checked, so a bad location or chapter gives null.
            if (locationIndex >= 0 && locationIndex < _state.Confs.Locations.Count)
            {
                location = _state.Confs.Locations[locationIndex];
            }

            if (location == null)
            {
                return null;
            }

            ChapterInfo info = null;
            var index = level.Chapter;
            if (index >= 0 && index < location.Chapters.Count)
            {
                info = location.Chapters[index];
            }
            return info;
        }
        
        public ChapterInfo FindChapterInfo(LocationInfo locationInfo, int chapterIndex)
        {
			if (locationInfo == null)
			{
				return null;
			}
			
			ChapterInfo info = null;
			if (chapterIndex >= 0 && chapterIndex < locationInfo.Chapters.Count)
			{
				info = locationInfo.Chapters[chapterIndex];
			}
			return info;
		}

        /// <summary>
        /// Unlike the other LevelId lookups, this one also accepts a null id and returns null for
        /// it.
        /// </summary>
        public LevelInfo FindLevelInfo(LevelId level)
        {
            if (level == null)
            {
                return null;
            }

            LocationInfo locationInfo = null;
            var locationIndex = level.Location;
            if (locationIndex >= 0 && locationIndex < _state.Confs.Locations.Count)
            {
                locationInfo = _state.Confs.Locations[locationIndex];
            }
            if (locationInfo == null)
            {
                return null;
            }

            ChapterInfo chapterInfo = null;
            var chapterIndex = level.Chapter;
            if (chapterIndex >= 0 && chapterIndex < locationInfo.Chapters.Count)
            {
                chapterInfo = locationInfo.Chapters[chapterIndex];
            }
            if (chapterInfo == null)
            {
                return null;
            }

            LevelInfo levelInfo = null;
            var levelIndex = level.Level;
			if (levelIndex >= 0 && levelIndex < chapterInfo.Levels.Count)
            {
                levelInfo = chapterInfo.Levels[levelIndex];
            }
            return levelInfo;
        }
        
        public LevelInfo FindLevelInfo(ChapterInfo chapterInfo, int levelIndex)
        {
            if (chapterInfo == null)
            {
                return null;
            }
            LevelInfo levelInfo = null;
            if (levelIndex >= 0 && levelIndex < chapterInfo.Levels.Count)
            {
                levelInfo = chapterInfo.Levels[levelIndex];
            }
            return levelInfo;
        }

        public LevelId GetLastLevel ()
        {
            // An empty location or chapter list makes the index -1, and the list indexer then
            // throws.
            var lastLocation = _state.Confs.Locations[_state.Confs.Locations.Count - 1];
            var lastChapter = lastLocation.Chapters[lastLocation.Chapters.Count - 1];

            // InnerLevel and TotalLevel start at 0 and are filled once the running number is
            // known. For example, with one location whose chapters hold 10, 12 and 8 levels, the
            // last id is (0, 2, 7) and gets 10 + 12 + 7 = 29.
            var li = new LevelId(_state.Confs.Locations.Count - 1, lastLocation.Chapters.Count - 1,
                lastChapter.Levels.Count - 1, 0, 0);

            var total = StateController<ConfsController>.Instance.GetLevelNumber(li);
            li.InnerLevel = total;
            li.TotalLevel = total;

            return li;
        }

        /// <summary>
        /// Adds up the level counts of every chapter before the target one, then adds the target's
        /// level index. The result is zero-based: with chapters of 10 and 12 levels, (0, 1, 3)
        /// gives 10 + 3 = 13. If no chapter matches, the total level count is returned.
        /// </summary>
        public int GetLevelNumber(LevelId level)
        {
            int levelNum = 0;

            var locations = _state.Confs.Locations;
            for (var locationNum = 0; locationNum < locations.Count; locationNum++)
            {
                var location = locations[locationNum];
                for (var chapterNum = 0; chapterNum < location.Chapters.Count; chapterNum++)
                {
                    // Chapters that come later are never counted, because the method returns as
                    // soon as the target chapter is reached.
                    if(locationNum == level.Location && chapterNum == level.Chapter)
                    {
                        levelNum += level.Level;
                        return levelNum;
                    }
                    levelNum += location.Chapters[chapterNum].Levels.Count;
                }
            }
            
            return levelNum;
        }

        /// <summary>
        /// The first level whose scene name matches wins, in the order of location, chapter, then
        /// level.
        /// </summary>
        public LevelId FindLevelId(string sceneName)
        {
            for (var locationNum = 0; locationNum < _state.Confs.Locations.Count; locationNum++)
            {
                var location = _state.Confs.Locations[locationNum];
                for (var chapterNum = 0; chapterNum < location.Chapters.Count; chapterNum++)
                {
                    var chapter = location.Chapters[chapterNum];
                    for (var levelNum = 0; levelNum < chapter.Levels.Count; levelNum++)
                    {
                        if (chapter.Levels[levelNum].SceneName == sceneName)
                        {
                            var li = new LevelId(locationNum, chapterNum, levelNum, 0, 0);

                            var total = StateController<ConfsController>.Instance.GetLevelNumber(li);
                            li.InnerLevel = total;
                            li.TotalLevel = total;

                            return li;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Both names must match exactly, so a null DirectorName and an empty one count as
        /// different.
        /// </summary>
        public LevelId FindLevelId(string sceneName, string directorName)
        {
            for (var locationNum = 0; locationNum < _state.Confs.Locations.Count; locationNum++)
            {
                var location = _state.Confs.Locations[locationNum];
                for (var chapterNum = 0; chapterNum < location.Chapters.Count; chapterNum++)
                {
                    var chapter = location.Chapters[chapterNum];
                    for (var levelNum = 0; levelNum < chapter.Levels.Count; levelNum++)
                    {
                        var level = chapter.Levels[levelNum];
                        if (level.SceneName == sceneName && level.DirectorName == directorName)
                        {
                            var li = new LevelId(locationNum, chapterNum, levelNum, 0, 0);

                            var total = StateController<ConfsController>.Instance.GetLevelNumber(li);
                            li.InnerLevel = total;
                            li.TotalLevel = total;

                            return li;
                        }
                    }
                }
            }

            return null;
        }

        public List<LocationInfo> GetLocations()
        {
            return _state.Confs.Locations;
        }

        public BoosterInfo GetBoosterInfo ( BoosterName booster )
        {
            // The dictionary indexer throws KeyNotFoundException when a booster has no
            // configuration entry.
            return _state.Confs.Boosters[booster.ToString()];
        }

        public LocksInfo GetLockInfo(string id)
        {
            // A missing lock id throws KeyNotFoundException rather than returning null.
            return _state.Confs.Locks[id];
        }
    }
}
