// Stand-in for Prism 8's Prism.Regions.IRegion, Region and SingleActiveRegion with the region's
// navigation (Prism is not served by the package registry).
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;

namespace Prism.Regions
{
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    public interface IRegion
    {
        string Name { get; set; }

        /// <summary>
        /// Every view in the region; ActiveViews are those shown.
        /// </summary>
        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        void Add(object view);

        void Activate(object view);

        void Remove(object view);

        void RemoveAll();

        void RequestNavigate(string target, NavigationParameters navigationParameters);
    }

    public class Region : IRegion
    {
        private sealed class ViewsCollection : ObservableCollection<object>, IViewsCollection
        {
        }

        private readonly ViewsCollection _views = new();
        private readonly ViewsCollection _activeViews = new();

        public string Name { get; set; }

        public IViewsCollection Views => _views;

        public IViewsCollection ActiveViews => _activeViews;

        public void Add(object view) => _views.Add(view);

        public virtual void Activate(object view)
        {
            if (!_activeViews.Contains(view))
            {
                _activeViews.Add(view);
            }
        }

        public void Deactivate(object view) => _activeViews.Remove(view);

        /// <summary>
        /// A removed view and its view model are destroyed if they are IDestructible.
        /// </summary>
        public void Remove(object view)
        {
            _activeViews.Remove(view);
            _views.Remove(view);
            MvvmHelpers.ViewAndViewModelAction<IDestructible>(view, d => d.Destroy());
        }

        public void RemoveAll()
        {
            foreach (var view in _views.ToArray())
            {
                Remove(view);
            }
        }

        /// <summary>
        /// The active views are told they are left; then a view of the target name already in
        /// the region that accepts the request is reused, else the view registered under that
        /// name is made and added; it is activated and told it is navigated to. As in Prism, a
        /// failed navigation throws nothing to the caller; it is traced.
        /// </summary>
        public void RequestNavigate(string target, NavigationParameters navigationParameters)
        {
            try
            {
                var context = new NavigationContext(this, new Uri(target, UriKind.RelativeOrAbsolute), navigationParameters);
                foreach (var active in _activeViews.ToArray())
                {
                    MvvmHelpers.ViewAndViewModelAction<INavigationAware>(active, n => n.OnNavigatedFrom(context));
                }
                var view = _views.FirstOrDefault(v => (v.GetType().Name == target || v.GetType().FullName == target) && IsNavigationTarget(v, context));
                if (view == null)
                {
                    view = ContainerLocator.Container.Resolve(typeof(object), target);
                    MvvmHelpers.AutowireViewModel(view);
                    Add(view);
                }
                Activate(view);
                MvvmHelpers.ViewAndViewModelAction<INavigationAware>(view, n => n.OnNavigatedTo(context));
            }
            catch (Exception e)
            {
                Trace.TraceError($"Navigation of region {Name} to {target} failed: {e}");
            }
        }

        private static bool IsNavigationTarget(object view, NavigationContext context)
        {
            var isTarget = true;
            MvvmHelpers.ViewAndViewModelAction<INavigationAware>(view, n => isTarget &= n.IsNavigationTarget(context));
            return isTarget;
        }
    }

    /// <summary>
    /// A region that shows one view at a time: activating a view deactivates the others.
    /// </summary>
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            foreach (var active in ActiveViews.Where(v => v != view).ToArray())
            {
                Deactivate(active);
            }
            base.Activate(view);
        }
    }
}
