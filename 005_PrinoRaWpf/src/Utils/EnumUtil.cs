namespace PrinoRa.Wpf.Utils;

public static class EnumUtil
{
    private static bool IsDefined<T>(int n) where T : System.Enum => Enum.IsDefined(typeof(T), n);

    /// <summary>
    /// An undefined value returns default, which is the zero value and may not be a named member.
    /// Enum.IsDefined treats flag combinations as undefined.
    /// </summary>
    public static T ToEnumOrZero<T>(int n) where T : System.Enum => IsDefined<T>(n) ? (T)(object)n : default!;
    public static T? ToEnumOrNull<T>(int? n) where T : struct, System.Enum => n.HasValue && IsDefined<T>(n.Value) ? (T)(object)n.Value : null;
    /// <summary>
    /// Unlike the int overloads, TryParse also accepts numeric strings and comma-joined names, even
    /// when the value is not defined.
    /// </summary>
    public static T ToEnumOrZero<T>(this string s) where T : struct, System.Enum => Enum.TryParse<T>(s, out var val) ? val : default;
    public static T[] GetValues<T>() where T : System.Enum => (T[])Enum.GetValues(typeof(T));
}
