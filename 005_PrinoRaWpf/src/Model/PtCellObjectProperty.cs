/*
 * Holds the content kind shown for the selected table cells and, when the user picks another kind,
 * replaces the objects in those cells. SubscribeSelectedCellChanged must run before Content is set
 * or ChangeContent is called, because both read the stored handler without a null check;
 * SetUndoManager is optional. Selection changes come in through two collection handlers that
 * recompute the kind from the cells' objects. User choices go out through the Content setter into
 * ChangeContent, and Dispose detaches the handlers that the subscription attached.
 */
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using Prism.Mvvm;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;

namespace PrinoRa.Wpf.Model;

public class PtCellObjectProperty : BindableBase, IDisposable
{
  private CellContentType? _content;

  private ILbxObjectHandler _lbxObjectHandler;

  private IUndoManager _undoManager;

  private readonly CompositeDisposable _disposables = new();

  private readonly IDirectoryPathService _directoryPathService;

  private readonly IApplicationInfoService _applicationInfoService;

  public CellContentType? Content
  {
    get => _content;
    set
    {
      if (Equals(_content, value))
      {
        return;
      }

      // The field changes only when the cells were actually rewritten.
      if (ChangeContent(value))
      {
        _content = value;
      }
      // Raised even when ChangeContent fails, so a bound selector re-reads the property and shows
      // the kind that was kept.
      RaisePropertyChanged();
    }
  }

  public ObservableCollection<LocalizedEnum<CellContentType>> CellContentList { get; } = new(LocalizedEnum.CreateList<CellContentType>());

  public PtCellObjectProperty(IDirectoryPathService directoryPathService, IApplicationInfoService applicationInfoService)
  {
    _directoryPathService = directoryPathService;
    _applicationInfoService = applicationInfoService;
  }

  public void Dispose()
  {
    _disposables.Dispose();
  }

  public void SubscribeSelectedCellChanged(ILbxObjectHandler handler)
  {
    _lbxObjectHandler = handler;

    _lbxObjectHandler.SelectedCells.CollectionChanged += SelectedCellsChangedHandler;
    _lbxObjectHandler.SelectedObjsInTable.CollectionChanged += SelectedObjsInTableChangedHandler;

    // Registered with the disposables so Dispose removes both handlers from the handler's
    // collections.
    _disposables.Add(Disposable.Create(() =>
    {
      _lbxObjectHandler.SelectedCells.CollectionChanged -= SelectedCellsChangedHandler;
      _lbxObjectHandler.SelectedObjsInTable.CollectionChanged -= SelectedObjsInTableChangedHandler;
    }));
  }

  public void SetUndoManager(IUndoManager undoManager)
  {
    _undoManager = undoManager;
  }

  public bool ChangeContent(CellContentType? type)
  {
    if (type == null)
    {
      return false;
    }
    ObservableCollectionExtended<LibLbx.ITableCell> selectedCells = _lbxObjectHandler.SelectedCells;
    if (selectedCells.Count == 0)
    {
      return false;
    }
    // Set before any branch returns, so the handler is in cell-selection state even when object
    // creation fails below.
    _lbxObjectHandler.CurrentState = ILbxObjectHandler.State.SelectingTableCells;

    if (type == CellContentType.Text)
    {
      _undoManager?.RegisterUndoPoint();
      foreach (LibLbx.ITableCell cell in selectedCells)
      {
        _lbxObjectHandler.Lbx.RemoveObjectScript(cell.GetObject());
        // Every selected cell is emptied, but only the first one is then asked for a text object.
        cell.RemoveObj();
      }
      LibLbx.ITextObj textObj = selectedCells[0].GetTextObject(true);
      PtObjectUtil.SetObjectName(textObj, _lbxObjectHandler.Lbx);
      InitPtObjUtil.ApplyCellTextDefaultSettings(textObj, _lbxObjectHandler.Lbx, _applicationInfoService);
      // Only the new text object stays selected, and the state switches to text editing on it.
      _lbxObjectHandler.SelectedObjsInTable.ClearAndAdd(textObj);
      _lbxObjectHandler.CurrentState = ILbxObjectHandler.State.EditingText;
      _lbxObjectHandler.IsRerenderRequired.Value = true;
      return true;
    }

    // CellContentType numbers are not LibLbx.ObjectType numbers, so each kind is named.
    LibLbx.ObjectType objectType = type switch
    {
      CellContentType.Barcode => LibLbx.ObjectType.Barcode,
      CellContentType.Image => LibLbx.ObjectType.Image,
      CellContentType.ClipArt => LibLbx.ObjectType.Clipart,
      _ => LibLbx.ObjectType.DateTime,
    };
    // One template object is created for all cells. The object count is lowered by one right after
    // creation, before the null check.
    LibLbx.IPtObj ptObj = InitPtObjUtil.CreateCellNewObj(objectType, _lbxObjectHandler, _applicationInfoService);
    _lbxObjectHandler.Lbx.SetPtObjectsCount(_lbxObjectHandler.Lbx.GetPtObjectsCount() - 1);

    if (ptObj == null)
    {
      return false;
    }

    // If barcode is selected apply latest barcode settings
    if (ptObj is LibLbx.IBarcodeObj barcodeObj)
    {
      // A null result means no saved barcode settings exist, and the barcode keeps the defaults it
      // was created with.
      LibLbx.BarcodeProperty latestBarcodeProperty = LatestBarcodeLbx.LoadProperty(_directoryPathService);
      if (latestBarcodeProperty != null)
      {
        // Apply latest barcode property with sample data for cell.
        LatestBarcodeLbx.ApplyWithSampleData(barcodeObj, latestBarcodeProperty, _lbxObjectHandler.Lbx.GetStandardXResolution());
      }
    }

    foreach (LibLbx.ITableCell cell in selectedCells)
    {
      _lbxObjectHandler.Lbx.RemoveObjectScript(cell.GetObject());
      cell.RemoveObj();
      // ptObj is renamed before each assignment, so the clone taken in that iteration is made
      // after the renaming.
      PtObjectUtil.SetObjectName(ptObj, _lbxObjectHandler.Lbx);
      // The last cell keeps the template itself and every earlier cell gets a clone; with cells A,
      // B and C, A and B receive clones and C receives ptObj.
      if (cell.Equals(selectedCells[^1]))
      {
        cell.AssignObj(ptObj);
      }
      else
      {
        cell.AssignObj(ptObj.Clone());
      }
    }
    _lbxObjectHandler.UpdateObjsInTableCollection();
    _lbxObjectHandler.IsRerenderRequired.Value = true;
    return true;
  }

  private void SelectedObjsInTableChangedHandler(object sender, NotifyCollectionChangedEventArgs e)
  {
    UpdateContent();
  }

  private void UpdateContent()
  {
    // Writes the field directly instead of using the setter, so refreshing from the selection
    // never calls ChangeContent. A cell whose object has no recognised kind, including an empty
    // cell, counts as Text.
    _content = _lbxObjectHandler.SelectedCells.Select((LibLbx.ITableCell cell) => GetContentType(cell.GetObject()) ?? CellContentType.Text).OfType<CellContentType>().GetDistinctValueOrNull();
    RaisePropertyChanged("Content");
  }

  private void SelectedCellsChangedHandler(object sender, NotifyCollectionChangedEventArgs e)
  {
    // The objects-in-table collection is refreshed first, so the new selection's objects are
    // current before the kind is recomputed.
    _lbxObjectHandler.UpdateSelectedObjsInTableCollection();
    UpdateContent();
  }

  private CellContentType? GetContentType(LibLbx.IPtObj ptObj)
  {
    if (ptObj is LibLbx.ITextObj)
    {
      return CellContentType.Text;
    }
    // Clip-art and symbol objects both report ClipArt; the remaining checks cover bitmap, barcode
    // and date-time objects.
    if (ptObj is not LibLbx.IClipartObj && ptObj is not LibLbx.ISymbolObj)
    {
      if (ptObj is LibLbx.IBitmapObj)
      {
        return CellContentType.Image;
      }
      if (ptObj is LibLbx.IBarcodeObj)
      {
        return CellContentType.Barcode;
      }
      if (ptObj is LibLbx.IDateTimeObj)
      {
        return CellContentType.DateTime;
      }
      // Any other object, including null, has no kind here; UpdateContent then treats it as Text.
      return null;
    }
    return CellContentType.ClipArt;
  }
}
