/*
 * Template label list that reports where a category header sits and opens hyperlinks through the
 * shell. GetScrollToVerticalOffset looks for a StackPanel named "header" whose Tag equals the
 * category name. It returns that header's vertical position relative to this control, or 0 when
 * none matches.
 */
using PrinoRa.Wpf.Utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// TemplateLabelViewCIV.xaml の相互作用ロジック
    /// </summary>
    public partial class TemplateLabelViewCIV : UserControl
    {
        public TemplateLabelViewCIV()
        {
            InitializeComponent();
        }

        public double GetScrollToVerticalOffset(string categoryDisplayName)
        {
            var header = VisualTreeUtil.FindChildControls<StackPanel>(listView, x => x.Name.Equals("header")).FirstOrDefault(x => x.Tag.Equals(categoryDisplayName));
            if (header == null)
                return 0;
            // The position is measured against the control itself; a header 240 units below its
            // top returns 240.
            return header.TranslatePoint(new(), this).Y;
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // With UseShellExecute the URI opens in its associated program, and Handled stops any
            // further navigation handling.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
