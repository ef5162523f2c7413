/*
 * Canvas and scroll margins. Because they are const fields, their values are copied into callers
 * at build time, so a change requires rebuilding dependent assemblies.
 */
namespace LbxViewBase.Wpf.Models;

public static class LbxViewParameter
{
    public const int TopLeftMargin = 64;
    public const int BottomRightMargin = 48;
    public const int ScrollMargin = 24;
}
