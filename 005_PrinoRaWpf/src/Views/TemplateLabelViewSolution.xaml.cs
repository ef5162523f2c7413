/*
 * Template label list that reports where a category header sits and opens hyperlinks through the
 * shell. GetScrollToVerticalOffset looks for a StackPanel named "header" whose Tag matches the
 * given category name. It returns that header's vertical position relative to uc, or 0 when no
 * header matches.
 */
using PrinoRa.Wpf.Utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// TemplateLabelViewSolution.xaml の相互作用ロジック
    /// </summary>
    public partial class TemplateLabelViewSolution : UserControl
    {
        public TemplateLabelViewSolution()
        {
            InitializeComponent();
        }

        public double GetScrollToVerticalOffset(string categoryDisplayName)
        {
            var header = VisualTreeUtil.FindChildControls<StackPanel>(listView, x => x.Name.Equals("header")).FirstOrDefault(x => x.Tag.Equals(categoryDisplayName));
            if (header == null)
                return 0;
            // Translating the origin gives the header's top relative to uc; a header 240 units
            // below uc's top returns 240.
            return header.TranslatePoint(new(), uc).Y;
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
