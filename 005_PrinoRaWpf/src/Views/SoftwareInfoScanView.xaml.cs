/*
 * Resets scroll positions whenever bound data arrives. The printer status text box returns to its
 * top, and the data grid scrolls to its first row and first column.
 */
using PrinoRa.Wpf.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// SoftwareInfoScanView.xaml の相互作用ロジック
    /// </summary>
    public partial class SoftwareInfoScanView : UserControl
    {
        public SoftwareInfoScanView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// TargetUpdated is raised only for bindings with NotifyOnTargetUpdated set.
        /// </summary>
        private void PrinterStatusTextBox_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            PrinterStatusTextBox.ScrollToHome();
        }

        private void DataGrid_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (sender is DataGrid dataGrid)
            {
                // Guards the indexers, since Items[0] or Columns[0] on an empty grid would throw.
                if (dataGrid.Items.Count > 0 && dataGrid.Columns.Count > 0)
                {
                    dataGrid.ScrollIntoView(dataGrid.Items[0], dataGrid.Columns[0]);
                }
            }
        }
    }
}
