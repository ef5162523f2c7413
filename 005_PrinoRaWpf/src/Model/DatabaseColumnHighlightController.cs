/*
 * Keeps the label view and the database view highlighting the same merge field, whether the mouse
 * is over a label object or over a database column. For a label object, it finds the object's
 * merge field name through the label's merge field styles and raises both events with that name
 * and its column index. For a column, it checks that some merge object in the label uses that
 * column's name. If nothing matches, both events fire with the cleared values "" and -1.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using LibLbx;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// Coordinates the mutual highlight between the database view, the label (LbxView) view and the
/// mouse hover state of an editor View. Both views observe this controller and paint their own
/// highlight when <see cref="ShowHighlightOnLbxView"/> / <see cref="ShowHighlightOnDatabaseView"/> fire.
/// </summary>
public class DatabaseColumnHighlightController : IDisposable
{
    private readonly ILbxObjectHandler _lbxObjectHandler;
    private readonly CompositeDisposable _disposables = new();

    public DatabaseColumnHighlightController(ILbxObjectHandler lbxObjectHandler)
    {
        _lbxObjectHandler = lbxObjectHandler;

        lbxObjectHandler.ObjectMouseOver += ObjectMouseOverEventHandler;
        // Registering the unsubscribe here lets Dispose detach this handler from the object
        // handler's event.
        _disposables.Add(Disposable.Create(() => lbxObjectHandler.ObjectMouseOver -= ObjectMouseOverEventHandler));
    }

    public void Dispose() => _disposables.Dispose();

    public event Action<string>? ShowHighlightOnLbxView;
    public event Action<int>? ShowHighlightOnDatabaseView;

    private void ObjectMouseOverEventHandler(object? sender, ObjectMouseOverEventArgs arg)
    {
        var obj = arg.PtObj;
        // A linked child object is replaced by its link parent, so the highlight follows the
        // parent's merge setting.
        if (obj is { LinkState: LinkStatus.Child })
        {
            obj = PtObjectUtil.FindLinkObjectParent(_lbxObjectHandler.Lbx, obj);
        }

        // A null object, a non-merge object or a non-editable object clears both highlights
        // instead of leaving a stale one.
        if (obj is not { IsDbMerge: true, CanEdit: true })
        {
            ShowHighlightOnLbxView?.Invoke("");
            ShowHighlightOnDatabaseView?.Invoke(-1);
            return;
        }

        var mergeFieldName = GetMergeFieldName(obj);
        var column = _lbxObjectHandler.DatabaseData.Value.Columns.IndexOf(mergeFieldName);
        ShowHighlightOnLbxView?.Invoke(mergeFieldName);
        ShowHighlightOnDatabaseView?.Invoke(column);
    }

    public void MouseOverDatabaseColumn(int column)
    {
        OnDatabaseColumnMouseOver(new DatabaseColumnMouseOverEventArgs(column));
    }

    protected virtual void OnDatabaseColumnMouseOver(DatabaseColumnMouseOverEventArgs arg)
    {
        // Column -1 means the pointer is over no column, so both highlights are cleared.
        if (arg.Column == -1)
        {
            ShowHighlightOnLbxView?.Invoke("");
            ShowHighlightOnDatabaseView?.Invoke(-1);
            return;
        }

        var mergeFieldsInLabel = _lbxObjectHandler.GetMergeableObjs()
            .Where(o => o.IsDbMerge)
            .Select(GetMergeFieldName);

        var mergeFieldName = _lbxObjectHandler.DatabaseData.Value.Columns[arg.Column].ColumnName;
        // The column is highlighted only when at least one merge object in the label maps to its
        // column name; otherwise both highlights clear.
        if (!mergeFieldsInLabel.Contains(mergeFieldName))
        {
            ShowHighlightOnLbxView?.Invoke("");
            ShowHighlightOnDatabaseView?.Invoke(-1);
            return;
        }

        ShowHighlightOnLbxView?.Invoke(mergeFieldName);
        ShowHighlightOnDatabaseView?.Invoke(arg.Column);
    }

    /// <summary>
    /// The object's merge field style name is matched against the label's style names, and that
    /// style's FieldName is returned; the result is null when no style has that name.
    /// </summary>
    private string? GetMergeFieldName(IPtObj obj)
    {
        var fieldStyle = obj.GetDbMergeProperty().MergeFieldStyle;
        return _lbxObjectHandler.Lbx.GetDatabaseMergeFieldStyles()
            .FirstOrDefault(s => s.Name == fieldStyle)
            ?.FieldName;
    }
}

public class DatabaseColumnMouseOverEventArgs(int column) : EventArgs
{
    public int Column { get; } = column;
}
