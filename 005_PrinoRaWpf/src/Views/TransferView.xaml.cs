/*
 * Code-behind for a view holding a transfer list, a printer-file list and a data grid. Selection
 * changes are copied into TransferViewModel collections, and the Delete key is mapped to the view
 * model's removal actions. Grid rows are numbered, and grid columns are built from the view
 * model's data source captions. Size-change handlers store the latest row clip and content widths
 * in fields, and each one then recalculates a custom horizontal scroll bar and header spacer. Most
 * handlers use ViewModel with a null-forgiving operator, so they expect the DataContext to already
 * be a TransferViewModel.
 */
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.ViewModels;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// TransferView.xaml の相互作用ロジック
    /// </summary>
    public partial class TransferView : UserControl
    {
        /// <summary>
        /// This is the minimum width kept for the header spacer over the delete-button column.
        /// </summary>
        const double DeleteButtonColumnWidth = 48.0;
        /// <summary>
        /// These fields stay zero until a row reports its size, and while they are zero the update
        /// falls back to header widths.
        /// </summary>
        double _transferRowClipWidth;
        double _transferRowContentWidth;
        double _printerFileRowClipWidth;
        double _printerFileRowContentWidth;

        public TransferView()
        {
            InitializeComponent();
        }

        TransferViewModel? ViewModel => DataContext as TransferViewModel;

        void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The view model's selection is fully replaced by the list's current selection, and
            // the view then scrolls to the last item of that selection.
            ViewModel!.SelectedItems.ClearAndAddRange(listbox.SelectedItems.OfType<TransferListContent>());
            listbox.ScrollIntoView(ViewModel!.SelectedItems.LastOrDefault());
        }

        void Delete_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete && listbox.SelectedItems is not null)
            {
                ViewModel!.RemoveSelectedFiles();
            }
        }

        void PrinterFileListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel!.SelectedPrinterFiles.ClearAndAddRange(printerFileListbox.SelectedItems.OfType<PrinterFileListContent>());
        }

        void PrinterFileDelete_KeyDown(object sender, KeyEventArgs e)
        {
            // Checking CanExecute first makes the Delete key follow the command's enabled state.
            if (e.Key == Key.Delete && ViewModel!.DeleteSelectedPrinterFilesCommand.CanExecute())
            {
                ViewModel.DeleteSelectedPrinterFilesCommand.Execute();
            }
        }

        void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Rows are not numbered while the grid is empty.
            if (TransferDataGrid.Items.Count == 0)
            {
                return;
            }
            // Row headers are 1-based, so index 0 shows "1".
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();

            // If nothing is selected when a row loads, the first row becomes selected.
            if (TransferDataGrid.SelectedIndex == -1)
            {
                TransferDataGrid.SelectedIndex = 0;
            }
        }

        void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Each generated column is replaced by a text column bound by indexer path, so
            // property "Price" binds as "[Price]". The value passes through DataGridConverter, and
            // the header comes from that column's Caption in DatabaseSource.
            e.Column = new DataGridTextColumn()
            {
                Binding = new Binding("[" + e.PropertyName + "]")
                {
                    Converter = new Converters.DataGridConverter()
                },
                Header = ViewModel!.DatabaseSource.Value.Columns[e.PropertyName].Caption
            };
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            listbox.Focus();
            Model.TransferListContent? item = null;

            if (ViewModel is not null && ViewModel.IsTransferTemplate.Value)
            {
                // In template mode, the first selected item that is Lbx or Lbxs is looked up.
                item = ViewModel.SelectedItems.FirstOrDefault(item => item.IsLbx || item.IsLbxs);
            }

            if (item is not null)
            {
                // Setting false and then true makes the final assignment a real change, even if
                // the item was already selected.
                item.IsSelected = false;
                item.IsSelected = true;
            }
        }

        void Column_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var target = (FrameworkElement)sender;
            int x = (int)target.GetValue(Grid.ColumnProperty);
            // The stored column widths only grow, and Grid.Column picks the slot. For example,
            // stored 80 and desired 95 gives 95, while desired 70 leaves 80.
            if (ViewModel!.ColumnSizes[x] < target.DesiredSize.Width)
            {
                ViewModel.ColumnSizes[x] = target.DesiredSize.Width;
            }
        }

        void TransferHeader_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateTransferListScrollBar();
        }

        void TransferRowClip_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _transferRowClipWidth = e.NewSize.Width;
            UpdateTransferListScrollBar();
        }

        void TransferRowContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _transferRowContentWidth = e.NewSize.Width;
            UpdateTransferListScrollBar();
        }

        void TransferRowClip_Unloaded(object sender, RoutedEventArgs e)
        {
            UpdateTransferListScrollBar();
        }

        void UpdateTransferListScrollBar()
        {
            double contentWidth;
            double clipWidth;
            double spacerWidth = DeleteButtonColumnWidth;

            // Row widths are used only when the list has items and a row clip has reported a
            // width; otherwise the header's own widths are used.
            if (listbox.Items.Count > 0 && _transferRowClipWidth > 0)
            {
                contentWidth = _transferRowContentWidth;
                clipWidth = _transferRowClipWidth;
                // The spacer covers the header width beyond the row clip, but never less than 48.
                // A 600 header with a 530 clip gives 70, and a 570 clip gives 30, which is raised
                // to 48.
                spacerWidth = Math.Max(spacerWidth, TransferHeaderPanel.ActualWidth - _transferRowClipWidth);
            }
            else
            {
                contentWidth = TransferHeaderContent.ActualWidth;
                clipWidth = TransferHeaderClip.ActualWidth;
            }

            TransferHeaderSpacerColumn.Width = new GridLength(spacerWidth);
            ApplyScrollBarRange(TransferListScrollBar, contentWidth, clipWidth);
        }

        void PrinterFileHeader_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdatePrinterFileListScrollBar();
        }

        void PrinterFileRowClip_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _printerFileRowClipWidth = e.NewSize.Width;
            UpdatePrinterFileListScrollBar();
        }

        void PrinterFileRowContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _printerFileRowContentWidth = e.NewSize.Width;
            UpdatePrinterFileListScrollBar();
        }

        void PrinterFileRowClip_Unloaded(object sender, RoutedEventArgs e)
        {
            UpdatePrinterFileListScrollBar();
        }

        /// <summary>
        /// This repeats the transfer-list calculation using the printer-file list's controls and
        /// cached widths.
        /// </summary>
        void UpdatePrinterFileListScrollBar()
        {
            double contentWidth;
            double clipWidth;
            double spacerWidth = DeleteButtonColumnWidth;

            if (printerFileListbox.Items.Count > 0 && _printerFileRowClipWidth > 0)
            {
                contentWidth = _printerFileRowContentWidth;
                clipWidth = _printerFileRowClipWidth;
                spacerWidth = Math.Max(spacerWidth, PrinterFileHeaderPanel.ActualWidth - _printerFileRowClipWidth);
            }
            else
            {
                contentWidth = PrinterFileHeaderContent.ActualWidth;
                clipWidth = PrinterFileHeaderClip.ActualWidth;
            }

            PrinterFileHeaderSpacerColumn.Width = new GridLength(spacerWidth);
            ApplyScrollBarRange(PrinterFileListScrollBar, contentWidth, clipWidth);
        }

        static void ApplyScrollBarRange(System.Windows.Controls.Primitives.ScrollBar scrollBar, double contentWidth, double clipWidth)
        {
            // The maximum is the overflow width, and overflow under one pixel counts as none.
            // Content 800 in a 500 clip gives a maximum of 300, while 500.5 in 500 gives 0 and
            // collapses the bar.
            double maximum = contentWidth - clipWidth;
            if (maximum < 1.0)
            {
                maximum = 0.0;
            }

            scrollBar.Maximum = maximum;
            scrollBar.ViewportSize = clipWidth;
            // A page step moves one full visible width.
            scrollBar.LargeChange = clipWidth;
            scrollBar.Visibility = maximum > 0.0 ? Visibility.Visible : Visibility.Collapsed;
        }

        void TransferPopup_Opened(object sender, EventArgs e)
        {
            // トグルボタンと pop_up の左..の幅が同じになるようにサイズを合わせる。
            TransferPopup.MinWidth = TransferRightToggleButton.ActualWidth + TransferLeftButton.ActualWidth;
        }

        void Enter_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox control && e.Key == Key.Enter)
            {
                // Marking the key handled stops Enter from reaching anything else, and focus moves
                // to the next control.
                e.Handled = true;
                control.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
