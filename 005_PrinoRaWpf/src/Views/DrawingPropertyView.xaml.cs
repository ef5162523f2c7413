/*
 * Code-behind for the drawing property panel, which can be backed by a table or a shape view
 * model. When a combo box drop-down closes, it returns focus to the view through whichever view
 * model is present.
 */
using System;
using PrinoRa.Wpf.ViewModels;
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// DrawingPropertyView.xaml の相互作用ロジック
    /// </summary>
    public partial class DrawingPropertyView : System.Windows.Controls.UserControl
    {
        public DrawingPropertyView()
        {
            InitializeComponent();
        }

        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // The two checks are independent. Only the matching view model type calls FocusView,
            // and any other DataContext leaves focus unchanged.
            if (this.DataContext is TablePropertyViewModel tableVm)
            {
                tableVm.FocusView();
            }

            if (this.DataContext is ShapePropertyViewModel shapeVm)
            {
                shapeVm.FocusView();
            }
        }
    }
}
