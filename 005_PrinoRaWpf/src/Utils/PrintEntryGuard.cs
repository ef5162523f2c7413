/*
 * Returns true only when loaded database data has rows, the handler has merged objects and no
 * record number is visible. A null handler or null data gives false.
 */
using LbxViewBase.Wpf.Models;

namespace PrinoRa.Wpf.Utils
{
    /// <summary>
    /// 印刷開始入口で共通に使う印刷前ガード処理
    /// </summary>
    public static class PrintEntryGuard
    {
        public static bool HasNoVisibleRecordToPrint(ILbxObjectHandler? lbxObjectHandler)
        {
            return lbxObjectHandler?.DatabaseData?.Value != null
                && lbxObjectHandler.HasMergedObjs()
                && lbxObjectHandler.DatabaseData.Value.Rows.Count > 0
                && lbxObjectHandler.VisibleDatabaseRecordNumbers.Count == 0;
        }
    }
}
