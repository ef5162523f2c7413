/*
 * Wraps a string dictionary as one log entry and serializes it with Json.NET into a single JSON
 * object. CurrentLogController writes that JSON either as one line of the current log or as one
 * staged file.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace BfPlatformLib
{
    /**************************
     * ログデータクラス
     **************************/
    public class BfLog
    {
        private readonly Dictionary<string, string> _log = new Dictionary<string, string>();

        public BfLog()
        {
        }

        public BfLog(Dictionary<string, string> log)
        {
            for (int i = 0; i < log.Count; i++)
            {
                var item = log.ElementAt(i);
                _log.Add(item.Key, item.Value);
            }
        }

        public void Add(Dictionary<string, string> log)
        {
            for (int i = 0; i < log.Count; i++)
            {
                var item = log.ElementAt(i);
                // Dictionary.Add throws ArgumentException when the key is already in the entry,
                // here and in the single-pair overload.
                _log.Add(item.Key, item.Value);
            }
        }

        public void Add(string key, string value)
        {
            _log.Add(key, value);
        }

        public string ToJson() => JsonConvert.SerializeObject(_log);
    }
}
