/*
 * Loads Excel workbooks or CSV/TXT files into DataTables keyed by display sheet name and tells
 * listeners when the loaded set changes. SetDataSources lists the sheets with GenerateTableNames,
 * which also refills the display-to-original name map, then reads each with GenerateTableData and
 * keeps the result only if at least one table loaded. Excel goes through PtDatabase, opened and
 * closed around each read; a text file is read through a FileStream held between reads until
 * CloseFile. File type is decided by extension alone.
 */
using LibPtDatabase;
using LbxViewBase.Wpf.Util;
using PrinoRa.Wpf.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;

namespace PrinoRa.Wpf.Model
{
  public class TableSourceLoader : ITableSourceLoader
  {
    public event Action<bool>? UpdateDataEvent;

    public List<string> SheetNames { get; private set; } = [];
    public string CurrentSheetName { get; set; }
    public string FilePath { get; private set; }
    public bool UseFirstRowAsHeader { get; private set; }
    /// <summary>
    /// True once any table is loaded; ClearData empties the map, so it turns false again.
    /// </summary>
    public bool IsConnected => _tableData.Any();
    private Dictionary<string, DataTable> _tableData = [];
    private readonly PtDatabase _ptDatabase = new();
    /// <summary>
    /// Maps display sheet name to the name the database uses; for a text file it holds the single
    /// "-" entry.
    /// </summary>
    private readonly Dictionary<string, string> _sheetNamesDict = [];
    private FileStream? _csvTxtFileStream;

    /// <summary>
    /// 指定したファイルからテーブル名リストを作成する
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="hdr"></param>
    /// <returns></returns>
    public List<string>? GenerateTableNames(string filePath, bool hdr)
    {
      // A missing file returns null before any state changes, so FilePath and the name map keep
      // their previous values.
      if (!File.Exists(filePath))
      {
        return null;
      }
      switch (GetFileType(filePath))
      {
        case DatabaseFileType.Excel:
          if (!OpenFile(filePath, hdr))
          {
            return null;
          }
          string[] tables;
          try
          {
            tables = _ptDatabase.GetTables();
          }
          finally
          {
            // Closed in finally so the workbook is released even if GetTables throws.
            CloseExcelConnection();
          }
          if (tables == null)
          {
            return null;
          }
          FilePath = filePath;
          return BuildSheetNames(tables);
        case DatabaseFileType.CsvTxt:
          FilePath = filePath;

          //CsvTxtではテーブル(シート)は一つだけなので、固定名で処理してもらう
          _sheetNamesDict.Clear();
          _sheetNamesDict.Add("-", "-");

          return [.. _sheetNamesDict.Keys];
      }
      return null;
    }


    /// <summary>
    /// 指定したシートからテーブルを作成して返す
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="tableName"></param>
    /// <param name="hdr"></param>
    /// <returns></returns>
    public (DataTable?, DatabaseReadResult) GenerateTableData(string filePath, string tableName, bool hdr, DelimiterType delimiter)
    {
      DataTable? dt = null;
      string delimiterStr;

      switch (GetFileType(filePath))
      {
        case DatabaseFileType.Excel:
          // The workbook is reopened for each sheet; tableName must be a key from the last
          // GenerateTableNames call, or the dictionary lookup throws KeyNotFoundException.
          if (!OpenFile(filePath, hdr))
          {
            return (null, DatabaseReadResult.OtherError);
          }
          try
          {
            dt = _ptDatabase.TableOpen(_sheetNamesDict[tableName]);
          }
          finally
          {
            CloseExcelConnection();
          }
          if (dt == null)
          {
            return (null, DatabaseReadResult.OtherError);
          }

          // Renamed to the display name so callers see the same key as in SheetNames.
          dt.TableName = tableName;

          return (dt, DatabaseReadResult.NoError);

        case DatabaseFileType.CsvTxt:
          switch (delimiter)
          {
            case DelimiterType.Comma:
              delimiterStr = ",";
              break;
            case DelimiterType.Semicolon:
              delimiterStr = ";";
              break;
            case DelimiterType.Tab:
              delimiterStr = "\t";
              break;
            case DelimiterType.Space:
              delimiterStr = " ";
              break;
            default:
              delimiterStr = ",";
              break;
          }

          // tableName is not used for text files; the whole file is one table.
          return OpenTxt(filePath, hdr, delimiterStr);
      }
      return (null, DatabaseReadResult.OtherError);
    }


    /// <summary>
    /// テーブル名から元のシート名を取得する
    /// </summary>
    public string GetOriginalSheetName(string tableName)
    {
      // The "-" placeholder of a text file resolves to the file's name, e.g. data\list.csv gives
      // list.csv.
      if (tableName == "-")
      {
        return Path.GetFileName(FilePath!);
      }

      return _sheetNamesDict[tableName];
    }


    /// <summary>
    /// 指定したファイルから、シートリストを生成し、各シートのデータを作成する
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public void SetDataSources(string filePath, string currentSheet, bool hdr, DelimiterType delimiter, bool databaseDataChanged)
    {
      // Must run first: it refreshes the name map that GenerateTableData looks up.
      var tableNames = GenerateTableNames(filePath, hdr);
      if (tableNames == null)
      {
        return;
      }

      var tmpTable = new Dictionary<string, DataTable>();

      foreach (string tableName in tableNames)
      {
        // Tables that fail to read are skipped; their read result is discarded.
        var dt = GenerateTableData(filePath, tableName, hdr, delimiter).Item1;
        if (dt != null)
        {
          tmpTable.Add(tableName, dt);
        }
      }

      // With nothing loaded, the previous tables, sheet names and current sheet stay as they were
      // and no event fires.
      if (tmpTable.Count == 0)
      {
        return;
      }

      // The set is swapped whole rather than merged, so sheets from a previous file disappear.
      _tableData = tmpTable;

      SheetNames = [.. _tableData.Keys];
      CurrentSheetName = currentSheet;
      UseFirstRowAsHeader = hdr;
      // Listeners get the caller's databaseDataChanged flag; ClearData always passes false.
      UpdateDataEvent?.Invoke(databaseDataChanged);
    }
    public void ClearData()
    {
      // With no file recorded, nothing is cleared and no event fires.
      if (string.IsNullOrEmpty(FilePath))
      {
        return;
      }
      CloseFile();
      CurrentSheetName = "";
      SheetNames.Clear();
      _tableData.Clear();
      UpdateDataEvent?.Invoke(false);
    }

    /// <summary>
    /// ファイルを閉じる
    /// </summary>
    public void CloseFile()
    {
      _csvTxtFileStream?.Close();
      _csvTxtFileStream = null;

      // PtDatabase is closed again only for Excel paths; reads already close it after each use.
      if (!string.IsNullOrEmpty(FilePath) && GetFileType(FilePath) == DatabaseFileType.Excel)
      {
        _ptDatabase.FileClose();
      }
      FilePath = "";
    }

    public DataTable? GetDataSource(string? sheetName)
    {
      if (sheetName == null || !_tableData.ContainsKey(sheetName))
      {
        return null;
      }
      return _tableData[sheetName];
    }

    public DatabaseFileType GetFileType(string filePath)
    {
      if (string.IsNullOrEmpty(filePath))
      {
        return DatabaseFileType.Other;
      }

      // Upper-casing makes the match case-insensitive, e.g. Data.xlsx and DATA.XLSX both count as
      // Excel.
      var extension = Path.GetExtension(filePath).ToUpperInvariant();
      return extension switch
      {
        ".XLSM" or ".XLS" or ".XLSX" => DatabaseFileType.Excel,
        ".CSV" or ".TXT" => DatabaseFileType.CsvTxt,
        _ => DatabaseFileType.Other,
      };
    }


    /// <summary>
    /// テーブル名とシートの対応付け辞書
    /// キー変更部印刷に使用するのでデータテーブルからＤＢを取得した場合にも
    /// 対応付けを迷わなくてよいようにテーブル名をキーとして生成する
    /// </summary>
    /// <param name="tables"></param>
    /// <returns></returns>
    private List<string> BuildSheetNames(string[] tables)
    {
      _sheetNamesDict.Clear();
      foreach (string table in tables)
      {
        // Only names ending in $ or $' are kept as sheets; TryAdd keeps the first table when two
        // give the same display name.
        if (table.EndsWith("$") || table.EndsWith("$'"))
        {
          _sheetNamesDict.TryAdd(DatabaseConverter.GetDisplaySheetName(table), table);
        }
      }
      return [.. _sheetNamesDict.Keys];
    }

    private bool OpenFile(string filePath, bool hdr)
    {
      if (string.IsNullOrEmpty(filePath))
      {
        return false;
      }
      return _ptDatabase.FileOpen(filePath, hdr);
    }
    private void CloseExcelConnection()
    {
      _ptDatabase.FileClose();
    }
    private (DataTable?, DatabaseReadResult) OpenTxt(string filePath, bool hdr, string delimiter)
    {
      try
      {
        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
        {
          return (null, DatabaseReadResult.OtherError);
        }
        // The stream is reused while the same path is read again and replaced when the path
        // changes.
        if (filePath != _csvTxtFileStream?.Name)
        {
          _csvTxtFileStream?.Close();
          _csvTxtFileStream = new(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
        // 2回目以降の読み込みの際にシークを行わないと２回目の読み込みに失敗するので２回目以降の読み込みの時のためにシークを行う
        _csvTxtFileStream.Seek(0, SeekOrigin.Begin);
        // A null encoding from the detector ends the read as an error.
        var encoding = FileKindUtil.GetTextFileEncoding(filePath);
        if (encoding == null)
        {
          return (null, DatabaseReadResult.OtherError);
        }
        using StreamReader reader = new(_csvTxtFileStream, encoding, true, -1, true);
        // The reader above leaves the shared stream open when disposed, so later reads can seek
        // back and reuse it.
        return CsvUtil.ReadCsvToDataTable(Path.GetFileName(filePath), reader, hdr, delimiter);
      }
      catch
      {
        // Any exception, including file access errors, becomes OtherError.
        return (null, DatabaseReadResult.OtherError);
      }
    }
  }
}
