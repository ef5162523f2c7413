// Stand-in for Prism 8's Prism.Navigation.IDestructible (Prism is not served by the package
// registry).
namespace Prism.Navigation
{
    /// <summary>
    /// Destroy is called on a view and its view model when the view is removed from its region
    /// or its dialog closes.
    /// </summary>
    public interface IDestructible
    {
        void Destroy();
    }
}
