/*
 * Resolves a category code to the path of its bundled template file under the application's base
 * directory. It returns an empty string when no such file exists.
 */
using System.IO;

namespace PrinoRa.Wpf.Utils;

public class TemplateResourceUtil
{
    public static string GetCIVBuiltInTemplateFilePath(string categoryName)
    {
        // Unknown codes map to an empty name, so the combined path is the template folder itself.
        // File.Exists returns false for a folder, so the result is empty.
        var documentName = categoryName switch
        {
            "SL" => "1_NewSelfLaminating.lbx",
            "CW" => "2_NewCableWrap.lbx",
            "CF" => "3_NewCableFlag.lbx",
            "DF" => "4_NewPrecut.lbx",
            "HS" => "5_NewHeatShrink.lbx",
            "FP" => "6_NewFaceplate.lbx",
            "PP" => "7_NewPatchPanel.lbx",
            "PB" => "8_NewPunchDownBlock.lbx",
            "BB" => "9_NewBreakerBox.lbx",
            "TB" => "10_NewTerminalBlock.lbx",
            _ => string.Empty
        };

        var path = Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory,
            "Resources/Templates/CIV/",
            documentName
        );

        return File.Exists(path) ? path : string.Empty;
    }
}
