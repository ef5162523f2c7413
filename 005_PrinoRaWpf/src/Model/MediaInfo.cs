/*
 * Holds one of two shapes of media selection: an existing Paper with its LabelColorCombination, or
 * a new media id with a ColorCombination plus flags saying whether the paper or the color is new.
 * Each constructor fills only its own set of properties, leaving the others null, 0 or false.
 */
using LibLbx;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Services;

namespace PrinoRa.Wpf.Model;

public class MediaInfo
{
    public Paper? ExistMedia { get; }

    public LabelColorCombination? ExistColor { get; }

    public int NewMediaId { get; }

    public ColorCombination? NewColor { get; }

    public bool IsNewMediaPaper { get; }

    public bool IsNewMediaColor { get; }
    
    public MediaInfo(Paper media, LabelColorCombination color)
    {
        ExistMedia = media;
        ExistColor = color;
    }

    public MediaInfo(int mediaId, ColorCombination color, bool isNewMediaPaper = false, bool isNewMediaColor = false)
    {
        NewMediaId = mediaId;
        NewColor = color;
        IsNewMediaPaper = isNewMediaPaper;
        IsNewMediaColor = isNewMediaColor;
    }
}
