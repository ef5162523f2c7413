// Stand-in for Prism 8's Prism.Regions navigation types (NavigationContext, NavigationParameters,
// INavigationAware); Prism is not served by the package registry.
using Prism.Common;

namespace Prism.Regions
{
    public class NavigationParameters : ParametersBase
    {
    }

    public class NavigationContext
    {
        /// <summary>
        /// The context carries a copy of the given parameters. One made by hand without a region
        /// starts with no parameters, as in Prism; the caller adds them.
        /// </summary>
        public NavigationContext(IRegion region, Uri uri, NavigationParameters navigationParameters)
        {
            Uri = uri;
            Parameters = new NavigationParameters();
            if (region != null && navigationParameters != null)
            {
                foreach (var parameter in navigationParameters)
                {
                    Parameters.Add(parameter.Key, parameter.Value);
                }
            }
        }

        public Uri Uri { get; }

        public NavigationParameters Parameters { get; }
    }

    /// <summary>
    /// A view or view model that takes part in navigation. IsNavigationTarget decides whether a
    /// view already in the region is reused for a request.
    /// </summary>
    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);

        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }
}
