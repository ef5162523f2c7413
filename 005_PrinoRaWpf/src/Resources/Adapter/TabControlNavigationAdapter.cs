using Prism.Regions;
using PrinoRa.Wpf.ViewModels;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Data;

namespace PrinoRa.Wpf.Resources.Adapter;

/// <summary>
/// A region adapter that enables navigation within a <see cref="TabControl"/> container using Prism's
/// single-active-view navigation region.
/// </summary>
/// <remarks>This adapter is intended for internal use by the framework and is not designed for direct consumption
/// or subclassing outside the library. Use this adapter to support view navigation scenarios in WPF applications that
/// integrate with Prism regions.</remarks>
internal class TabControlNavigationAdapter : RegionAdapterBase<TabControl>
{
    public TabControlNavigationAdapter(IRegionBehaviorFactory regionBehaviorFactory)
        : base(regionBehaviorFactory)
    {
    }

    /// <summary>
    /// Every added view gets wrapped in a TabItem. Views with an IObjectPropertyViewModel get a
    /// header and bindings for visibility and selection to that model; any other view gets a bare
    /// tab.
    /// </summary>
    protected override void Adapt(IRegion region, TabControl regionTarget)
    {
        region.Views.CollectionChanged += (sender, e) =>
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // The foreach casts every new item to UserControl, so a view of another type
                // throws here.
                foreach (UserControl item in e.NewItems)
                {
                    if (item.DataContext is IObjectPropertyViewModel vm)
                    {
                        var tabItem = new TabItem()
                        {
                            Header = vm.Header,
                            Content = item,
                            DataContext = item.DataContext,
                        };

                        // Visibility is bound on both the content and the tab, so a hidden tab
                        // also hides its view.
                        item.SetBinding(UserControl.VisibilityProperty,
                            new Binding("TabItemIsVisible.Value") { Converter = new BooleanToVisibilityConverter() });
                        tabItem.SetBinding(UserControl.VisibilityProperty,
                            new Binding("TabItemIsVisible.Value") { Converter = new BooleanToVisibilityConverter() });
                        tabItem.SetBinding(TabItem.IsSelectedProperty, new Binding("TabItemIsSelected.Value"));
                        regionTarget.Items.Add(tabItem);
                    }
                    else
                    {
                        regionTarget.Items.Add(new TabItem() { Content = item });
                    }
                }
                // The first tab added is selected so the control does not start out with empty
                // content.
                if (regionTarget.Items.Count == 1)
                {
                    (regionTarget.Items[0] as TabItem)!.IsSelected = true;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // The tab is matched by reference to its content. If no tab is found, null is
                // passed to Remove, which does nothing.
                foreach (UserControl item in e.OldItems)
                {
                    var target =
                        regionTarget.Items
                            .OfType<TabItem>()
                            .FirstOrDefault(src => src.Content == item);
                    regionTarget.Items.Remove(target);
                }
            }
        };
    }

    /// <summary>
    /// SingleActiveRegion keeps at most one view active at a time.
    /// </summary>
    protected override IRegion CreateRegion() => new SingleActiveRegion();
}
