/*
 * Wraps one CutlineItem as a row in the free cutline list. It exposes the item's display value and
 * unit string, plus its own selection flag, which starts unselected and is disposed together with
 * the row.
 */
using System;
using Prism.Mvvm;
using PrinoRa.Wpf.Model;
using Reactive.Bindings;

namespace PrinoRa.Wpf.ViewModels;

public class FreeCutlineItemViewModel : BindableBase, IDisposable
{
    public FreeCutlineItemViewModel(CutlineItem item)
    {
        Value = item;
        IsSelected = new ReactiveProperty<bool>(false);
    }

    public CutlineItem Value { get; }
    public double Position => Value.DisplayValue;
    public string Unit => Value.UnitString;
    public ReactiveProperty<bool> IsSelected { get; }
    
    public void Dispose()
    {
        IsSelected.Dispose();
    }
    
    public override string ToString()
    {
        return $"{Position} {Unit}";
    }
}
