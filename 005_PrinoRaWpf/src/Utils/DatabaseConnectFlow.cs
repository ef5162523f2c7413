/*
 * Chains Prism dialogs that connect a data source. A database dialog hands back a
 * PendingDatabaseConnection, then a merge-field dialog is shown, and only committing switches the
 * ITableSourceLoader to the pending file. A Back button reruns the earlier dialog, prefilled from
 * the pending connection. When nothing can be merged, the connection is committed straight away
 * without a merge dialog.
 */
using System.Data;
using System.IO;
using System.Linq;
using LibLbx;
using LbxViewBase.Wpf.Extension;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using Prism.Common;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.Utils;

public static class DatabaseConnectFlow
{
    public static void ShowNewDatabaseFlow(
        IDialogService dialogService,
        ILbxObjectHandler lbxObjectHandler,
        ITableSourceLoader tableSourceLoader,
        MergeFieldProperty mergeFieldProperty,
        Action? onCommitted = null,
        PendingDatabaseConnection? reopenFrom = null)
    {
        // The result is read back from the "PendingConnection" parameter. Passing reopenFrom seeds
        // the dialog with the earlier pending data, which is how Back returns here.
        var parameters = new DialogParameters
        {
            { "TableSourceLoader", tableSourceLoader },
            { "HasMergedObjs", lbxObjectHandler.HasMergedObjs() },
            { "IsEditDatabase", false },
            { "deferConnect", true },
            { "hasMergeableObjs", lbxObjectHandler.GetMergeableObjs().Count > 0 }
        };
        if (reopenFrom != null)
            parameters.Add("InitialData", reopenFrom.Data);

        dialogService.ShowDialog("EditDatabaseView", parameters, ret =>
        {
            if (ret.Result != ButtonResult.OK) { return; }
            var pending = ret.Parameters.GetValue<PendingDatabaseConnection>("PendingConnection");
            // An OK result without a pending connection still counts as committed, so onCommitted
            // runs.
            if (pending == null) { onCommitted?.Invoke(); return; }
            // Back reopens this flow, seeded with the same pending data and the original
            // onCommitted callback.
            ShowMergeFieldDialogDeferred(dialogService, lbxObjectHandler, tableSourceLoader, mergeFieldProperty,
                pending, true, () => ShowNewDatabaseFlow(dialogService, lbxObjectHandler, tableSourceLoader,
                    mergeFieldProperty, onCommitted, reopenFrom: pending), onCommitted);
            // This runs as soon as ShowMergeFieldDialogDeferred returns. A committed file is now
            // the loader's open database and stays; one left uncommitted is deleted.
            if (tableSourceLoader.FilePath != pending.FilePath)
                DeleteTempConnectionFile(pending);
        });
    }

    public static void ShowImportDatabaseFlow(
        IDialogService dialogService,
        ILbxObjectHandler lbxObjectHandler,
        ITableSourceLoader tableSourceLoader,
        MergeFieldProperty mergeFieldProperty,
        string? initialFile = null,
        string? initialSheet = null,
        bool? initialUseFirstRowAsHeader = null)
    {
        // The dialog gets the current database file and its display sheet name. A file name is
        // only prefilled when initialFile is given, and the sheet and header flag are only passed
        // alongside it.
        var parameters = new DialogParameters
        {
            { "TableSourceLoader", tableSourceLoader },
            { "HasMergedObjs", lbxObjectHandler.HasMergedObjs() },
            { "deferConnect", true },
            { "hasMergeableObjs", lbxObjectHandler.GetMergeableObjs().Count > 0 },
            { "CurrentDatabaseFilePath", lbxObjectHandler.Lbx.DatabaseFileName },
            { "CurrentDatabaseTableName", DatabaseConverter.GetDisplaySheetName(lbxObjectHandler.Lbx.DatabaseTableName) }
        };
        if (!string.IsNullOrEmpty(initialFile))
        {
            parameters.Add("filename", initialFile);
            if (!string.IsNullOrEmpty(initialSheet))
                parameters.Add("sheetname", initialSheet);
            if (initialUseFirstRowAsHeader.HasValue)
                parameters.Add("useFirstRowAsHeader", initialUseFirstRowAsHeader.Value);
        }

        dialogService.ShowDialog("ImportDatabaseView", parameters, ret =>
        {
            if (ret.Result != ButtonResult.OK) { return; }
            var pending = ret.Parameters.GetValue<PendingDatabaseConnection>("PendingConnection");
            if (pending == null) { return; }
            // Back reopens the import dialog with the pending file, sheet and header choice. This
            // flow passes no onCommitted and deletes no file afterwards.
            ShowMergeFieldDialogDeferred(dialogService, lbxObjectHandler, tableSourceLoader, mergeFieldProperty,
                pending, true, () => ShowImportDatabaseFlow(dialogService, lbxObjectHandler, tableSourceLoader,
                    mergeFieldProperty, pending.FilePath, pending.SheetName, pending.UseFirstRowAsHeader));
        });
    }

    public static void ShowMergeFieldDialog(
        IDialogService dialogService,
        ILbxObjectHandler lbxObjectHandler,
        MergeFieldProperty mergeFieldProperty,
        bool showBackButton = false,
        Action? onBack = null)
    {
        var mergeableObjs = lbxObjectHandler.GetMergeableObjs();
        // When the Back button is requested and nothing is mergeable, no dialog is shown and
        // onBack is not called either.
        if (showBackButton && mergeableObjs.Count == 0) { return; }

        var parameters = new DialogParameters
        {
            { "mergeableObjs", mergeableObjs },
            { "fields", mergeFieldProperty.MergeFieldList.ToList() },
            { "lbxObjectHandler", lbxObjectHandler },
            { "showBackButton", showBackButton }
        };
        ShowMergeFieldView(dialogService, parameters, onBack);
    }

    public static void ShowMergeFieldDialogDeferred(
        IDialogService dialogService,
        ILbxObjectHandler lbxObjectHandler,
        ITableSourceLoader tableSourceLoader,
        MergeFieldProperty mergeFieldProperty,
        PendingDatabaseConnection pendingConnection,
        bool showBackButton = false,
        Action? onBack = null,
        Action? onCommitted = null,
        bool keepCurrentAssignments = false)
    {
        // With no mergeable objects, the pending connection is committed at once and onCommitted
        // runs. Otherwise the dialog receives, as "commitConnection", a closure over the loader
        // and the pending connection.
        var mergeableObjs = lbxObjectHandler.GetMergeableObjs();
        if (mergeableObjs.Count == 0)
        {
            CommitConnection(tableSourceLoader, pendingConnection);
            onCommitted?.Invoke();
            return;
        }

        // The field list offers the pending table's columns, not those of the currently open
        // source.
        var parameters = new DialogParameters
        {
            { "mergeableObjs", mergeableObjs },
            { "fields", BuildFields(pendingConnection.Data, mergeFieldProperty) },
            { "lbxObjectHandler", lbxObjectHandler },
            { "showBackButton", showBackButton },
            { "pendingConnection", pendingConnection },
            { "keepCurrentAssignments", keepCurrentAssignments },
            { "commitConnection", (Action)(() => CommitConnection(tableSourceLoader, pendingConnection)) }
        };
        ShowMergeFieldView(dialogService, parameters, onBack, onCommitted);
    }

    private static void ShowMergeFieldView(IDialogService dialogService, IDialogParameters dialogParameters,
        Action? onBack, Action? onCommitted = null)
    {
        // Abort is the Back result and calls onBack, and OK calls onCommitted. Any other result,
        // such as Cancel, does nothing.
        dialogService.ShowDialog("MergeFieldView", dialogParameters, ret =>
        {
            if (ret.Result == ButtonResult.Abort)
                onBack?.Invoke();
            else if (ret.Result == ButtonResult.OK)
                onCommitted?.Invoke();
        });
    }

    private static void DeleteTempConnectionFile(PendingDatabaseConnection? pendingConnection)
    {
        // Deletes the pending file and then its folder. The folder is removed only when it is
        // empty, and any error is ignored so that a failed cleanup does not interrupt the dialog
        // flow.
        if (pendingConnection == null || string.IsNullOrEmpty(pendingConnection.FilePath))
            return;

        try
        {
            if (File.Exists(pendingConnection.FilePath))
                File.Delete(pendingConnection.FilePath);

            var tempDirectory = Path.GetDirectoryName(pendingConnection.FilePath);
            if (!string.IsNullOrEmpty(tempDirectory) && Directory.Exists(tempDirectory))
                Directory.Delete(tempDirectory, false);
        }
        catch (Exception)
        {
        }
    }

    private static void CommitConnection(ITableSourceLoader tableSourceLoader, PendingDatabaseConnection pendingConnection)
    {
        // The open file is closed only when the path changes, so recommitting the already open
        // file keeps it open while the sources are reset.
        if (tableSourceLoader.FilePath != pendingConnection.FilePath)
        {
            tableSourceLoader.CloseFile();
        }
        tableSourceLoader.SetDataSources(pendingConnection.FilePath, pendingConnection.SheetName,
            pendingConnection.UseFirstRowAsHeader, pendingConnection.Delimiter, true);
    }

    private static List<string> BuildFields(DataTable data, MergeFieldProperty mergeFieldProperty)
    {
        // An empty entry comes first, then the pending table's column names, then the joined
        // fields: columns A and B with joined field X give "", A, B, X.
        return data.Columns.ToColumnNames().Prepend("")
            .Concat(mergeFieldProperty.JoinedFieldList).ToList();
    }
}
