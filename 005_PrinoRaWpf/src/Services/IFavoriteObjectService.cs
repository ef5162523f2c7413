/*
 * Contract for the favorites list: read it, add an item, remove by names, rename, and reorder
 * dragged names to a drop index.
 */
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.Services;

public interface IFavoriteObjectService
{
    IReadOnlyList<FavoriteItem> GetItems();

    bool Add(FavoriteItem item);

    bool Remove(IReadOnlyCollection<string> names);

    string Rename(string targetName, string requestedName);

    bool Reorder(IReadOnlyList<string> draggedNames, int dropIndex);
}
