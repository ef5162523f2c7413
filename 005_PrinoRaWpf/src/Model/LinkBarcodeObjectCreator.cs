/*
 * Creates a link barcode object through the handler, styles it with the settings saved in
 * latestForBarcode.lbx, and then makes it the only selected object.
 */
using LibLbx;
using LbxViewBase.Wpf.Models;
using PrinoRa.Wpf.Services;
using LbxViewBase.Wpf.Util;

namespace PrinoRa.Wpf.Model;

public static class LinkBarcodeObjectCreator
{
    /// <summary>
    /// latestProperty.Dataを書き換えたBarcodeオブジェクトを作成して反映させます
    /// </summary>
    /// <param name="handler"></param>
    public static void Create(ILbxObjectHandler handler, IDirectoryPathService directoryPathService)
    {
        // LoadProperty may return null, which the overload below treats as nothing to apply.
        Create(handler, LatestBarcodeLbx.LoadProperty(directoryPathService));
    }

    /// <summary>
    /// latestProperty.Dataを書き換えたBarcodeオブジェクトを作成して反映させます
    /// </summary>
    /// <param name="handler"></param>
    /// <param name="latestProperty"></param>
    public static void Create(ILbxObjectHandler handler, BarcodeProperty latestProperty)
    {
        if (handler.CreateLinkBarcodeObject() is not IBarcodeObj barcode)
        {
            return;
        }

        // With no saved settings, the new object is left as the handler created it; it is not
        // selected and no rerender is requested.
        if (latestProperty == null)
        {
            return;
        }

        // The object keeps its own generated Data, and only the other saved settings are applied,
        // with the width clamped for the label's standard horizontal resolution.
        LatestBarcodeLbx.Apply(barcode,
            latestProperty,
            barcode.GetBarcodeProperty().Data,
            PrinterResolutionUtil.GetStandardXResolution(handler.Lbx)
        );
        handler.SelectedObjects.ClearAndAdd(barcode);
        handler.IsRerenderRequired.Value = true;
    }
}
