using Microsoft.Xaml.Behaviors;
using PrinoRa.Wpf.Utils;
using System.Windows;
using System.Windows.Controls;
using Point = System.Windows.Point;

namespace PrinoRa.Wpf.Resources.Behaviors;

/// <summary>
/// A behavior that adjusts the vertical offset of the associated ScrollViewer when the value of the ScrollIntoTextBox dependency property changes.
/// </summary>
/// <remarks>Attach this behavior to a ScrollViewer to enable programmatic scrolling to specific text blocks by
/// setting the ScrollIntoTextBox property. This is useful for features such as navigation, search results, or ensuring
/// that important content is visible in a scrollable area.</remarks>
public class ObjectItemPreviewScrollBehavior : Behavior<ScrollViewer>
{
    /// <summary>
    /// 最も上部に表示している項目のカテゴリ名
    /// </summary>
    public static readonly DependencyProperty CurrentHeadCategoryNameProperty =
        DependencyProperty.Register(
            nameof(CurrentHeadCategoryName),
            typeof(string),
            typeof(ObjectItemPreviewScrollBehavior),
            new PropertyMetadata(""));
    public string CurrentHeadCategoryName
    {
        get => (string)GetValue(CurrentHeadCategoryNameProperty);
        set => SetValue(CurrentHeadCategoryNameProperty, value);
    }

    /// <summary>
    /// Identifies the dependency property that specifies the text to search for when scrolling into view.
    /// </summary>
    /// <remarks>Use this property to configure the behavior to automatically bring the first element whose text matches the specified value into view. When the property value changes, the associated behavior initiates a search and scroll operation.</remarks>
    public static DependencyProperty ScrollIntoTextBoxProperty
        = DependencyProperty.Register(
            nameof(ScrollIntoTextBox),
            typeof(string),
            typeof(ObjectItemPreviewScrollBehavior),
            new PropertyMetadata("", OnScrollIntoTextChanged));

    /// <summary>
    /// Gets or sets the text content for the scroll-into action.
    /// </summary>
    public string ScrollIntoTextBox
    {
        get => (string)GetValue(ScrollIntoTextBoxProperty);
        set => SetValue(ScrollIntoTextBoxProperty, value);
    }

    /// <summary>
    /// Raised when the <c>ScrollIntoTextBox</c> value changes; the first element whose text matches is found and then scrolled into
    /// view within the attached <see cref="ScrollViewer"/>.
    /// </summary>
    public static void OnScrollIntoTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Only the first TextBlock whose text equals the new value is used. Setting the same text
        // twice does not fire again, because the property did not change.
        if (d is ObjectItemPreviewScrollBehavior behavior)
        {
            var scrollViewer = behavior.AssociatedObject;
            if (scrollViewer != null
                && VisualTreeUtil.FindChildControls<TextBlock>(scrollViewer, null)
                    .FirstOrDefault(x => x.Text == e.NewValue as string)
                    is TextBlock target)
            {
                ScrollToControl(scrollViewer, target);
            }
        }
    }
    /// <summary>
    /// Scrolls so that the top of the target, including its top margin, sits at the top of the
    /// content. The viewer's own top margin is subtracted as well.
    /// </summary>
    private static void ScrollToControl(ScrollViewer scrollViewer, FrameworkElement targetElement)
    {
        // ScrollViewer内のContent内でのターゲットの位置を取得
        var scrollViewerContent = (UIElement)scrollViewer.Content;
        var targetPosition = targetElement.TranslatePoint(new Point(0, 0), scrollViewerContent);
        targetPosition.Y -= targetElement.Margin.Top;

        // ScrollViewerをスクロール
        scrollViewer.ScrollToVerticalOffset(targetPosition.Y - scrollViewer.Margin.Top);
    }

    public int ScrollToVerticalOffset
    {
        get => (int)GetValue(ScrollToVerticalOffsetProperty);
        set => SetValue(ScrollToVerticalOffsetProperty, value);
    }
    public static readonly DependencyProperty ScrollToVerticalOffsetProperty =
        DependencyProperty.Register(
            nameof(ScrollToVerticalOffset),
            typeof(int),
            typeof(ObjectItemPreviewScrollBehavior),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.Journal, OnScrollToVerticalOffsetChanged));

    /// <summary>
    /// AssociatedObject(ScrollViewer)を指定されたオフセットまでスクロールします。
    /// この処理は値を消費すると-1の値を書き込みます。
    /// </summary>
    public static void OnScrollToVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ObjectItemPreviewScrollBehavior behavior && behavior.AssociatedObject is ScrollViewer scrollViewer)
        {
            if (e.NewValue is int offset && offset >= 0)
            {
                scrollViewer.ScrollToVerticalOffset(offset);
                behavior.ScrollToVerticalOffset = -1;
            }
        }
    }
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.ScrollChanged += OnPreviewScrollChanged;
    }
    protected override void OnDetaching()
    {
        AssociatedObject.ScrollChanged -= OnPreviewScrollChanged;
        base.OnDetaching();
    }

    /// <summary>
    /// Each scroll event publishes the current offset and the heading at the top. The heading is
    /// the last TextBlock, in vertical order, that starts at or above the offset; the first one is
    /// used when none does.
    /// </summary>
    private void OnPreviewScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        static int getViewPositionY(TextBlock? textBlock, ScrollViewer scrollViewer)
            => (int)textBlock!.TranslatePoint(new Point(0, 0), (UIElement)scrollViewer.Content).Y;
        if (sender is not ScrollViewer scrollViewer)
        {
            return;
        }
        var verticalOffset = (int)scrollViewer.ContentVerticalOffset;
        // This write echoes the current offset back through the scroll callback, so the viewer
        // scrolls to where it already is and the value becomes -1.
        this.ScrollToVerticalOffset = verticalOffset;

        var textBlocks = VisualTreeUtil.FindChildControls<TextBlock>(scrollViewer, null);
        if (textBlocks.Count == 0)
        {
            return;
        }
        // Sorting by the truncated Y position from the top of the content makes the last match the
        // closest heading above the viewport top. For example, with headings at 0, 300 and 600 and
        // an offset of 450, the heading at 300 is chosen.
        textBlocks.Sort((a, b) =>
            getViewPositionY(a, scrollViewer) - getViewPositionY(b, scrollViewer)
        );
        var top = textBlocks.LastOrDefault(x => (verticalOffset >= getViewPositionY(x, scrollViewer)))
            ?? textBlocks[0];

        this.CurrentHeadCategoryName = top.Text;
    }
}
