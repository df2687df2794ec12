// Stand-in for DevToDev's event parameters (DevToDev.Data): plain holders that tests read back. A
// progression keeps only its completion flag and the boosters spent; duration and earnings are dropped.
using System.Collections.Generic;

namespace DevToDev.Data
{
    public class CustomEventParams
    {
        public readonly Dictionary<string, object> Params = new Dictionary<string, object>();

        public void AddParam(string key, string value) => Params[key] = value;
        public void AddParam(string key, int value) => Params[key] = value;
        public void AddParam(string key, long value) => Params[key] = value;
        public void AddParam(string key, double value) => Params[key] = value;
    }

    public class LocationEventParams
    {
        public bool SuccessfulCompletion { get; private set; }
        public Dictionary<string, int> Spent { get; private set; }

        public void SetSuccessfulCompletion(bool value) => SuccessfulCompletion = value;
        public void SetDuration(int value) { }
        public void SetSpent(Dictionary<string, int> value) => Spent = value;
        public void SetEarned(Dictionary<string, int> value) { }
    }
}
