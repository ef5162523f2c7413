/*
 * Code-behind for a date property panel. It blocks drag-and-drop copying out of the date picker
 * and puts back the previous date whenever the selection is cleared.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// DateTimePropertyView.xaml の相互作用ロジック
    /// </summary>
    public partial class DateTimePropertyView : System.Windows.Controls.UserControl
    {
        public DateTimePropertyView()
        {
            InitializeComponent();
            // Only drag-drop copies are cancelled; an ordinary copy from the picker still goes
            // through.
            DataObject.AddCopyingHandler(datePicker, (sender, e) =>
            {
                if (e.IsDragDrop)
                {
                    e.CancelCommand();
                }
            });
        }

        private void DatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            DatePicker picker = sender as DatePicker;
            // If a date was selected and is then cleared, the removed value is restored, so the
            // picker does not stay empty. Setting SelectedDate raises this event again, but that
            // time HasValue is true, so the handler does not recurse.
            if (!picker.SelectedDate.HasValue && e.RemovedItems.Count > 0)
            {
                picker.SelectedDate = e.RemovedItems[0] as DateTime?;
            }
        }
    }
}
