// Stand-in for Prism 8's Prism.Common.ParametersBase (Prism is not served by the package
// registry): the key/value list behind DialogParameters and NavigationParameters.
using System.Collections;

namespace Prism.Common
{
    /// <summary>
    /// An ordered list of named values, filled by Add or a collection initialiser. A key that is
    /// missing reads as null (indexer) or the type's default (GetValue).
    /// </summary>
    public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new();

        public object this[string key] =>
            _entries.FirstOrDefault(e => string.Equals(e.Key, key, StringComparison.Ordinal)).Value;

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(e => string.Equals(e.Key, key, StringComparison.Ordinal));

        public T GetValue<T>(string key)
        {
            return TryGetValue(key, out T value) ? value : default;
        }

        /// <summary>
        /// Finds the key and converts its value to T: as it is when it already is a T, else
        /// converted (enums from their names or numbers, numbers and strings between kinds). False
        /// when the key is missing or the value cannot be converted.
        /// </summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            value = default;
            foreach (var entry in _entries.Where(e => string.Equals(e.Key, key, StringComparison.Ordinal)))
            {
                if (entry.Value is T typed)
                {
                    value = typed;
                    return true;
                }
                if (entry.Value == null)
                {
                    return !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
                }
                var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                try
                {
                    if (target.IsEnum)
                    {
                        value = (T)(entry.Value is string name ? Enum.Parse(target, name) : Enum.ToObject(target, entry.Value));
                    }
                    else
                    {
                        value = (T)Convert.ChangeType(entry.Value, target);
                    }
                    return true;
                }
                catch (Exception e) when (e is InvalidCastException or FormatException or ArgumentException or OverflowException)
                {
                    return false;
                }
            }
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
