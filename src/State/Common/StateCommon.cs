/*
 * Defines two XML-persisted value types shared by the state classes. LevelId locates a level by
 * location, chapter and level, and carries two further counters, inner and total. OffTimer
 * measures repeating intervals from a start time. It reads a clock from the TimeController
 * instance when that controller is available, and otherwise falls back to the system clock.
 * Callers usually poll Check, which counts how many whole intervals have passed and moves the
 * start time forward by that many, so the unfinished part of the current interval is kept.
 */
using System;
using EvbeRo.Utils;
using EvbeRo.Utils.XmlUtils;
using System.Xml;

namespace EvbeRo.State.Common
{
    /// <summary>
    /// Plain data holder whose five integer fields each map to one XML attribute of the same
    /// element.
    /// </summary>
    public class LevelId :
        XmlNodeSerializable<LevelId>,
        XmlNodeLoadable<LevelId>,
        XmlNodeSaveable<LevelId>,
        IComparable<LevelId>
    {
        protected int _location;
        protected int _chapter;
        protected int _level;
        protected int _innerLevel;
        protected int _totalLevel;

        public int Location
        {
            get { return this._location; }
            set { this._location = value; }
        }

        public int Chapter
        {
            get { return this._chapter; }
            set { this._chapter = value; }
        }

        public int Level
        {
            get { return this._level; }
            set { this._level = value; }
        }

        public int InnerLevel
        {
            get { return this._innerLevel; }
            set { this._innerLevel = value; }
        }

        public int TotalLevel
        {
            get { return this._totalLevel; }
            set { this._totalLevel = value; }
        }

        public LevelId() {}

        public LevelId(int location, int chapter, int level, int innerLevel, int totalLevel)
        {
            _location = location;
            _chapter = chapter;
            _level = level;
            _innerLevel = innerLevel;
            _totalLevel = totalLevel;
        }

        #region IComparable<LevelId> members

        /// <summary>
        /// Orders by location, then chapter, then level; InnerLevel and TotalLevel are ignored, so
        /// ids that differ only in those compare as 0. Example: (1,2,3) against (1,3,0) differs at
        /// chapter, 2 &lt; 3, so -1. other must not be null, because its properties are read
        /// directly.
        /// </summary>
        public int CompareTo(LevelId other)
        {
            if (this._location != other.Location)
                return (this._location < other.Location) ? -1 : 1;
            if (this._chapter != other.Chapter)
                return (this._chapter < other.Chapter) ? -1 : 1;
            if (this._level != other.Level)
                return (this._level < other.Level) ? -1 : 1;
            return 0;
        }

        #endregion

        #region XmlNodeLoadable<LevelId> members

        /// <summary>
        /// Overwrites all five fields and uses 0 for any missing attribute, then returns this so
        /// the caller can assign or chain the result.
        /// </summary>
        public LevelId Load(XmlNode node)
        {
            _location = node.GetAttrValue("location", 0);
            _chapter = node.GetAttrValue("chapter", 0);
            _level = node.GetAttrValue("level", 0);
            _innerLevel = node.GetAttrValue("inner_level", 0);
            _totalLevel = node.GetAttrValue("total_level", 0);

            return this;
        }

        #endregion

        #region XmlNodeSaveable<LevelId> members

        /// <summary>
        /// Writes the same attribute names that Load reads, so a saved element loads back to equal
        /// values.
        /// </summary>
        public void Save(XmlElement elem)
        {
            elem.AddAttrValue("location", _location);
            elem.AddAttrValue("chapter", _chapter);
            elem.AddAttrValue("level", _level);
            elem.AddAttrValue("inner_level", _innerLevel);
            elem.AddAttrValue("total_level", _totalLevel);
        }

        #endregion

        /// <summary>
        /// Short form without inner and total, e.g. location 1, chapter 2, level 3 gives "1-2-3".
        /// </summary>
        public string String()
        {
            return string.Format("{0}-{1}-{2}", _location, _chapter, _level);
        }

        public override string ToString()
        {
            return string.Format("Location - {0}, Chapter - {1}, level - {2}, inner - {3}, total - {4}", _location, _chapter, _level, _innerLevel, _totalLevel);
        }
    }

    public class OffTimer :
        XmlNodeSerializable<OffTimer>,
        XmlNodeLoadable<OffTimer>,
        XmlNodeSaveable<OffTimer>
    {
        public DateTime StartTime { get; private set; }
        public TimeDelta DeltaTime { get; private set; }

        public bool UseTimeZone { get; private set; }

        /// <summary>
        /// Zero delta with the start at the current UTC or interpolated time; the Zero property
        /// returns timers built this way.
        /// </summary>
        public OffTimer()
        {
            StartTime = CurrentTime;
            DeltaTime = TimeDelta.Zero;
        }

        public OffTimer(TimeDelta delta_time)
        {
            StartTime = CurrentTime;
            DeltaTime = delta_time;
        }

        public OffTimer(DateTime start_time, TimeDelta delta_time)
        {
            StartTime = start_time;
            DeltaTime = delta_time;
        }

        #region XmlNodeLoadable<OffTimer> members

        public OffTimer Load(XmlNode node)
        {
            // The current values act as defaults, so a missing attribute keeps what the
            // constructor set. UseTimeZone is not among the saved attributes and keeps its
            // in-memory value.
            StartTime = node.GetAttrValue("start_time", StartTime);
            DeltaTime = node.GetAttrValue("delta_time", DeltaTime);

            return this;
        }

        #endregion

        #region XmlNodeSaveable<OffTimer> members

        public void Save(XmlElement elem)
        {
            elem.AddAttrValue("start_time", StartTime);
            elem.AddAttrValue("delta_time", DeltaTime);
        }

        #endregion

        /// <summary>
        /// Restarts StartTime from the timer clock only when the existing delta is zero, as with a
        /// fresh Zero timer. A timer loaded with a non-zero delta keeps its saved start and only
        /// takes the new interval.
        /// </summary>
        public void PostInit(TimeDelta delta_time)
        {
            if (DeltaTime.IsZero)
                StartTime = CurrentTimerTime;
            DeltaTime = delta_time;
        }

        /// <summary>
        /// Overwrites start, interval and clock choice outright, with no zero-delta check.
        /// </summary>
        public void PostInit(DateTime start_time, TimeDelta delta_time, bool use_time_zone)
        {
            StartTime = start_time;
            DeltaTime = delta_time;
            UseTimeZone = use_time_zone;
        }

        /// <summary>
        /// Returns the number of whole intervals elapsed and advances StartTime by exactly that
        /// many. Example: start 10:00, delta 5 min, now 10:12 gives 10:05 &lt; 10:12 and 10:10 &lt;
        /// 10:12 but not 10:15, so StartTime becomes 10:10 and the result is 2. It returns 0 when
        /// the clock is not available or the delta is not positive; the positive check stops the
        /// loop from spinning on a zero step. The comparison is strict, so an interval ending
        /// exactly now is not counted yet.
        /// </summary>
        public int Check()
        {
            var cnt = 0;

            if (IsAvailable)
                if (DeltaTime.MsLong > 0)
                {
                    while (StartTime + DeltaTime.Span < CurrentTimerTime)
                    {
                        StartTime = StartTime + DeltaTime.Span;
                        cnt++;
                    }
                }
            return cnt;
        }

        public TimeDelta NextTickDelta
        {
            get
            {
                // Time left until the end of the current interval, measured on the same clock that
                // Check uses.
                return TimeDelta.FromSpan(StartTime + DeltaTime.Span - CurrentTimerTime);
            }
        }

        public void ResetToCurrent()
        {
            StartTime = CurrentTimerTime;
        }

        public void UpdateDelta(TimeDelta new_delta)
        {
            DeltaTime = new_delta;
        }

        public void IncreaseDelta(TimeDelta plus_delta)
        {
            DeltaTime += plus_delta;
        }

        /// <summary>
        /// True when a TimeController instance exists and reports either IsAvailable or
        /// IsUnavailable; without it Check counts nothing.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                var time         = StateController<TimeController>.Instance;
                return time != null && (time.IsAvailable || time.IsUnavailable);
            }
        }

        /// <summary>
        /// UseTimeZone chooses the controller's time-zone time (or DateTime.Now) over the UTC or
        /// interpolated time.
        /// </summary>
        public DateTime CurrentTimerTime
        {
            get
            {
                return UseTimeZone ? CurrentTimeZoneTime : CurrentTime;
            }
        }

        public static DateTime CurrentTime
        {
            get
            {
                var time         = StateController<TimeController>.Instance;
                // Uses the controller's interpolated time only while it is available, otherwise
                // DateTime.UtcNow.
                return time != null && time.IsAvailable ? time.InterpolatedTime : DateTime.UtcNow;
            }
        }

        public static DateTime CurrentTimeZoneTime
        {
            get
            {
                var time = StateController<TimeController>.Instance;
                // Falls back to the machine's local DateTime.Now when the controller is missing or
                // unavailable.
                return time != null && time.IsAvailable ? time.TimeZoneTime : DateTime.Now;
            }
        }

        public static OffTimer Zero
        {
            // Builds a new instance on every read, so fields initialised from Zero never share one
            // timer.
            get{ return new OffTimer(); }
        }

        public bool IsTicking
        {
            // True until StartTime plus DeltaTime has passed. It compares against CurrentTimerTime,
            // the same clock StartTime is set from.
            get { return StartTime.ConvertToUnixTimestamp() + DeltaTime.Sec > CurrentTimerTime.ConvertToUnixTimestamp(); }
        }
    }
}
