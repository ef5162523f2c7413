/*
 * Lets the user drag one item, or the whole selection, within a ListBox and reports the drop as a
 * request to a bound command. A left press on an item container records that container and the
 * press point. The first preview mouse move beyond the system drag distance clears both, packs the
 * items into a DataObject, shows a ghost and runs the blocking DragDrop.DoDragDrop. DragOver and
 * Drop both rebuild the request from the pointer through CreateRequest and ask the command's
 * CanExecute. DragOver also redraws the insertion line and moves the ghost, while Drop runs
 * Execute, and both adorners are removed once DoDragDrop returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using LbxViewBase.Wpf.Models;
using Microsoft.Xaml.Behaviors;
using PrinoRa.Wpf.Resources.Adorners;
using Point = System.Windows.Point;

namespace PrinoRa.Wpf.Behaviors;

/// <summary>
/// Reorders the items of a ListBox by drag and drop. The drop runs ReorderCommand with a
/// <see cref="ListReorderRequest"/>; an insertion line marks the drop position and a ghost of the
/// dragged items follows the mouse. Items that offer an external payload can also be dropped
/// outside the list (format <see cref="LbxDragDataFormats.FavoriteObjects"/>).
/// </summary>
public class ListReorderDragBehavior : Behavior<ListBox>
{
    /// <summary>
    /// Private key for the dragged list; CreateRequest yields nothing for drags that lack it, so
    /// drags from other sources are refused.
    /// </summary>
    private const string ReorderDataFormat = "PrinoRa.Wpf.ListReorderItems";

    public static readonly DependencyProperty ReorderCommandProperty =
        DependencyProperty.Register(
            nameof(ReorderCommand),
            typeof(ICommand),
            typeof(ListReorderDragBehavior),
            new PropertyMetadata(null));

    public ICommand ReorderCommand
    {
        get => (ICommand)GetValue(ReorderCommandProperty);
        set => SetValue(ReorderCommandProperty, value);
    }

    /// <summary>
    /// Vertical draws the line beside an item (items laid out across), Horizontal above or below it.
    /// </summary>
    public static readonly DependencyProperty OrientationProperty =
        DependencyProperty.Register(
            nameof(Orientation),
            typeof(InsertionOrientation),
            typeof(ListReorderDragBehavior),
            new PropertyMetadata(InsertionOrientation.Horizontal));

    public InsertionOrientation Orientation
    {
        get => (InsertionOrientation)GetValue(OrientationProperty);
        set => SetValue(OrientationProperty, value);
    }

    /// <summary>
    /// Where a drop would go: before (IsAbove) or after the item it is drawn on. IsEdge marks the
    /// first and the last position of the list.
    /// </summary>
    internal sealed class InsertInfo
    {
        public int DropIndex { get; init; }
        public bool IsAbove { get; init; }
        public bool IsEdge { get; init; }
    }

    /// <summary>
    /// Set only when the press hit an item container, and both are cleared together when a drag
    /// starts, so one press starts at most one drag.
    /// </summary>
    private Point? _dragStartPoint;
    private ListBoxItem _pressedItem;
    private InsertionAdorner _insertionAdorner;
    private DragGhostAdorner _ghostAdorner;

    protected override void OnAttached()
    {
        base.OnAttached();
        // Without AllowDrop the ListBox would raise no DragOver or Drop events.
        AssociatedObject.AllowDrop = true;
        AssociatedObject.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
        AssociatedObject.PreviewMouseMove += OnPreviewMouseMove;
        AssociatedObject.DragOver += OnDragOver;
        AssociatedObject.DragLeave += OnDragLeave;
        AssociatedObject.Drop += OnDrop;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
        AssociatedObject.PreviewMouseMove -= OnPreviewMouseMove;
        AssociatedObject.DragOver -= OnDragOver;
        AssociatedObject.DragLeave -= OnDragLeave;
        AssociatedObject.Drop -= OnDrop;
        base.OnDetaching();
    }

    private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // The tunneling event sees the press before the item's own handling; a press outside any
        // item leaves the start point null, so no drag follows.
        _pressedItem = FindItemContainer(e.OriginalSource as DependencyObject);
        _dragStartPoint = _pressedItem is null ? null : e.GetPosition(AssociatedObject);
    }

    private void OnPreviewMouseMove(object sender, MouseEventArgs e)
    {
        if (_dragStartPoint is not Point start || _pressedItem is null || e.LeftButton != MouseButtonState.Pressed)
        {
            return;
        }

        var diff = e.GetPosition(AssociatedObject) - start;
        // A drag starts once either axis reaches its threshold, e.g. moving 10 px sideways with no
        // vertical movement.
        if (System.Math.Abs(diff.X) < SystemParameters.MinimumHorizontalDragDistance
            && System.Math.Abs(diff.Y) < SystemParameters.MinimumVerticalDragDistance)
        {
            return;
        }

        // Both fields are cleared before the drag so later moves do not start a second one, even
        // when the drag is refused below.
        var pressedItem = _pressedItem;
        _dragStartPoint = null;
        _pressedItem = null;

        // A press on a selected item drags the whole selection in list order; otherwise only the
        // pressed item.
        var pressedData = AssociatedObject.ItemContainerGenerator.ItemFromContainer(pressedItem);
        // Filtering Items by SelectedItems keeps list order rather than the order of selecting,
        // e.g. selecting item 4 then item 1 drags [1, 4].
        var draggedItems = pressedItem.IsSelected
            ? AssociatedObject.Items.Cast<object>().Where(AssociatedObject.SelectedItems.Contains).ToList()
            : new List<object> { pressedData };
        // One suppressed item cancels the drag for all of them.
        if (draggedItems.OfType<IDragSuppressible>().Any(static item => item.IsDragSuppressed))
        {
            return;
        }

        var data = new DataObject();
        data.SetData(ReorderDataFormat, draggedItems);
        // Items that return null add nothing; the external format is set only when at least one
        // payload remains.
        var payloads = draggedItems.OfType<IExternalDragPayloadProvider>()
            .Select(static item => item.GetExternalDragPayload())
            .Where(static bytes => bytes != null)
            .ToList();
        if (payloads.Count > 0)
        {
            data.SetData(LbxDragDataFormats.FavoriteObjects, payloads);
        }

        ShowGhost(draggedItems, e.GetPosition(AssociatedObject));
        try
        {
            // DoDragDrop returns only when the drop ends or is cancelled; the finally block clears
            // the ghost and the line on every exit.
            DragDrop.DoDragDrop(AssociatedObject, data, DragDropEffects.Move | DragDropEffects.Copy);
        }
        finally
        {
            RemoveAdorners();
        }
    }

    private void OnDragOver(object sender, DragEventArgs e)
    {
        var request = CreateRequest(e, out var insertInfo, out var target);
        // With no command bound, nothing can be dropped.
        var canDrop = request is not null && (ReorderCommand?.CanExecute(request) ?? false);
        e.Effects = canDrop ? DragDropEffects.Move : DragDropEffects.None;
        e.Handled = true;

        var position = e.GetPosition(AssociatedObject);
        _ghostAdorner?.SetPosition(position.X, position.Y);

        // The line is rebuilt on each DragOver, so at most one exists, and it vanishes while the
        // drop is not allowed.
        RemoveInsertionAdorner();
        if (canDrop && target is not null)
        {
            _insertionAdorner = new InsertionAdorner(target, insertInfo, Orientation);
            // If the target has no adorner layer, the line is not shown; removing it later then
            // finds no layer and does nothing.
            AdornerLayer.GetAdornerLayer(target)?.Add(_insertionAdorner);
        }
    }

    private void OnDragLeave(object sender, DragEventArgs e)
    {
        RemoveInsertionAdorner();
    }

    private void OnDrop(object sender, DragEventArgs e)
    {
        // The request is rebuilt from the drop point rather than taken from the last DragOver.
        var request = CreateRequest(e, out _, out _);
        RemoveInsertionAdorner();
        if (request is not null && (ReorderCommand?.CanExecute(request) ?? false))
        {
            ReorderCommand.Execute(request);
            e.Handled = true;
        }
    }

    /// <summary>
    /// Null when the drag did not come from this kind of list or the list is empty. Over empty
    /// space the drop goes to the end of the list.
    /// </summary>
    private ListReorderRequest CreateRequest(DragEventArgs e, out InsertInfo insertInfo, out ListBoxItem target)
    {
        insertInfo = null;
        target = null;
        // The format check makes a foreign drag yield null; an empty list has no item to place the
        // line on.
        if (e.Data.GetData(ReorderDataFormat) is not List<object> draggedItems || AssociatedObject.Items.Count == 0)
        {
            return null;
        }

        var count = AssociatedObject.Items.Count;
        target = FindItemContainer(e.OriginalSource as DependencyObject);
        bool isAbove;
        int index;
        // With no item under the pointer, the drop goes after the last item, giving dropIndex ==
        // count. ContainerFromIndex returns null when that container is not generated; then no
        // line is drawn, while the request stays valid.
        if (target is null)
        {
            index = count - 1;
            target = AssociatedObject.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
            isAbove = false;
        }
        else
        {
            index = AssociatedObject.ItemContainerGenerator.IndexFromContainer(target);
            var point = e.GetPosition(target);
            // The pointer picks a half of the item: with Horizontal and a 40 px item, Y = 15 puts
            // the drop before it (index) and Y = 25 after it (index + 1). For index 4 in a 5-item
            // list, the lower half gives 5, an edge.
            isAbove = Orientation == InsertionOrientation.Vertical
                ? point.X < target.ActualWidth / 2
                : point.Y < target.ActualHeight / 2;
        }

        var dropIndex = isAbove ? index : index + 1;
        insertInfo = new InsertInfo
        {
            DropIndex = dropIndex,
            IsAbove = isAbove,
            IsEdge = dropIndex == 0 || dropIndex == count,
        };
        return new ListReorderRequest { DropIndex = dropIndex, DraggedItems = draggedItems };
    }

    /// <summary>
    /// Count covers all dragged items, but previews exist only for items whose container is
    /// generated; each is a VisualBrush of its container at its current size.
    /// </summary>
    private void ShowGhost(IReadOnlyCollection<object> draggedItems, Point position)
    {
        var ghost = new DragGhostViewModel { Count = draggedItems.Count };
        foreach (var item in draggedItems)
        {
            if (AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) is ListBoxItem container)
            {
                ghost.PreviewItems.Add(new GhostPreviewItem
                {
                    ThumbnailBrush = new VisualBrush(container),
                    Width = container.ActualWidth,
                    Height = container.ActualHeight,
                });
            }
        }

        var layer = AdornerLayer.GetAdornerLayer(AssociatedObject);
        // Without a layer no ghost is made, so _ghostAdorner stays null and the ghost moves in
        // OnDragOver are skipped.
        if (layer is null)
        {
            return;
        }
        _ghostAdorner = new DragGhostAdorner(AssociatedObject, new ContentControl { Content = ghost });
        layer.Add(_ghostAdorner);
        _ghostAdorner.SetPosition(position.X, position.Y);
    }

    private void RemoveInsertionAdorner()
    {
        if (_insertionAdorner is not null)
        {
            // The line sits on an item's layer, so the layer is looked up from its adorned element
            // rather than from the ListBox.
            AdornerLayer.GetAdornerLayer(_insertionAdorner.AdornedElement)?.Remove(_insertionAdorner);
            _insertionAdorner = null;
        }
    }

    private void RemoveAdorners()
    {
        RemoveInsertionAdorner();
        if (_ghostAdorner is not null)
        {
            AdornerLayer.GetAdornerLayer(AssociatedObject)?.Remove(_ghostAdorner);
            _ghostAdorner = null;
        }
    }

    /// <summary>
    /// Walks up from the hit element to the nearest ListBoxItem, stopping at the ListBox itself, so
    /// hits on empty list space return null. Non-visual elements such as text runs have no visual
    /// parent, so their logical parent is used.
    /// </summary>
    private ListBoxItem FindItemContainer(DependencyObject source)
    {
        while (source is not null && source != AssociatedObject)
        {
            if (source is ListBoxItem item)
            {
                return item;
            }
            source = source is Visual ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
        }
        return null;
    }
}
