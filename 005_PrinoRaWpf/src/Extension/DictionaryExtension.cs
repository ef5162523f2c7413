/*
 * Adds entries from other dictionaries into one dictionary without overwriting keys that are
 * already present.
 */
using System.Collections.Generic;

namespace PrinoRa.Wpf.Extension
{
    static public class DictionaryExtension
    {
        static public void Merge<TKey, TValue>(this IDictionary<TKey, TValue> origin, params IDictionary<TKey, TValue>[] dics)
        {
            foreach (var item in dics)
            {
                foreach (var pair in item)
                {
                    // The first value wins: origin {a:1} merged with {a:2,b:3} and then {b:4}
                    // gives {a:1,b:3}.
                    if (!origin.ContainsKey(pair.Key))
                    {
                        origin[pair.Key] = pair.Value;
                    }
                }
            }
        }
    }
}
