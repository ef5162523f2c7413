/*
 * Contract for reading tabular data from a file. It reports the file type, lists table or sheet
 * names, keeps a current sheet and a header flag, and returns a DataTable with a read result.
 * UpdateDataEvent passes a bool when the data changes, and ClearData and CloseFile release the
 * loaded state.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace PrinoRa.Wpf.Model;

public interface ITableSourceLoader
{
    event Action<bool> UpdateDataEvent;

    List<string> SheetNames { get; }

    string CurrentSheetName { get; set; }

    string FilePath { get; }

    bool UseFirstRowAsHeader { get; }

    bool IsConnected { get; }

    (DataTable, DatabaseReadResult) GenerateTableData(string filePath, string tableName, bool hdr, DelimiterType delimiter);

    List<string> GenerateTableNames(string filePath, bool hdr);

    DatabaseFileType GetFileType(string filePath);

    /// <summary>
    /// databaseDataChanged defaults to true when callers omit it.
    /// </summary>
    void SetDataSources(string filePath, string currentSheet, bool hdr, DelimiterType delimiter, bool databaseDataChanged = true);

    void ClearData();

    void CloseFile();

    DataTable GetDataSource(string sheetName);

    string GetOriginalSheetName(string tableName);
}
