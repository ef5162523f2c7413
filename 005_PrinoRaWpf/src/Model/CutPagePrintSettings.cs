/*
 * Holds a start index, an end index and the cut-page mode applied to that range.
 */
using LibLbx;

namespace PrinoRa.Wpf.Model;

public class CutPagePrintSettings(int startIndex, int endIndex, LbxPrintCutPageMode mode)
{
    public int StartIndex { get; } = startIndex;
    public int EndIndex { get; } = endIndex;
    public LbxPrintCutPageMode Mode { get; } = mode;
}
