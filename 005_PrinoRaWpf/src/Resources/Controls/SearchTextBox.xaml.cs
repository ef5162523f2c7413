/*
 * A search box control that wraps an inner TextBox and exposes Text, a placeholder, a clear
 * command and trailing content as dependency properties. Text binds two-way by default, so a plain
 * binding in markup writes typed text back to its source. The code-behind only focuses the inner
 * box and sizes its right padding to the elements on the right.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PrinoRa.Wpf.Resources.Controls
{
    /// <summary>
    /// SearchTextBox.xaml 的交互逻辑
    /// </summary>
    public partial class SearchTextBox : UserControl
    {
        public SearchTextBox()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(nameof(Text), typeof(string), typeof(SearchTextBox), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty PlaceholderTextProperty =
            DependencyProperty.Register(nameof(PlaceholderText), typeof(string), typeof(SearchTextBox), new PropertyMetadata(string.Empty));

        public string PlaceholderText
        {
            get { return (string)GetValue(PlaceholderTextProperty); }
            set { SetValue(PlaceholderTextProperty, value); }
        }

        /// <summary>
        /// Only stored here. This class never executes the command itself.
        /// </summary>
        public static readonly DependencyProperty ClearCommandProperty =
            DependencyProperty.Register(nameof(ClearCommand), typeof(ICommand), typeof(SearchTextBox), new PropertyMetadata(null));

        public ICommand ClearCommand
        {
            get { return (ICommand)GetValue(ClearCommandProperty); }
            set { SetValue(ClearCommandProperty, value); }
        }

        /// <summary>
        /// Can hold any object and defaults to null.
        /// </summary>
        public static readonly DependencyProperty TrailingContentProperty =
            DependencyProperty.Register(nameof(TrailingContent), typeof(object), typeof(SearchTextBox), new PropertyMetadata(null));

        public object TrailingContent
        {
            get { return GetValue(TrailingContentProperty); }
            set { SetValue(TrailingContentProperty, value); }
        }

        /// <summary>
        /// Gives keyboard focus to the inner TextBox rather than to the UserControl.
        /// </summary>
        public void FocusInput() => InnerTextBox.Focus();

        /// <summary>
        /// Recomputed on each resize as half the right-hand elements' width plus 7. For example, a
        /// width of 41 gives (41 + 7) / 2 = 24.
        /// </summary>
        private void RightElements_SizeChanged(object sender, SizeChangedEventArgs e) => InnerTextBox.Padding = new Thickness(11.5, 2, (RightElements.ActualWidth + 7) / 2, 2);
    }
}
