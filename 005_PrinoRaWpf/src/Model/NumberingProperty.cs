/*
 * Keeps the numbering controls in sync with the first selected text object. It reads that object's
 * numbering flags whenever the selection or caret changes, writes the checkbox back to the object,
 * and clamps the copy count to the current printer model's limit. After the constructor it does
 * nothing until SubscribeSelectedObjectChanged attaches the object handler, and
 * SubscribeEditingTextChanged depends on that call. Event unhooks and property subscriptions go
 * into one CompositeDisposable that Dispose releases.
 */
using System.Collections.Specialized;
using System.Reactive.Disposables;

using LbxViewBase.Wpf.Models;

using LibLbx;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Prism.Mvvm;

namespace PrinoRa.Wpf.Model;

public class NumberingProperty : BindableBase, IDisposable
{
    /// <summary>
    /// Null until SubscribeSelectedObjectChanged runs; the checkbox subscription returns early
    /// while it is null.
    /// </summary>
    private ILbxObjectHandler? _lbxObjectHandler;

    public ReactiveProperty<bool> IsNumberingChecked { get; }
    public ReactiveProperty<int> MaxCopies { get; }
    public ReactiveProperty<int> NumberingCount { get; }
    public ReactiveProperty<bool> NumberingCheckEnable { get; }

    private readonly CompositeDisposable _disposables = new();

    public NumberingProperty()
    {
        IsNumberingChecked = new ReactiveProperty<bool>(false, ReactivePropertyMode.DistinctUntilChanged).AddTo(_disposables);
        // Writes the checkbox value back only when the object's flag actually differs, so a value
        // that SelectedTextChanged copied from the object causes no write and no rerender. With
        // DistinctUntilChanged and no latest-value replay, nothing fires at subscribe time.
        IsNumberingChecked.Subscribe((bool t) =>
        {
            if (_lbxObjectHandler is null)
            {
                return;
            }

            if (_lbxObjectHandler.GetSelectedPtObjs().FirstOrDefault() is ITextObj ptObj && ptObj.CanNumbering && ptObj.IsNumberingWithinSelection != t)
            {

                ptObj.IsNumberingWithinSelection = t;
                NumberingCheckEnable.Value = !ptObj.IsDbMerge && ptObj.CanNumbering;
                _lbxObjectHandler.IsRerenderRequired.Value = true;
            }
        });
        // Default limit, kept until UpdateMaxCopies finds model info for the current printer.
        MaxCopies = new ReactiveProperty<int>(200).AddTo(_disposables);
        NumberingCount = new ReactiveProperty<int>(1).AddTo(_disposables);
        NumberingCheckEnable = new ReactiveProperty<bool>(false).AddTo(_disposables);
    }

    public void SubscribeSelectedObjectChanged(ILbxObjectHandler handler)
    {
        _lbxObjectHandler = handler;
        _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectedObjectChangedHandler;
        _lbxObjectHandler.SelectedObjsInTable.CollectionChanged += SelectedObjectChangedHandler;
        _lbxObjectHandler.PrinterChanged += PrinterChangedHandler;
        // Unhooking is deferred into the disposables so that Dispose detaches from both selection
        // collections and the printer event.
        _disposables.Add(Disposable.Create(() =>
        {
            _lbxObjectHandler.SelectedObjects.CollectionChanged -= SelectedObjectChangedHandler;
            _lbxObjectHandler.SelectedObjsInTable.CollectionChanged -= SelectedObjectChangedHandler;
            _lbxObjectHandler.PrinterChanged -= PrinterChangedHandler;
        }));
        handler.SelectedTextChanged.Subscribe(SelectedTextChanged);
        UpdateMaxCopies();
    }

    private void UpdateMaxCopies()
    {
        var modelName = _lbxObjectHandler?.Lbx?.CurrentModelName;
        if (string.IsNullOrEmpty(modelName)) return;
        var model = ModelInfoContainer.Get(modelName!);
        if (model is null) return;
        MaxCopies.Value = model.MaxCopies;
        // Clamps the count to the new limit: a count of 150 with a model limit of 100 becomes 100,
        // while a larger limit leaves the count unchanged.
        if (NumberingCount.Value > MaxCopies.Value)
        {
            NumberingCount.Value = MaxCopies.Value;
        }
    }

    private void PrinterChangedHandler(object sender, PrinterChangedEventArgs e)
    {
        UpdateMaxCopies();
    }

    public void SubscribeEditingTextChanged(IEditTextObjectHandler handler)
    {
        handler.ObserveProperty(x => x.CaretSelectionInfo).Subscribe(_ =>
        {
            SelectedTextChanged(initProperty: false);
        }).AddTo(_disposables);
    }

    /// <summary>
    /// Does nothing unless the first selected object is a text object. Numbering is enabled only
    /// for objects that can number and are not database-merged, and the checkbox shows off whenever
    /// the object cannot number.
    /// </summary>
    private void SelectedTextChanged(bool initProperty)
    {
        if (_lbxObjectHandler!.GetSelectedPtObjs().FirstOrDefault() is ITextObj ptObj)
        {
            // Only selection changes pass true, which resets the object's selection; caret moves
            // pass false and keep it.
            if (initProperty)
            {
                ptObj.ResetSelect();
            }
            NumberingCheckEnable.Value = !ptObj.IsDbMerge && ptObj.CanNumbering;
            IsNumberingChecked.Value = ptObj.CanNumbering && ptObj.IsNumberingWithinSelection;
        }
    }

    private void SelectedObjectChangedHandler(object? sender, NotifyCollectionChangedEventArgs e)
    {
        SelectedTextChanged(initProperty: true);

    }

    public void Dispose()
    {
        _disposables.Dispose();
    }
}
