/*
 * Compares two paths by file name only, ignoring folders, using case-sensitive ordinal equality.
 */
using System.IO;

namespace LbxViewBase.Wpf.Util;

public static class FilePathUtil
{
    public static bool IsSameFileName(this string sourcePath, string targetPath)
    {
        return Path.GetFileName(sourcePath) == Path.GetFileName(targetPath);
    }
}
