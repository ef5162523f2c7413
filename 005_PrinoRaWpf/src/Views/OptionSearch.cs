/*
 * Builds the searchable index for an options page from its WPF logical tree. Collect finds each
 * element marked with NavTarget and enumerates the labels beneath it, tagging each with the group
 * header in force and the nearest named TabItem. Each label becomes an OptionSearchItem holding
 * the target node's Name, a header breadcrumb, the display text and the tab name, so OptionView
 * can later find and select them by name. IsSection headers and Separators carry group state
 * between labels in walk order, and Exclude drops single elements.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PrinoRa.Wpf.Model;
using static PrinoRa.Wpf.Models.DefaultSettings;
using PrinoRa.Wpf.Resources.Controls;

namespace PrinoRa.Wpf.Views;

public static class OptionSearch
{
    public static readonly DependencyProperty NavTargetProperty =
        DependencyProperty.RegisterAttached(
            "NavTarget",
            typeof(TreeViewItem),
            typeof(OptionSearch),
            new PropertyMetadata(null));

    public static TreeViewItem? GetNavTarget(DependencyObject obj) =>
        (TreeViewItem?)obj.GetValue(NavTargetProperty);

    public static void SetNavTarget(DependencyObject obj, TreeViewItem? value) =>
        obj.SetValue(NavTargetProperty, value);

    /// <summary>
    /// When true, only this element is skipped; the walk still enters its children, so their labels
    /// are still indexed.
    /// </summary>
    public static readonly DependencyProperty ExcludeProperty =
        DependencyProperty.RegisterAttached(
            "Exclude",
            typeof(bool),
            typeof(OptionSearch),
            new PropertyMetadata(false));

    public static bool GetExclude(DependencyObject obj) =>
        (bool)obj.GetValue(ExcludeProperty);

    public static void SetExclude(DependencyObject obj, bool value) =>
        obj.SetValue(ExcludeProperty, value);

    /// <summary>
    /// グループヘッダ TextBlock にセット。
    /// このテキストブロックより後に出現するラベルは、次のヘッダが現れるまで同じグループに属する。
    /// </summary>
    public static readonly DependencyProperty IsSectionProperty =
        DependencyProperty.RegisterAttached(
            "IsSection",
            typeof(bool),
            typeof(OptionSearch),
            new PropertyMetadata(false));

    public static bool GetIsSection(DependencyObject obj) =>
        (bool)obj.GetValue(IsSectionProperty);

    public static void SetIsSection(DependencyObject obj, bool value) =>
        obj.SetValue(IsSectionProperty, value);

    /// <summary>
    /// An element without NavTarget adds nothing itself, but the walk still visits its descendants,
    /// so NavTarget markers can sit at any depth.
    /// </summary>
    public static IReadOnlyList<OptionSearchItem> Collect(DependencyObject root)
    {
        List<OptionSearchItem> items = [];

        foreach (DependencyObject node in EnumerateLogicalDescendants(root))
        {
            if (GetNavTarget(node) is not { } target)
            {
                continue;
            }
            string targetName = target.Name;
            string tabDisplay = BuildTabDisplay(target);

            // Duplicates are dropped per target only, so two tree nodes may list the same text.
            HashSet<string> seen = [];
            foreach ((string section, string label, string tabItemName) in EnumerateLabels(node))
            {
                string trimmed = label.Trim();
                if (string.IsNullOrEmpty(trimmed))
                {
                    continue;
                }
                // For example, section "Layout" and label " Margin " give "Layout - Margin"; with
                // a null or empty section the trimmed label stands alone.
                string display = string.IsNullOrEmpty(section) ? trimmed : $"{section} - {trimmed}";
                if (!seen.Add(display))
                {
                    continue;
                }
                items.Add(new OptionSearchItem(targetName, tabDisplay, display, tabItemName));
            }
        }

        return items;
    }

    /// <summary>
    /// Only one parent level is included: a node headed "Paper" under a TreeViewItem headed "Print"
    /// gives "Print - Paper", and a root-level node gives its own header alone.
    /// </summary>
    private static string BuildTabDisplay(TreeViewItem target)
    {
        string section = target.Header?.ToString() ?? string.Empty;
        if (LogicalTreeHelper.GetParent(target) is TreeViewItem parent)
        {
            return $"{parent.Header} - {section}";
        }
        return section;
    }

    /// <summary>
    /// オプションツリー内のラベルを列挙する。
    /// <list type="bullet">
    ///   <item><description>DefaultObjectPanel の DataContext（DefaultSettingBase）の各項目の DisplayName</description></item>
    ///   <item><description><see cref="IsSectionProperty"/> 付き TextBlock のテキスト（グループヘッダ）</description></item>
    ///   <item><description>TextBlock のテキスト、RadioButton/CheckBox/ToggleButton/Button の Content</description></item>
    /// </list>
    /// DefaultObjectPanel は配下には入らず、直接 DataContext から取る。
    /// </summary>
    private static IEnumerable<(string Section, string Label, string TabItemName)> EnumerateLabels(DependencyObject root)
    {
        // Starts as null so labels before any header are ungrouped.
        string? currentSection = null;
        foreach (DependencyObject node in EnumerateLogicalDescendants(root))
        {
            if (GetExclude(node))
            {
                continue;
            }

            // A Separator ends the group, so labels after it have no section until the next
            // header.
            if (node is Separator)
            {
                currentSection = null;
                continue;
            }
            // The header's text sets the section for later labels and is not yielded as a label
            // itself.
            if (node is TextBlock sectionBlock && GetIsSection(sectionBlock))
            {
                currentSection = sectionBlock.Text?.Trim();
                continue;
            }

            string tabItemName = FindAncestorTabItemName(node, root);

            // Panels contribute each setting's DisplayName from their DataContext rather than from
            // their children, which the walk does not enter.
            if (node is DefaultObjectPanel panel && panel.DataContext is DefaultSettingBase setting)
            {
                foreach (DefaultSettingItem item in setting.Items)
                {
                    if (!string.IsNullOrEmpty(item.DisplayName))
                    {
                        // The null-forgiving operator only silences the compiler; a null section
                        // reaches Collect, which treats it as no section.
                        yield return (currentSection!, item.DisplayName, tabItemName);
                    }
                }
            }

            switch (node)
            {
                case TextBlock tb when !string.IsNullOrEmpty(tb.Text):
                    yield return (currentSection!, tb.Text, tabItemName);
                    break;
                case CheckBox cb when cb.Content is string s:
                    yield return (currentSection!, s, tabItemName);
                    break;
                case RadioButton rb when rb.Content is string s:
                    yield return (currentSection!, s, tabItemName);
                    break;
                case ToggleButton tgb when tgb.Content is string s:
                    yield return (currentSection!, s, tabItemName);
                    break;
                case Button btn when btn.Content is string s:
                    yield return (currentSection!, s, tabItemName);
                    break;
            }
        }
    }

    /// <summary>
    /// Checks the node itself and then its logical parents, stopping before root, and returns the
    /// first TabItem with a non-empty Name, or an empty string, which OptionView treats as no tab
    /// to select.
    /// </summary>
    private static string FindAncestorTabItemName(DependencyObject node, DependencyObject root)
    {
        for (DependencyObject? cur = node; cur is not null && cur != root; cur = LogicalTreeHelper.GetParent(cur))
        {
            if (cur is TabItem tabItem && !string.IsNullOrEmpty(tabItem.Name))
            {
                return tabItem.Name;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Depth-first pre-order walk: each child is yielded before its own children, and children that
    /// are not DependencyObjects, such as plain string content, are skipped.
    /// </summary>
    private static IEnumerable<DependencyObject> EnumerateLogicalDescendants(DependencyObject root)
    {
        foreach (object child in LogicalTreeHelper.GetChildren(root))
        {
            if (child is not DependencyObject dep)
            {
                continue;
            }
            yield return dep;
            // DefaultObjectPanel にはここでは入らず、別経路で DataContext を直接見る。
            if (dep is not DefaultObjectPanel)
            {
                foreach (DependencyObject c in EnumerateLogicalDescendants(dep))
                {
                    yield return c;
                }
            }
        }
    }
}
