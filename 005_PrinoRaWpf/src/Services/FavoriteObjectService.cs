using Prism.Events;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.Events;

namespace PrinoRa.Wpf.Services;

/// <summary>
/// The favourites list lives in the application settings; every change is saved at once and
/// announced with FavoriteItemChangedEvent so each window's list is rebuilt. Names are kept
/// unique, so they identify the items.
/// </summary>
public class FavoriteObjectService : IFavoriteObjectService
{
    private readonly IApplicationInfoService _applicationInfoService;
    private readonly IEventAggregator _eventAggregator;

    public FavoriteObjectService(IApplicationInfoService applicationInfoService, IEventAggregator eventAggregator)
    {
        _applicationInfoService = applicationInfoService;
        _eventAggregator = eventAggregator;
    }

    public IReadOnlyList<FavoriteItem> GetItems() => _applicationInfoService.GetFavoriteItems();

    /// <summary>
    /// Appended at the end; a name already in the list gets a number, "Text (2)".
    /// </summary>
    public bool Add(FavoriteItem item)
    {
        var items = _applicationInfoService.GetFavoriteItems();
        item.Name = GetUniqueName(item.Name, items);
        items.Add(item);
        return Save(items);
    }

    public bool Remove(IReadOnlyCollection<string> names)
    {
        var items = _applicationInfoService.GetFavoriteItems();
        if (items.RemoveAll(i => names.Contains(i.Name)) == 0)
        {
            return false;
        }
        return Save(items);
    }

    /// <summary>
    /// A blank name keeps the old one; a name another item has gets a number.
    /// </summary>
    public string Rename(string targetName, string requestedName)
    {
        var items = _applicationInfoService.GetFavoriteItems();
        var target = items.FirstOrDefault(i => i.Name == targetName);
        if (target == null || string.IsNullOrWhiteSpace(requestedName) || requestedName.Trim() == targetName)
        {
            return targetName;
        }
        target.Name = GetUniqueName(requestedName.Trim(), items.Where(i => i != target).ToList());
        Save(items);
        return target.Name;
    }

    /// <summary>
    /// dropIndex counts positions in the list before the move; the dragged items keep their
    /// order among themselves.
    /// </summary>
    public bool Reorder(IReadOnlyList<string> draggedNames, int dropIndex)
    {
        var items = _applicationInfoService.GetFavoriteItems();
        var dragged = items.Where(i => draggedNames.Contains(i.Name)).ToList();
        if (dragged.Count == 0)
        {
            return false;
        }
        var insertIndex = Math.Clamp(dropIndex, 0, items.Count);
        insertIndex -= items.Take(insertIndex).Count(i => dragged.Contains(i));
        items.RemoveAll(i => dragged.Contains(i));
        items.InsertRange(insertIndex, dragged);
        return Save(items);
    }

    private bool Save(List<FavoriteItem> items)
    {
        var ret = _applicationInfoService.SaveFavoriteItems(items);
        _eventAggregator.GetEvent<FavoriteItemChangedEvent>().Publish();
        return ret;
    }

    private static string GetUniqueName(string baseName, IReadOnlyCollection<FavoriteItem> items)
    {
        var name = baseName;
        for (var number = 2; items.Any(i => i.Name == name); number++)
        {
            name = $"{baseName} ({number})";
        }
        return name;
    }
}
