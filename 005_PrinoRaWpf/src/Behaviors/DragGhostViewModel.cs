/*
 * Holds the data for a drag preview: a count and an observable list of preview items, each with a
 * thumbnail brush and a size.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;

namespace PrinoRa.Wpf.Behaviors;

public class DragGhostViewModel
{
    public int Count { get; init; }
    public ObservableCollection<GhostPreviewItem> PreviewItems { get; } = [];
}

public class GhostPreviewItem
{
    public required Brush ThumbnailBrush { get; init; }
    public double Width { get; init; }
    public double Height { get; init; }
}
