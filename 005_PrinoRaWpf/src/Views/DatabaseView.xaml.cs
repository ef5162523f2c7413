/*
 * Code-behind for a data table view that keeps a DataGrid, a search option popup and the view
 * model's record selection in step. Columns are generated from the view model's DataTable, and
 * each cell gets a style whose Tag is a multibinding over the search options and the highlighted
 * column index. The highlighted index is kept in XDataGrid.Tag and drawn by InsertCanvas. Item and
 * ItemsSource changes drive three flags that restore the horizontal scroll position, select row 0
 * on a new load, and push selected record numbers back to the view model.
 */
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DryIoc;
using LbxViewBase.Wpf.Views;
using PrinoRa.Wpf.ViewModels;
using PrinoRa.Wpf.Converters;
using PrinoRa.Wpf.Utils;
using System.Data;
using System.Linq;
using System.Windows.Data;

namespace PrinoRa.Wpf.Views;

public partial class DatabaseView : UserControl
{
    /// <summary>
    /// One converter instance is shared by the cell styles of every generated column.
    /// </summary>
    private static readonly SearchHighlightConverter _searchHighlightConverter = new();

    private Window? _hostWindow;
    private readonly InsertCanvas _insertCanvas = new();
    /// <summary>
    /// A value of -1 means no column is highlighted; otherwise the highlight is redrawn after each
    /// item change.
    /// </summary>
    private int _lastHighlightIndex = -1;
    /// <summary>
    /// The last horizontal scroll position seen while the grid had items; it is restored once the
    /// items come back after being empty.
    /// </summary>
    private double _lastHorizontalOffset;
    private bool _wasItemsEmpty;
    private bool _restoreScrollPending;
    /// <summary>
    /// Set when a new non-empty ItemsSource arrives, so that loading row 0 selects it.
    /// </summary>
    private bool _selectRow0OnNextLoad;

    public DatabaseView()
    {
        InitializeComponent();
        XDataGrid.ItemContainerGenerator.ItemsChanged += ItemsChanged;
	    // AddHandler is used because ScrollChanged bubbles up from the ScrollViewer inside the
	    // grid's template.
	    XDataGrid.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(DataGrid_ScrollChanged));
    }

    private DatabaseViewModel? ViewModel => DataContext as DatabaseViewModel;

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        _hostWindow = Window.GetWindow(this);
        if (_hostWindow is not null)
        {
            _hostWindow.LocationChanged += HostWindow_LocationChanged;
            _hostWindow.SizeChanged += HostWindow_SizeChanged;
        }
    }

    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
        if (_hostWindow is not null)
        {
            _hostWindow.LocationChanged -= HostWindow_LocationChanged;
            _hostWindow.SizeChanged -= HostWindow_SizeChanged;
            _hostWindow = null;
        }
    }

    private void HostWindow_LocationChanged(object? sender, EventArgs e) =>
        RepositionSearchOptionPopup();

    private void HostWindow_SizeChanged(object sender, SizeChangedEventArgs e) =>
        RepositionSearchOptionPopup();

    private void RepositionSearchOptionPopup()
    {
        if (!SearchOptionPopup.IsOpen)
        {
            return;
        }

        // ウィンドウが動くたびにポップアップ位置を強制的に再計算させる
        var offset = SearchOptionPopup.HorizontalOffset;
        // Writing back the same value alone would not count as a change, so the offset is moved by
        // one pixel and then restored.
        SearchOptionPopup.HorizontalOffset = offset + 1;
        SearchOptionPopup.HorizontalOffset = offset;
    }

    private void SearchOptionPopup_Opened(object? sender, EventArgs e) =>
        SearchBox.FocusInput();

    private void SearchBox_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e) =>
        ViewModel?.OnSearchBoxFocusChanged(true);

    private void SearchBox_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
    {
        SearchOptionPopup.IsOpen = false;
        ViewModel?.OnSearchBoxFocusChanged(false);
    }

    private void ItemsChanged(object sender, ItemsChangedEventArgs e)
    {
        // The selection handler ignores its arguments and reads XDataGrid.SelectedItems, so null
        // is passed here to refresh the counter text and the view model's indexes.
        DataGrid_SelectedCellsChanged(null, null!);
        RestoreHorizontalOffsetOnItemsReturned();
        if (_lastHighlightIndex != -1)
        {
            // Deferred to ContextIdle so the new rows are laid out and column widths are final
            // before the overlay is measured.
            Dispatcher.BeginInvoke(
                () => ShowDatabaseColumnHighlight(_lastHighlightIndex),
                System.Windows.Threading.DispatcherPriority.ContextIdle);
        }
    }

    private void DataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // Only the grid's own template ScrollViewer counts; nested scroll viewers raise the same
        // bubbling event.
        if (e.OriginalSource is not ScrollViewer sv || sv.TemplatedParent != XDataGrid)
        {
            return;
        }

        // The offset is not recorded while the grid is empty or a restore is queued, because the
        // scroll reset that follows emptying would overwrite the saved position.
        if (e.ExtentWidth > 0 && !_wasItemsEmpty && !_restoreScrollPending)
        {
            _lastHorizontalOffset = e.HorizontalOffset;
        }
    }

    /// <summary>
    /// Only the change from empty to non-empty queues a restore. A count of 0 just marks the grid
    /// empty, and a change between non-empty states does nothing.
    /// </summary>
    private void RestoreHorizontalOffsetOnItemsReturned()
    {
        if (XDataGrid.Items.Count == 0)
        {
            _wasItemsEmpty = true;
            return;
        }

        if (!_wasItemsEmpty)
        {
            return;
        }

        _wasItemsEmpty = false;
        _restoreScrollPending = true;

        Dispatcher.InvokeAsync(() =>
        {
            // A new ItemsSource clears the pending flag, so the old position is not applied to
            // different data.
            if (!_restoreScrollPending)
            {
                return;
            }
            _restoreScrollPending = false;
            var sv = VisualTreeUtil.EnumerateChildControls<ScrollViewer>(XDataGrid, null).FirstOrDefault();
            sv?.ScrollToHorizontalOffset(_lastHorizontalOffset);
        }, System.Windows.Threading.DispatcherPriority.ContextIdle);
    }

    /// <summary>
    /// Reacts only to ItemsSource updates. It starts a new data set at offset 0 and arms row 0
    /// selection when there are rows; an empty source only refreshes the selection state.
    /// </summary>
    private void DataGrid_TargetUpdated(object? sender, DataTransferEventArgs e)
    {
        if (e.Property != ItemsControl.ItemsSourceProperty)
        {
            return;
        }

        _lastHorizontalOffset = 0;
        _wasItemsEmpty = XDataGrid.Items.Count == 0;
        _restoreScrollPending = false;
        _selectRow0OnNextLoad = XDataGrid.Items.Count > 0;
        if (!_selectRow0OnNextLoad)
        {
            DataGrid_SelectedCellsChanged(null, null!);
        }
    }

    private void DataGrid_LoadingRow(object? sender, DataGridRowEventArgs e)
    {
        if (XDataGrid.Items.Count == 0)
            return;
        // Row headers are 1-based, so the row at index 0 shows "1".
        e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        if (_selectRow0OnNextLoad && e.Row.GetIndex() == 0)
        {
            _selectRow0OnNextLoad = false;
            // Clearing first makes setting 0 raise a selection change even when row 0 was already
            // selected.
            XDataGrid.SelectedIndex = -1;
            XDataGrid.SelectedIndex = 0;
            XDataGrid.Focus();
            DataGrid_SelectedCellsChanged(null, null!);
        }
    }

    private void DataGrid_AutoGeneratingColumn(object? sender, DataGridAutoGeneratingColumnEventArgs e)
    {
        // These two view model columns are kept out of the grid.
        if (e.PropertyName == DatabaseViewModel.CheckedColumnName ||
            e.PropertyName == DatabaseViewModel.VisibleColumnName)
        {
            e.Cancel = true;
            return;
        }

        var columnName = e.PropertyName;
        // Cancelled columns are never added, so this is the position among displayed columns. For
        // example, the third accepted column gets 2, which the converter compares with the
        // highlighted index in the grid's Tag.
        var newColumnIndex = XDataGrid.Columns.Count;

        // Based on the grid's CellStyle so shared setters are kept. The Tag multibinding feeds the
        // converter the cell value, search text, case and exact-match options, the cell and row
        // backgrounds, the highlighted column index and this column's index.
        var searchHighlightStyle = new Style(typeof(DataGridCell), XDataGrid.CellStyle);
        var multiBinding = new MultiBinding { Converter = _searchHighlightConverter };
        multiBinding.Bindings.Add(new Binding($"[{columnName}]"));
        multiBinding.Bindings.Add(new Binding("DataContext.SearchHighlightText.Value")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1)
        });
        multiBinding.Bindings.Add(new Binding("DataContext.SearchCaseSensitive.Value")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1)
        });
        multiBinding.Bindings.Add(new Binding("DataContext.SearchExactMatch.Value")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1)
        });
        multiBinding.Bindings.Add(new Binding("Background")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.Self)
        });
        multiBinding.Bindings.Add(new Binding("Background")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1)
        });
        multiBinding.Bindings.Add(new Binding("Tag")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1)
        });
        multiBinding.Bindings.Add(new Binding { Source = newColumnIndex });
        searchHighlightStyle.Setters.Add(new Setter(FrameworkElement.TagProperty, multiBinding));
        searchHighlightStyle.Setters.Add(new Setter(Control.TemplateProperty, FindResource("DatabaseSearchHighlightCellTemplate")));

        e.Column = new DataGridTextColumn
        {
            Binding = new Binding($"[{columnName}]")
            {
                Converter = new DataGridConverter()
            },
            Header = ViewModel!.DatabaseSource.Value!.Columns[columnName]!.Caption,
            SortMemberPath = columnName,
            CellStyle = searchHighlightStyle
        };
    }

    /// <summary>
    /// Computes two things for the selection. list holds the selected rows' positions in the
    /// underlying DataTable.Rows, which are record numbers. viewPositions holds their positions in
    /// the grid's possibly sorted view. Rows found in neither map are dropped.
    /// </summary>
    private void DataGrid_SelectedCellsChanged(object? sender, SelectedCellsChangedEventArgs e)
    {
        var source = XDataGrid.SelectedItems.OfType<DataRowView>().ToList();
        var recordNumberMap = new Dictionary<DataRow, int>();
        if (source.Count > 0)
        {
            var rows = source[0].Row.Table!.Rows;
            for (int i = 0; i < rows.Count; i++)
            {
                recordNumberMap[rows[i]] = i;
            }
        }
        var list = source
            .Select(row => recordNumberMap.TryGetValue(row.Row, out var index) ? index : -1)
            .Where(index => index >= 0)
            .OrderBy(index => index)
            .ToList();

        // SelectedItems の各要素を DataGrid.Items の位置に対応付ける。
        var viewPositionMap = new Dictionary<object, int>();
        if (source.Count > 0)
        {
            for (int i = 0; i < XDataGrid.Items.Count; i++)
            {
                viewPositionMap[XDataGrid.Items[i]] = i;
            }
        }
        var viewPositions = source
            .Select(row => viewPositionMap.TryGetValue(row, out var pos) ? pos : -1)
            .Where(position => position >= 0)
            .OrderBy(position => position)
            .ToList();

        // The user control's Tag shows the first selected view row and the total. For example,
        // selecting the fifth of ten rows gives "5/10".
        Tag = XDataGrid.Items.Count > 0 && viewPositions.Count > 0
            ? $"{viewPositions[0] + 1}/{XDataGrid.Items.Count}"
            : "";

        if (list.Count == 0)
        {
            // With no valid view model selection, an empty grid selection is left as is.
            if (!ViewModel!.SelectedIndexes.Any() ||
                ViewModel.SelectedIndexes[0] == -1)
            {
                return;
            }

            // 選択解除された場合は 0 行目を仮選択する
            XDataGrid.SelectedIndex = 0;
            return;
        }

        // The view model receives sorted record numbers, not view positions.
        ViewModel!.SelectedIndexes.ClearAndAddRange(list);
    }

    private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Moves the highlight subscription to the new view model so that only the current one
        // drives this view.
        if (e.OldValue is DatabaseViewModel oldViewModel)
        {
            oldViewModel.ShowDatabaseColumnHighlight -= ShowDatabaseColumnHighlight;
        }
        if (ViewModel is not null)
        {
            ViewModel.ShowDatabaseColumnHighlight += ShowDatabaseColumnHighlight;
        }
    }

    /// <summary>
    /// Stores the index and clears the overlay first, so -1 or an index past the last column leaves
    /// nothing drawn. XDataGrid.Tag also feeds the cell style multibindings.
    /// </summary>
    private void ShowDatabaseColumnHighlight(int index)
    {
        _lastHighlightIndex = index;
        _insertCanvas.Clear();
        XDataGrid.Tag = index;
        if (index == -1)
        {
            return;
        }

        int columnIndex = index;
        if (columnIndex >= XDataGrid.Columns.Count)
        {
            return;
        }

        var dataGridColumn = XDataGrid.Columns[columnIndex];
        var sv = VisualTreeUtil.EnumerateChildControls<ScrollViewer>(XDataGrid, null).FirstOrDefault();
        var scp = VisualTreeUtil.EnumerateChildControls<ScrollContentPresenter>(XDataGrid, null).FirstOrDefault();

        if (sv == null || scp == null)
        {
            return;
        }

        var columnWidth = dataGridColumn.ActualWidth;
        var pageHeight = scp.ActualHeight;

        // The column's left edge is the row-header width plus the preceding columns' widths minus
        // the scroll offset. For example, a header of 40, columns of 100 and 80, index 2 and
        // scroll 30 give 40+180−30 = 190.
        var horizontalOffset = XDataGrid.CellsPanelHorizontalOffset;
        var columnPositionInCanvas =
            horizontalOffset
            + XDataGrid.Columns.Take(columnIndex).Sum(c => c.ActualWidth)
            - sv.HorizontalOffset;

        var columnRect = new Rect(columnPositionInCanvas, 0, columnWidth, pageHeight);

        // スクロール位置を補正してクリッピング
	    var databaseCanvasRect = new Rect(
		    horizontalOffset,
		    0,
		    scp.ActualWidth - horizontalOffset + 1,
		    pageHeight);

        // Clipping to the area right of the row headers keeps a partly scrolled-off column from
        // drawing over them.
        columnRect = Rect.Intersect(columnRect, databaseCanvasRect);

        _insertCanvas.ShowDatabaseColumnMouseOver(XDataGrid, scp, columnRect);
    }

	private void TextBox_TextChanged(object sender, TextChangedEventArgs e) { }
}
