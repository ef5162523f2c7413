using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using PrinoRa.Wpf.Resources.Controls;
using PrinoRa.Wpf.Utils;


namespace PrinoRa.Wpf.Views;

public partial class CategoryViewSolution : UserControl {
    /// <summary>
    /// Horizontal distance, in device-independent units, that one click of a carousel button
    /// scrolls.
    /// </summary>
    private const double _horizontalScrollOffset = 40;

    public CategoryViewSolution() {
        InitializeComponent();
        // Both buttons start hidden and appear only when the mouse hovers over a strip that can
        // scroll.
        LeftButton.Visibility = Visibility.Hidden;
        RightButton.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// Sets keyboard focus to the first button in the ItemsControl when the control becomes hidden.
    /// </summary>
    private void CategoryView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
        // Runs only when the view becomes hidden, so the first button already has focus when the
        // view is shown again.
        if (!(bool)e.NewValue) {
            FocusFirstButton();
        }
    }

    /// <summary>
    /// Sets keyboard focus to the first button in the ItemsControl when the control is loaded.
    /// </summary>
    private void CategoryView_Loaded(object sender, RoutedEventArgs e) {
        FocusFirstButton();
    }

    /// <summary>
    /// Focuses the first child <see cref="System.Windows.Controls.Button"/> in the <see cref="System.Windows.Controls.ItemsControl"/>.
    /// </summary>
    public void FocusFirstButton() {
        var buttons = VisualTreeUtil.FindChildControls<Button>(ItemsControl);
        // An empty ItemsControl is skipped, so nothing receives focus.
        if (buttons.Count > 0) {
            buttons[0].Focus();
        }
    }

    private void TemplateImageScrollViewer_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) => UpdateCarouselButtonVisible();
    private void TemplateImageScrollViewer_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) => UpdateCarouselButtonVisible();
    private void TemplateImageScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e) => UpdateCarouselButtonVisible();

    /// <summary>
    /// Shows the carousel buttons when the mouse is over the scrollable <see cref="TemplateImageScrollViewer"/>;
    /// hides them when it is not.
    /// </summary>
    private void UpdateCarouselButtonVisible() {
        // A ScrollViewer that is not connected to a presentation source cannot map screen points,
        // so the update is skipped until it is.
        if (PresentationSource.FromVisual(TemplateImageScrollViewer) is null) {
            return;
        }

        // Uses the global cursor position mapped into the viewer's local space for the hover
        // bounds test.
        var p = System.Windows.Forms.Cursor.Position;
        var cursorPosition = TemplateImageScrollViewer.PointFromScreen(new System.Windows.Point(p.X, p.Y));
        var rect = new Rect(0, 0, TemplateImageScrollViewer.ActualWidth, TemplateImageScrollViewer.ActualHeight);

        var offset = TemplateImageScrollViewer.ContentHorizontalOffset;
        var canScroll = TemplateImageScrollViewer.ScrollableWidth > 0;

        if (rect.Contains(cursorPosition) && canScroll) {
            // Truncating to an integer treats any offset below 1 as the far left, so the left
            // button hides there.
            LeftButton.Visibility = (int)offset == 0 ? Visibility.Hidden : Visibility.Visible;
            // The right button hides only when the offset is greater than the truncated
            // ScrollableWidth. For example, with a width of 200.6 it hides only once the offset
            // exceeds 200.
            RightButton.Visibility = offset > (int)TemplateImageScrollViewer.ScrollableWidth ? Visibility.Hidden : Visibility.Visible;
        } else {
            LeftButton.Visibility = Visibility.Hidden;
            RightButton.Visibility = Visibility.Hidden;
        }
    }

    /// <summary>
    /// Scrolls the carousel one step to the left.
    /// </summary>
    private void LeftButton_Click(object sender, RoutedEventArgs e) {
        var offset = TemplateImageScrollViewer.ContentHorizontalOffset;
        TemplateImageScrollViewer.ScrollToHorizontalOffset(offset - (_horizontalScrollOffset));
    }

    /// <summary>
    /// Scrolls the carousel one step to the right.
    /// </summary>
    private void RightButton_Click(object sender, RoutedEventArgs e) {
        var offset = TemplateImageScrollViewer.ContentHorizontalOffset;
        TemplateImageScrollViewer.ScrollToHorizontalOffset(offset + (_horizontalScrollOffset));
    }
}
