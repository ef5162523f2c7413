/*
 * Keeps a reset button's enabled state in step with a DefaultSettingBase data context, and passes
 * mouse-wheel scrolling from an inner DataGrid to an enclosing ScrollViewer. When the data context
 * changes, the control subscribes to the settings object, its Items collection and each item, and
 * all of these paths end in UpdateResetButtonState. Font-size combo boxes push their text to the
 * binding source on Enter or on a drop-down pick, then reload it from the source. Losing focus
 * only reloads it, so uncommitted text is dropped.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static PrinoRa.Wpf.Models.DefaultSettings;

namespace PrinoRa.Wpf.Resources.Controls;

/// <summary>
/// DefaultObjectPanel.xaml の相互作用ロジック
/// </summary>
public partial class DefaultObjectPanel : UserControl
{
    public DefaultObjectPanel()
    {
        InitializeComponent();

        // All wiring to the settings object starts from this event, not from the constructor.
        DataContextChanged += OnDataContextChanged;
    }

    #region いろいろ
    private void OnDataContextChanged(
        object sender,
        DependencyPropertyChangedEventArgs e)
    {
        // A new context that is null or not a DefaultSettingBase returns early, so the reset
        // button keeps whatever IsEnabled it already had.
        if (e.NewValue
            is not DefaultSettingBase settings)
        {
            return;
        }

        settings.PropertyChanged += OnVmPropertyChanged;

        // Subscribing to the collection and to every current item lets both added rows and value
        // edits re-evaluate the reset button.
        SubscribeItems(settings.Items);

        UpdateResetButtonState();
    }

    private void OnVmPropertyChanged(
        object? sender,
        PropertyChangedEventArgs e)
    {
        // When the Items property itself is replaced, the new collection is subscribed; any other
        // property change only refreshes the button.
        if (e.PropertyName == nameof(DefaultSettingBase.Items)
            && DataContext is DefaultSettingBase settings)
        {
            SubscribeItems(settings.Items);
        }

        UpdateResetButtonState();
    }

    private void SubscribeItems(ObservableCollection<DefaultSettingItem> items)
    {
        items.CollectionChanged += OnItemsCollectionChanged;

        foreach (var item in items)
        {
            item.PropertyChanged += OnItemValueChanged;
        }
    }

    private void OnItemsCollectionChanged(
        object? sender,
        NotifyCollectionChangedEventArgs e)
    {
        // Only added items are subscribed; for a Reset action NewItems is null, so the handler
        // just refreshes the button.
        if (e.NewItems is not null)
        {
            foreach (var item in e.NewItems.Cast<DefaultSettingItem>())
            {
                item.PropertyChanged += OnItemValueChanged;
            }
        }

        UpdateResetButtonState();
    }

    private void OnItemValueChanged(
        object? sender,
        PropertyChangedEventArgs e)
    {
        // Only notifications for Value count; any other item property name is ignored.
        if (e.PropertyName != nameof(DefaultSettingItem.Value))
        {
            return;
        }

        UpdateResetButtonState();
    }

    private void UpdateResetButtonState()
    {
        // Enabled only when the settings report IsDeferentFromInitialValue; a missing or
        // non-settings DataContext yields false and disables the button.
        ResetButton.IsEnabled =
            (DataContext as DefaultSettingBase)
            ?.IsDeferentFromInitialValue
            ?? false;
    }
    #endregion

    private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (sender is not DataGrid dataGrid)
        {
            return;
        }

        // While any combo box inside the grid has its drop-down open, the wheel event is left
        // alone so the open list receives it.
        if (IsComboBoxDropDownOpen(dataGrid))
        {
            return;
        }

        // If the grid's own viewer can still move in the wheel's direction, it keeps the event.
        // Example: Delta -120 (down) with VerticalOffset 10 and ScrollableHeight 40 returns here;
        // at offset 40 the event goes outward.
        if (dataGrid.Template.FindName("DG_ScrollViewer", dataGrid)
                is ScrollViewer innerScrollViewer
            && (e.Delta < 0
                ? innerScrollViewer.VerticalOffset
                    < innerScrollViewer.ScrollableHeight
                : innerScrollViewer.VerticalOffset > 0))
        {
            return;
        }

        // Walks up the visual tree to the nearest ScrollViewer ancestor; with none, the event is
        // left unhandled.
        var parent = VisualTreeHelper.GetParent(dataGrid);
        while (parent != null && parent is not ScrollViewer)
        {
            parent = VisualTreeHelper.GetParent(parent);
        }

        if (parent is not ScrollViewer outerScrollViewer)
        {
            return;
        }

        // The original is marked handled and a fresh MouseWheel event with the same delta is
        // raised on the outer viewer, so the page scrolls instead.
        e.Handled = true;

        var eventArg = new MouseWheelEventArgs(
            e.MouseDevice,
            e.Timestamp,
            e.Delta)
        {
            RoutedEvent = Mouse.MouseWheelEvent,
            Source = dataGrid
        };

        outerScrollViewer.RaiseEvent(eventArg);
    }

    private static bool IsComboBoxDropDownOpen(DependencyObject parent)
    {
        var childCount = VisualTreeHelper.GetChildrenCount(parent);

        for (var i = 0; i < childCount; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);

            if (child is ComboBox { IsDropDownOpen: true })
            {
                return true;
            }

            if (IsComboBoxDropDownOpen(child))
            {
                return true;
            }
        }

        return false;
    }

    private void FontSizeComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter)
        {
            return;
        }

        // Enter commits the typed text and is marked handled so no other key handling acts on it.
        CommitFontSize(sender as ComboBox);
        e.Handled = true;
    }

    private void FontSizeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Only a pick from an open drop-down commits; selection changes while the list is closed
        // are ignored.
        if (sender is not ComboBox comboBox
            || !comboBox.IsDropDownOpen
            || comboBox.SelectedItem is null)
        {
            return;
        }

        // Text is copied from the picked item first, because the commit pushes the Text binding,
        // not SelectedItem.
        comboBox.Text = comboBox.SelectedItem.ToString();
        CommitFontSize(comboBox);
    }

    private void FontSizeComboBox_LostFocus(object sender, RoutedEventArgs e)
    {
        // Reloads Text from the source, discarding any typed value not committed by Enter or a
        // pick.
        RestoreFontSize(sender as ComboBox);
    }

    private static void CommitFontSize(ComboBox? comboBox)
    {
        // UpdateTarget follows UpdateSource so the box shows what the source now holds, which can
        // differ from the typed text.
        comboBox?.GetBindingExpression(ComboBox.TextProperty)?.UpdateSource();
        RestoreFontSize(comboBox);
    }

    private static void RestoreFontSize(ComboBox? comboBox)
    {
        comboBox?.GetBindingExpression(ComboBox.TextProperty)?.UpdateTarget();
    }

    /// <summary>
    /// Does nothing when DataContext is not a DefaultSettingBase; this handler does not set the
    /// button state itself.
    /// </summary>
    private void ResetButton_Click(object sender, RoutedEventArgs e)
    {
        // ここでリセット

        (DataContext as DefaultSettingBase)?.InitializeAsDefault(true, null);
    }
}
