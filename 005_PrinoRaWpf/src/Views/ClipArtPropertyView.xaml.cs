/*
 * Code-behind for the clip art property panel. When a combo box drop-down closes, it returns focus
 * to the view through its view model.
 */
using System;
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// ClipArtPropertyView.xaml の相互作用ロジック
    /// </summary>
    public partial class ClipArtPropertyView : System.Windows.Controls.UserControl
    {
        public ClipArtPropertyView()
        {
            InitializeComponent();
        }

        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // The pattern check means a missing DataContext or one of another type simply skips
            // the focus call instead of throwing.
            if (this.DataContext is ViewModels.ClipArtPropertyViewModel vm)
            {
                vm.FocusView();
            }
        }
    }
}
