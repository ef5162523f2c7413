// Stand-in for Prism 8's System.Collections.ObjectModel.CollectionExtensions (Prism.Core; Prism is
// not served by the package registry): AddRange on a Collection<T>, as the view models call it.
using System.Collections.Generic;

namespace System.Collections.ObjectModel
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items one by one, so an ObservableCollection raises one change per item.
        /// </summary>
        public static Collection<T> AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
            return collection;
        }
    }
}
