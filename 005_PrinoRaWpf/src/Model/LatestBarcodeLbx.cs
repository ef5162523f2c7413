/*
 * Keeps the most recently used barcode settings in a fixed file, latestForBarcode.lbx, under the
 * BarcodePreview application data folder. Save writes a whole label there, and LoadProperty reads
 * the first barcode object back as a BarcodeProperty. Apply or ApplyWithSampleData then copy that
 * property onto another barcode object, with new data and a width no narrower than the minimum.
 */
using System.IO;
using System.Linq;
using LibLbx;
using LbxViewBase.Wpf.Util;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Services;

namespace PrinoRa.Wpf.Model;

public static class LatestBarcodeLbx
{
    /// <summary>
    /// 現在のラベル情報から存在するBarcodeオブジェクトを取り出し、保存します
    /// </summary>
    /// <param name="lbx"></param>
    /// <param name="directoryPathService"></param>
    public static bool Save(ILbx lbx, IDirectoryPathService directoryPathService)
    {
        // The result is whatever ILbx.Save reports for the fixed path built by GetPath.
        return lbx.Save(GetPath(directoryPathService));
    }

    /// <summary>
    /// latestForBarcode.lbxからPtObjectを取り出し、BarcodePropertyを返します
    /// </summary>
    /// <param name="directoryPathService"></param>
    /// <returns></returns>
    public static BarcodeProperty LoadProperty(IDirectoryPathService directoryPathService)
    {
        string path = GetPath(directoryPathService);

        // A missing file means nothing has been saved yet, so null is returned without trying to
        // load.
        if (!File.Exists(path))
        {
            return null;
        }
        try
        {
            // Null also results when the label holds no barcode object; when there are several,
            // only the first in GetPtObjects order counts.
            return LbxFactory.CreateFromPath(path).GetPtObjects().OfType<IBarcodeObj>().FirstOrDefault()?.GetBarcodeProperty();
        }
        catch
        {
            // Any load or parse failure is swallowed and reported as null, the same as a missing
            // file.
            return null;
        }
    }

    /// <summary>
    /// BarcodePropertyを適用します
    /// </summary>
    /// <param name="barcode"></param>
    /// <param name="latestProperty"></param>
    /// <param name="data"></param>
    public static void Apply(IBarcodeObj barcode, BarcodeProperty latestProperty, string data, int xResolution)
    {
        // The caller's latestProperty object is modified in place here and by the clamp below,
        // before it is handed to the barcode.
        latestProperty.Data = data;
        // widthは0.1mm(8px)未満にできない
        BarcodePropertyOperator.ClampWidthToMinimum(latestProperty, xResolution);
        barcode.SetBarcodeProperty(latestProperty);
    }

    /// <summary>
    /// 引数のbarcodeオブジェクトにlatestForBarcode.lbxに保存されている情報を反映させます
    /// </summary>
    /// <param name="barcode"></param>
    /// <param name="latestProperty"></param>
    /// <param name="xResolution"></param>
    public static void ApplyWithSampleData(IBarcodeObj barcode, BarcodeProperty latestProperty, int xResolution)
    {
        // Only the protocol is carried over, so SetInitialValue fills in sample data for that
        // barcode type; every other setting still comes from latestProperty in Apply.
        var sampleProperty = new BarcodeProperty
        {
            Protocol = latestProperty.Protocol,
        };
        PtBarcodeObjectUtil.SetInitialValue(ref sampleProperty);
        Apply(barcode, latestProperty, sampleProperty.Data, xResolution);
    }

    private static string GetPath(IDirectoryPathService directoryPathService)
    {
        var path = Path.Combine(directoryPathService.GetApplicationDataDirPath(SharedDirType.BarcodePreview), "latestForBarcode.lbx");
        return path;
    }
}
