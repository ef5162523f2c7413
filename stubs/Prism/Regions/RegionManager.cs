// Stand-in for Prism 8's Prism.Regions.IRegionManager and RegionManager with its attached
// properties RegionName and RegionManager (Prism is not served by the package registry).
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Prism.Ioc;

namespace Prism.Regions
{
    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }

        void Add(IRegion region);

        bool ContainsRegionWithName(string regionName);
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        void RequestNavigate(string regionName, string source);

        void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);
    }

    /// <summary>
    /// Holds the regions of a window (or of the application). A control with RegionName becomes
    /// a region of the region manager set (RegionManager attached property) on it or its nearest
    /// ancestor in the logical or visual tree. This happens when the control is loaded, or
    /// earlier when any region manager's regions are read and the control's tree already leads to
    /// a region manager. A control loaded without one goes to the application's region manager.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager),
                new PropertyMetadata(OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty =
            DependencyProperty.RegisterAttached("RegionManager", typeof(IRegionManager), typeof(RegionManager), null);

        private static readonly List<WeakReference<DependencyObject>> PendingTargets = new();

        public static void SetRegionName(DependencyObject regionTarget, string regionName) =>
            regionTarget.SetValue(RegionNameProperty, regionName);

        public static string GetRegionName(DependencyObject regionTarget) =>
            (string)regionTarget.GetValue(RegionNameProperty);

        public static void SetRegionManager(DependencyObject target, IRegionManager value) =>
            target.SetValue(RegionManagerProperty, value);

        public static IRegionManager GetRegionManager(DependencyObject target) =>
            (IRegionManager)target.GetValue(RegionManagerProperty);

        public IRegionCollection Regions { get; } = new RegionCollection();

        public void RequestNavigate(string regionName, string source) => RequestNavigate(regionName, source, null);

        /// <summary>
        /// As in Prism, a request for a region that does not exist does nothing.
        /// </summary>
        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
        {
            if (Regions.ContainsRegionWithName(regionName))
            {
                Regions[regionName].RequestNavigate(source, navigationParameters);
            }
        }

        /// <summary>
        /// Creates the regions whose controls now lead to a region manager.
        /// </summary>
        public static void UpdateRegions()
        {
            WeakReference<DependencyObject>[] pending;
            lock (PendingTargets)
            {
                pending = PendingTargets.ToArray();
            }
            foreach (var reference in pending)
            {
                if (!reference.TryGetTarget(out var target))
                {
                    lock (PendingTargets)
                    {
                        PendingTargets.Remove(reference);
                    }
                }
                else if (target.CheckAccess())
                {
                    TryCreateRegion(target, false);
                }
            }
        }

        private static void OnRegionNameChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(target))
            {
                return;
            }
            lock (PendingTargets)
            {
                PendingTargets.Add(new WeakReference<DependencyObject>(target));
            }
            if (target is FrameworkElement element)
            {
                RoutedEventHandler loaded = null;
                loaded = (sender, args) =>
                {
                    element.Loaded -= loaded;
                    TryCreateRegion(element, true);
                };
                element.Loaded += loaded;
            }
        }

        private static void TryCreateRegion(DependencyObject target, bool useApplicationRegionManager)
        {
            lock (PendingTargets)
            {
                if (PendingTargets.RemoveAll(r => r.TryGetTarget(out var t) && t == target) == 0)
                {
                    return;
                }
            }
            var regionManager = FindRegionManager(target);
            if (regionManager == null && useApplicationRegionManager)
            {
                regionManager = ContainerLocator.Container.Resolve<IRegionManager>();
            }
            if (regionManager == null)
            {
                lock (PendingTargets)
                {
                    PendingTargets.Add(new WeakReference<DependencyObject>(target));
                }
                return;
            }
            var adapter = ContainerLocator.Container.Resolve<RegionAdapterMappings>().GetMapping(target.GetType());
            regionManager.Regions.Add(adapter.Initialize(target, GetRegionName(target)));
        }

        private static IRegionManager FindRegionManager(DependencyObject element)
        {
            for (var current = element; current != null;
                 current = LogicalTreeHelper.GetParent(current) ?? (current is Visual ? VisualTreeHelper.GetParent(current) : null))
            {
                if (GetRegionManager(current) is { } regionManager)
                {
                    return regionManager;
                }
            }
            return null;
        }

        /// <summary>
        /// Reading the regions first creates those whose controls are ready.
        /// </summary>
        private sealed class RegionCollection : IRegionCollection
        {
            private readonly Dictionary<string, IRegion> _regions = new();

            public IRegion this[string regionName]
            {
                get
                {
                    UpdateRegions();
                    return _regions[regionName];
                }
            }

            /// <summary>
            /// A second region of the same name is refused, as in Prism.
            /// </summary>
            public void Add(IRegion region) => _regions.Add(region.Name, region);

            public bool ContainsRegionWithName(string regionName)
            {
                UpdateRegions();
                return _regions.ContainsKey(regionName);
            }

            public IEnumerator<IRegion> GetEnumerator()
            {
                UpdateRegions();
                return _regions.Values.ToList().GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
