/*
 * Walks the WPF visual tree with VisualTreeHelper to find descendants of a type, climb to an
 * ancestor, or tell which category header a ScrollViewer is scrolled to. EnumerateChildControls
 * yields lazily from a depth-first walk driven by an explicit stack.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Point = System.Windows.Point;

namespace PrinoRa.Wpf.Utils;

public static class VisualTreeUtil
{
    public static IEnumerable<T> EnumerateChildControls<T>(this DependencyObject d, Func<T, bool> pred = null)
            where T : DependencyObject
    {
        if (d == null)
        {
            yield break;
        }

        var pending = new Stack<DependencyObject>();
        // 兄弟の順番通りに列挙
        PushChildren(d, pending);

        while (pending.Count > 0)
        {
            var t = pending.Pop();
            if (t is T tt)
            {
                if (pred?.Invoke(tt) ?? true)
                {
                    yield return tt;
                    // 子要素一覧に追加しない
                    continue;
                }
            }

            // Nodes of another type, or ones the predicate rejects, are descended into. So matches
            // nested below non-matching elements are still found.
            PushChildren(t, pending);
        }
    }

    private static void PushChildren(DependencyObject parent, Stack<DependencyObject> pending)
    {
        // For example, children A, B and C are pushed as C, B, A, so A is popped and visited
        // first.
        for (var i = VisualTreeHelper.GetChildrenCount(parent) - 1;
            i >= 0;
            i--)
        {
            pending.Push(VisualTreeHelper.GetChild(parent, i));
        }
    }

    public static List<T> FindChildControls<T>(DependencyObject d, Func<T, bool> pred = null)
            where T : DependencyObject
    {
        return EnumerateChildControls(d, pred).ToList();
    }

    /// <summary>
    /// 現在表示されているのカテゴリを取得
    /// </summary>
    public static string? GetCurrentDisplayCategory(ScrollViewer sv)
    {
        // Headers are StackPanels named header, sorted by their top edge in the coordinates of the
        // scroll content.
        var categoryHeaderPanelList = FindChildControls<StackPanel>(sv, x => x.Name.Equals("header"))
            .OrderBy(header => header.TranslatePoint(new Point(0, 0), (UIElement)sv.Content).Y).ToList();

        if (categoryHeaderPanelList.Count == 0)
        {
            return null;
        }

        // Picks the last header whose top is at or above the current vertical offset. If the view
        // sits above every header, the first is used. The result is the header's Tag, or null when
        // the Tag is not a string.
        var currentCategoryHeader = categoryHeaderPanelList.LastOrDefault(x => sv.ContentVerticalOffset >= x.TranslatePoint(new Point(0, 0), (UIElement)sv.Content).Y) ?? categoryHeaderPanelList[0];
        return currentCategoryHeader?.Tag as string;
    }

    public static T? FindParent<T>(this DependencyObject d)
            where T : DependencyObject
    {
        // The start node is returned when it is already a T. Reaching the root without a match
        // yields null.
        while (d != null && d is not T)
        {
            d = VisualTreeHelper.GetParent(d);
        }

        return d as T;
    }
}
