// Stand-in for Prism 8's region adapters (IRegionAdapter, RegionAdapterBase<T>,
// ContentControlRegionAdapter, RegionAdapterMappings, IRegionBehaviorFactory); Prism is not served
// by the package registry.
using System.Windows.Controls;

namespace Prism.Regions
{
    /// <summary>
    /// Region behaviours (navigation, destroying removed views) are built into Region here; the
    /// factory is what adapters are constructed with.
    /// </summary>
    public interface IRegionBehaviorFactory
    {
    }

    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
    }

    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    /// <summary>
    /// Makes the region for a control and ties the region's views to the control.
    /// </summary>
    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
            RegionBehaviorFactory = regionBehaviorFactory;
        }

        public IRegionBehaviorFactory RegionBehaviorFactory { get; }

        public IRegion Initialize(object regionTarget, string regionName)
        {
            var region = CreateRegion();
            region.Name = regionName;
            Adapt(region, (T)regionTarget);
            return region;
        }

        protected abstract void Adapt(IRegion region, T regionTarget);

        protected abstract IRegion CreateRegion();
    }

    /// <summary>
    /// A ContentControl shows the region's active view.
    /// </summary>
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            region.ActiveViews.CollectionChanged += (sender, e) =>
                regionTarget.Content = region.ActiveViews.FirstOrDefault();
        }

        protected override IRegion CreateRegion() => new SingleActiveRegion();
    }

    /// <summary>
    /// The adapter for each control type; a control takes the mapping of its nearest base type.
    /// </summary>
    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> _mappings = new();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter) => _mappings[controlType] = adapter;

        public IRegionAdapter GetMapping(Type controlType)
        {
            for (var type = controlType; type != null; type = type.BaseType)
            {
                if (_mappings.TryGetValue(type, out var adapter))
                {
                    return adapter;
                }
            }
            throw new KeyNotFoundException($"No region adapter is registered for {controlType}.");
        }
    }
}
