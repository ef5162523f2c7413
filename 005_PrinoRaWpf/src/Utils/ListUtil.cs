/*
 * Holds LINQ helpers for lists and dictionaries.
 */
namespace PrinoRa.Wpf.Utils;

public static class ListUtil
{
    public static T? GetDistinctValueOrNull<T>(this IEnumerable<T> list) where T : struct
    {
        var distinctParameters = list.Distinct();
        // The result is the single shared value only when every element is equal. An empty or
        // mixed sequence gives null.
        if (distinctParameters.Count() == 1)
            return distinctParameters.FirstOrDefault();

        return null;
    }

    public static string? GetDistinctValueOrNull(this IEnumerable<string?> list)
    {
        var distinctParameters = list.Distinct();
        if (distinctParameters.Count() == 1)
            return distinctParameters.FirstOrDefault();

        return null;
    }

    /// <summary>
    /// Gives the position of the first element matching pred, or -1 if none match. First stops the
    /// lazy query at the first match.
    /// </summary>
    public static int FindIndex<T>(this IEnumerable<T> list, Func<T, bool> pred) =>
        list
            .Select((e, i) => (element: e, index: i))
            .Where(x => pred(x.element))
            .Select(x => x.index)
            .DefaultIfEmpty(-1)
            .First();
    
    public static T? Get<T>(this IList<T?> list, int index, T? defValue = default)
    {
        // An out-of-range index gives defValue instead of throwing. A null stored at a valid index
        // is returned as it is.
        if (index < 0 || index >= list.Count)
            return defValue;
        return list[index];
    }

    public static TValue? Get<TKey, TValue>(
        this IDictionary<TKey, TValue?> list,
        TKey key,
        TValue? defValue = default)
    where TKey : notnull where TValue : notnull
    {
        // A missing key gives defValue, while a present key whose value is null returns null.
        if (!list.TryGetValue(key, out var e))
            return defValue;
        return e;
    }
}
