/*
 * One recent-file record: a label path and when it was last accessed or printed.
 */
using System;

namespace PrinoRa.Wpf.Model;

public class LbxFileAccessInfo
{
    public string Path { get; set; }
    public DateTime AccessOrPrintDate { get; set; }

    public LbxFileAccessInfo()
    {
    }
}
