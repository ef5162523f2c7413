/*
 * Decides cut-line support from the paper type: every type except the two die-cut types qualifies,
 * and a null paper never does.
 */
using LibLbx;

namespace PrinoRa.Wpf.Utils;

public static class PaperExtensions
{
    public static bool CanCutline(this Paper? paper)
    {
        return paper is not null && CanCutline(paper.Type);
    }

    public static bool CanCutline(PaperType paperType)
    {
        return paperType is not PaperType.DieCutTape and not PaperType.DieCutPaper;
    }
}
