using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using LibLbx;
using PrinoRa.Wpf.Services;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// Saves the label being edited as an lbxs bundle: the label, the connected database sheet as CSV
/// and a config.json naming both are written into the work folder and packed into the bundle.
/// </summary>
public class SaveLbxsFileAgent
{
    private readonly ILbxsHelperService _lbxsHelperService;
    private readonly ILbxFactoryService _lbxFactoryService;
    private readonly ILbxObjectHandler _lbxObjectHandler;
    private readonly ILbx _lbx;
    private readonly ITableSourceLoader _tableSourceLoader;
    private readonly Database _databaseOptions;
    private readonly string _workDirPath;

    public SaveLbxsFileAgent(ILbxsHelperService lbxsHelperService, ILbxFactoryService lbxFactoryService, ILbxObjectHandler lbxObjectHandler,
        ILbx lbx, ITableSourceLoader tableSourceLoader, Database databaseOptions, string workDirPath)
    {
        _lbxsHelperService = lbxsHelperService;
        _lbxFactoryService = lbxFactoryService;
        _lbxObjectHandler = lbxObjectHandler;
        _lbx = lbx;
        _tableSourceLoader = tableSourceLoader;
        _databaseOptions = databaseOptions;
        _workDirPath = workDirPath;
    }

    /// <summary>
    /// Writes the bundle to <paramref name="filePath"/> with the connected sheet as CSV: named after
    /// the bundle with <paramref name="isDBSave"/>, otherwise after the label's database and kept in
    /// the work folder. When exporting, the label, CSV and config.json stay in the work folder for
    /// the caller to read; otherwise they are removed once packed.
    /// </summary>
    public bool SaveLbxsFile(string filePath, bool isExporting, bool isDBSave)
    {
        Directory.CreateDirectory(_workDirPath);
        var name = Path.GetFileNameWithoutExtension(filePath);
        var config = new LbxsConfig { CurrentLbx = name + ".lbx" };
        var lbxPath = Path.Combine(_workDirPath, config.CurrentLbx);
        var csvPath = string.Empty;
        var configPath = Path.Combine(_workDirPath, "config.json");
        // The label inside refers to its bundled CSV by the name it has there, so reopening the
        // bundle finds it beside the label; the open label keeps its own database.
        var (dbFileName, dbTableName) = (_lbx.DatabaseFileName, _lbx.DatabaseTableName);
        try
        {
            if (_tableSourceLoader.IsConnected
                && _tableSourceLoader.GetDataSource(_tableSourceLoader.CurrentSheetName) is { } table)
            {
                config.CurrentCsv = isDBSave ? name + ".csv" : Path.ChangeExtension(Path.GetFileName(_tableSourceLoader.FilePath), ".csv");
                csvPath = Path.Combine(_workDirPath, config.CurrentCsv);
                // A reopened bundle's own CSV is already this file, held open by the loader.
                if (csvPath != _tableSourceLoader.FilePath)
                {
                    File.WriteAllText(csvPath, ToCsv(table), Encoding.UTF8);
                }
                _lbxObjectHandler.ChangeDatabaseFileNameWithoutCheck(config.CurrentCsv, config.CurrentCsv);
            }

            var saved = _lbx.Save(lbxPath);
            if (csvPath != string.Empty)
            {
                _lbxObjectHandler.ChangeDatabaseFileNameWithoutCheck(dbFileName, dbTableName);
            }
            if (!saved)
            {
                return false;
            }

            File.WriteAllText(configPath, JsonSerializer.Serialize(config));
            return _lbxsHelperService.SaveLbxs(filePath, lbxPath, csvPath, configPath);
        }
        finally
        {
            if (!isExporting)
            {
                foreach (var path in new[] { lbxPath, isDBSave ? csvPath : "", configPath }.Where(path => File.Exists(path) && path != _tableSourceLoader.FilePath))
                {
                    File.Delete(path);
                }
            }
        }
    }

    /// <summary>
    /// One line per record, values formatted by the database options; the column names lead when the
    /// first row is the header.
    /// </summary>
    private string ToCsv(DataTable table)
    {
        var sb = new StringBuilder();
        var columns = table.Columns.Cast<DataColumn>().ToList();
        if (_tableSourceLoader.UseFirstRowAsHeader)
        {
            sb.AppendLine(string.Join(",", columns.Select(c => Quote(c.ColumnName))));
        }
        foreach (DataRow row in table.Rows)
        {
            sb.AppendLine(string.Join(",", columns.Select(c => Quote(
                DatabaseConverter.FormatData(row[c], _databaseOptions.DataType, _databaseOptions.TimeType, _databaseOptions.IsNumberSeparator)))));
        }
        return sb.ToString();
    }

    private static string Quote(string value) =>
        value.IndexOfAny([',', '"', '\r', '\n']) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
}
