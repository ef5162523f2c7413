/*
 * Wraps input-method ids as localized, bindable list entries whose selectability, and for custom
 * barcodes visibility, is decided in the constructor from the method id. Database fields are
 * selectable only when the caller says so. InputMethodList holds the fixed set of methods offered
 * for text objects, barcodes and in-store codes.
 */
using System.Collections.Generic;
using Prism.Mvvm;

namespace PrinoRa.Wpf.Model;

public class ObjectInputMethodInfo : LocalizedEnum<ObjectInputMethodId>
{
    private bool _isSelectable = true;
    
    public bool IsSelectable
    {
        get => _isSelectable;
        set => SetProperty(ref _isSelectable, value);
    }

    public ObjectInputMethodInfo(ObjectInputMethodId method, bool isDBSelectable = false)
        :base (method)
    {
        // Order matters: the default true is set first, then narrowed by the rules below.
        IsSelectable = true;
        if (method == ObjectInputMethodId.DatabaseField)
        {
            IsSelectable = isDBSelectable;
        }
        // These two methods are never selectable, whatever `isDBSelectable` says.
        if (method is ObjectInputMethodId.InputNumber or ObjectInputMethodId.CountUp)
        {
            IsSelectable = false;
        }
    }
}
public class CustomBarcodeInputMethodInfo : LocalizedEnum<CustomBarcodeInputMethodId>
{
    private bool _isSelectable = true;

    public bool IsSelectable
    {
        get => _isSelectable;
        set => SetProperty(ref _isSelectable, value);
    }
    public bool IsVisible { get; }

    public CustomBarcodeInputMethodInfo(CustomBarcodeInputMethodId method, bool isDBSelectable = false)
        : base(method)
    {
        IsSelectable = true;
        IsVisible = true;
        if (method == CustomBarcodeInputMethodId.DatabaseField)
        {
            IsSelectable = isDBSelectable;
        }
        // The UnSelected placeholder stays in the list but is hidden and cannot be chosen.
        if (method == CustomBarcodeInputMethodId.UnSelected)
        {
            IsSelectable = false;
            IsVisible = false;
        }
    }
}
public static class InputMethodList
{
    public static readonly List<ObjectInputMethodId> TextInputMethods =
    [
        ObjectInputMethodId.Manual,
        ObjectInputMethodId.DatabaseField,
        ObjectInputMethodId.PrinterInput,
    ];
    public static readonly List<ObjectInputMethodId> BarcodeInputMethods =
    [
        ObjectInputMethodId.Manual,
        ObjectInputMethodId.DatabaseField,
    ];
    public static readonly List<CustomBarcodeInputMethodId> InstoreCodeInputMethods =
    [
        CustomBarcodeInputMethodId.UnSelected,
        CustomBarcodeInputMethodId.InputNumber,
        CustomBarcodeInputMethodId.DatabaseField,
        CustomBarcodeInputMethodId.ReferredObject,
    ];
}
