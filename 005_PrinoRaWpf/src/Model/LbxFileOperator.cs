/*
 * Manages saving and opening of the label being edited, either as a plain .lbx file written by
 * ILbx.Save or as a .lbxs package written by SaveLbxsFileAgent. CurrentLbxfilePath and IsLbxs
 * decide which route SaveLbxFile takes and which formats the save dialog offers. Every successful
 * save goes through OnSave, which raises Saved, clears the edit counter and records the file in
 * the recent list. An EditLayoutCounter built on the undo manager tells whether there are unsaved
 * edits. The static IsRestarting flag, shared by all instances, turns the unsaved-changes prompt
 * off, and the work folder path serves exporting and database location checks.
 */
using LibLbx;
using PrinoRa.Wpf.Services;
using LbxViewBase.Wpf.Models;
using System;
using System.IO;
using System.Text.Json;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.ViewModels;
using PrinoRa.Wpf.Utils;

namespace PrinoRa.Wpf.Model;

public class LbxFileOperator : IDisposable
{
    /// <summary>
    /// Static, so once SetIsRestarting sets it, it affects every instance; nothing here sets it
    /// back to false.
    /// </summary>
    public static bool IsRestarting { get; private set; }
    /// <summary>
    /// True when the label is in .lbxs form. It is set from the loaded file's extension, by a .lbxs
    /// save, or temporarily by SaveTempLbxsFile.
    /// </summary>
    public bool IsLbxs { get; private set; }

    /// <summary>
    /// Null or empty until the label has a file; in that case SaveLbxFile falls back to the save-as
    /// dialog.
    /// </summary>
    public string CurrentLbxfilePath;
    private string _currentLbxName;
    /// <summary>
    /// Path the label was loaded from, replaced by the saved path in OnSave; null means nothing has
    /// been loaded or saved yet.
    /// </summary>
    private string _loadFilePath;

    private readonly ILbx _lbx;
    private readonly IWin32Service _win32Service;
    private readonly IWindowService _windowService;
    private readonly Model.OptionModel _optionModel;
    private readonly IUndoManager _undoManager;
    private readonly EditLayoutCounter _editLayoutCounter;
    private readonly IApplicationInfoService _applicationInfoService;
    private readonly SaveLbxsFileAgent _saveLbxsFileAgent;
    /// <summary>
    /// Folder holding the .lbxs contents; GetExportPath reads config.json from it and
    /// IsDatabaseInWorkFolder compares against it.
    /// </summary>
    private readonly string _currentLbxsWorkPath;

    public bool IsExportEnabled
    {
        get
        {
            // Export needs a label already saved to a file and in .lbxs form.
            return CurrentLbxfilePath != null && IsLbxs;
        }
    }

    public bool IsOpenDatabaseEnabled
    {
        get
        {
            // Disabled only for a .lbxs label that has not been saved to a file yet.
            return CurrentLbxfilePath != null || !IsLbxs;
        }
    }

    public bool IsNewDatabaseEnabled
    {
        get
        {
            // Allowed for a label never loaded or saved, or for any .lbxs label.
            return _loadFilePath == null || IsLbxs;
        }
    }

    /// <summary>
    /// For example, a DatabaseFileName of "data.csv" has no directory part and gives true, while
    /// "C:\db\data.csv" or an empty name gives false.
    /// </summary>
    public bool IsEditDatabaseEnabled
    {
        get
        {
            // フルパスが設定されていない場合、ワークフォルダにあるdatabaseを参照している
            return
                !string.IsNullOrEmpty(_lbx.DatabaseFileName) &&
                string.IsNullOrEmpty(Path.GetDirectoryName(_lbx.DatabaseFileName));
        }
    }

    /// <summary>
    /// Raised with the label's file name after each successful save and after SaveTempLbxsFile.
    /// </summary>
    public event EventHandler<string> Saved;
    public LbxFileOperator(ILbx lbx, IWin32Service win32Service, Model.OptionModel optionModel, IUndoManager undoManager, IApplicationInfoService applicationInfoService, string currentPath, IWindowService windowService, string currentLbxName, SaveLbxsFileAgent saveLbxsFileAgent, string loadFilePath, string currentLbxsWorkPath)
    {
        _lbx = lbx;
        _win32Service = win32Service;
        _optionModel = optionModel;
        _undoManager = undoManager;
        // The counter is built on the undo manager and is disposed together with this object in
        // Dispose.
        _editLayoutCounter = new EditLayoutCounter(_undoManager);
        _applicationInfoService = applicationInfoService;
        CurrentLbxfilePath = currentPath;
        _windowService = windowService;
        _currentLbxName = currentLbxName;
        _saveLbxsFileAgent = saveLbxsFileAgent;
        _currentLbxsWorkPath = currentLbxsWorkPath;
        _loadFilePath = loadFilePath;
        // Without a load path IsLbxs stays false; the extension check ignores case, so ".LBXS"
        // counts as well.
        if(!string.IsNullOrEmpty(loadFilePath))
        {
            IsLbxs = Path.GetExtension(loadFilePath).ToLower() is ".lbxs";
        }
    }

    public void Dispose()
    {
        this._editLayoutCounter.Dispose();
    }

    /// <summary>
    /// Lbxの保存を行います
    /// </summary>
    /// <returns>保存成功したかどうか。ファイル名が決められなかった場合にもfalseが返ります。</returns>
    public bool SaveLbxFile()
    {
        // Order matters: a missing path, then a wrong extension, then a missing or read-only file
        // each divert to the save-as dialog before any direct save is tried.
        if (string.IsNullOrEmpty(CurrentLbxfilePath))
        {
            return this.SaveAsLbxFile();
        }

        // Any other extension gets ".lbx" appended to build a suggested name. For example,
        // "layout.txt" becomes "layout.txt.lbx", which SaveAsLbxFile trims back to "layout.txt" as
        // the proposed name.
        if (Path.GetExtension(CurrentLbxfilePath).ToLower() != ".lbx" && Path.GetExtension(CurrentLbxfilePath).ToLower() != ".lbxs")
        {
            String fileName = Path.GetFileName(CurrentLbxfilePath);
            fileName += ".lbx";
            return this.SaveAsLbxFile(fileName);
        }

        if (!File.Exists(CurrentLbxfilePath) || new FileInfo(CurrentLbxfilePath).IsReadOnly)
        {
            return this.SaveAsLbxFile();
        }

        var ret = false;
        // At most one of these two checks matches, and the check above guarantees that one does.
        if (Path.GetExtension(CurrentLbxfilePath).ToLower() == ".lbx")
        {
            ret = this._lbx.Save(this.CurrentLbxfilePath);
        }
        if (Path.GetExtension(CurrentLbxfilePath).ToLower() == ".lbxs")
        {
            ret = this._saveLbxsFileAgent.SaveLbxsFile(CurrentLbxfilePath, isExporting: false, isDBSave: true);
        }
        if (ret)
        {
            OnSave(this.CurrentLbxfilePath);
        }
        else
        {
            // Only direct saves show the error here; the save-as route reports its own failures
            // inside the dialog callback.
            this._windowService.ShowSaveErrorDialog();
        }
        return ret;
    }

    public bool SaveAsLbxFile(string initFileName = "")
    {
        // With no suggested name the dialog proposes the ELbTitleLayout resource text; otherwise
        // it proposes the given name without its extension.
        var fileName = string.IsNullOrEmpty(initFileName) ? Properties.Resx.Resource.ELbTitleLayout : Path.GetFileNameWithoutExtension(initFileName);
        var filter = Properties.Resx.Resource.DlgSaveAsFilter + "|" + Properties.Resx.Resource.DlgSaveAsFilter2;
        // A .lbxs label can only be saved as .lbxs, so the .lbx choice is removed and filter index
        // 1 then means .lbxs.
        if (IsLbxs)
        {
            filter = Properties.Resx.Resource.DlgSaveAsFilter2;
        }
        // ret becomes true only inside the callback after a save succeeds, so a dialog that does
        // not call back, or any early return, leaves it false.
        var ret = false;
        this._win32Service.SaveFileDialog(Properties.Resx.Resource.DlgSaveAsTitle,
            filter,
            fileName,
            (filePath, filterIndex) =>
            {
                if (!IsLbxs && filterIndex == 1)
                {
                    if (Path.GetExtension(filePath).ToLower() != ".lbx")
                    {
                        // When the extension is added here, an existing file with the new name is
                        // not overwritten; the error dialog is shown and nothing is saved.
                        filePath += ".lbx";
                        if (File.Exists(filePath))
                        {
                            this._windowService.ShowSaveErrorDialog();
                            return;
                        }
                    }
                    if (!this._lbx.Save(filePath))
                    {
                        this._windowService.ShowSaveErrorDialog();
                        return;
                    }
                }
                else if ((this.IsLbxs && filterIndex == 1) || filterIndex == 2)
                {
                    if (Path.GetExtension(filePath).ToLower() != ".lbxs")
                    {
                        filePath += ".lbxs";
                        if (File.Exists(filePath))
                        {
                            this._windowService.ShowSaveErrorDialog();
                            return;
                        }
                    }
                    if (!this._saveLbxsFileAgent.SaveLbxsFile(filePath, isExporting: false, isDBSave: true))
                    {
                        this._windowService.ShowSaveErrorDialog();
                        return;
                    }
                    // After a .lbxs save the label stays in .lbxs form, which narrows later save
                    // dialogs to .lbxs only.
                    IsLbxs = true;
                }

                ret = true;
                // The path changes only after a successful save, so a failed save keeps the
                // previous file as current.
                this.CurrentLbxfilePath = filePath;
                OnSave(this.CurrentLbxfilePath);
            },
            this._optionModel.OptionData.BasePath.LayoutPath
            );
        return ret;
    }
    
    public void SaveTempLbxsFile()
    {
        // A random name in the temp folder keeps the throwaway package from clashing with other
        // files; it is deleted right after writing.
        var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".lbxs");
        this._saveLbxsFileAgent.SaveLbxsFile(path, isExporting: false, isDBSave: false);
        File.Delete(path);
        // The save left the database in the work folder, where the label now finds it by its name.
        _lbx.DatabaseFileName = Path.GetFileName(_lbx.DatabaseFileName);
        // IsLbxs is set without changing CurrentLbxfilePath; ClearTempLbxsState recomputes it from
        // that path's extension.
        IsLbxs = true;
        // Under the same name, so listeners ask again what the database in the work folder enables.
        this.Saved?.Invoke(this, this._currentLbxName);
    }

    public void ClearTempLbxsState()
    {
        // A null path gives a null extension, and so false.
        IsLbxs = Path.GetExtension(CurrentLbxfilePath)?.ToLower() == ".lbxs";
    }

    public bool IsDatabaseInWorkFolder(string databaseFilePath)
    {
        // Either path being empty gives false, so nothing counts as in the work folder before a
        // work folder exists.
        if (string.IsNullOrEmpty(databaseFilePath)
            || string.IsNullOrEmpty(this._currentLbxsWorkPath))
        {
            return false;
        }
        // Compares the database's full directory with the full work folder path, ignoring case.
        // For example, work folder "C:\w" matches "C:\w\data.csv" but not "C:\w\sub\data.csv".
        return string.Equals(Path.GetDirectoryName(Path.GetFullPath(databaseFilePath)),
            Path.GetFullPath(this._currentLbxsWorkPath),
            StringComparison.OrdinalIgnoreCase);
    }

    protected virtual void OnSave(string filepath)
    {
        // Listeners get the new file name first; then the edit counter is cleared and the
        // recent-file entry is stamped with the current time.
        _currentLbxName = Path.GetFileName(filepath);
        this.Saved?.Invoke(this, this._currentLbxName);
        _editLayoutCounter.Reset();
        _applicationInfoService.AddOrChangeLatestFileAccessInfo(new LbxFileAccessInfo { Path = filepath, AccessOrPrintDate = DateTime.Now });
        // Recording the saved path here makes IsNewDatabaseEnabled depend only on IsLbxs from now
        // on.
        _loadFilePath = filepath;
    }

    public void OpenLbxFile(IWindowService launcher)
    {
        var filter = Properties.Resx.Resource.DlgOpenLbxFilterAll + "|" +
                     Properties.Resx.Resource.DlgOpenLbxFilter + "|" +
                     Properties.Resx.Resource.DlgOpenLbxFilter2;

        this._win32Service.OpenFileDialog(Properties.Resx.Resource.DlgOpenLbxTitle,
            filter,
            (filename) =>
            {
                // The chosen file is not loaded into this window; the launcher opens a main window
                // for it as a LoadFileType.Other load.
                launcher.LaunchMainWindowFromLbxFile(new LoadFileModel(LoadFileType.Other, filename));
            },
            this._optionModel.OptionData.BasePath.LayoutPath,
            false
            );
    }

    /// <summary>
    /// loadしたファイルから何かしら変更したかどうか
    /// </summary>
    /// <returns></returns>
    public bool ShouldShowFileNotSaveDialog()
    {
        // 何の変更もないなら保存問い合わせは出さない
        if (this._editLayoutCounter.IsZero || IsRestarting)
        {
            // A pending restart also suppresses the prompt, whatever has been edited.
            return false;
        }

        return true;
    }

    /// <summary>
    /// 保存するかどうかのダイアログを出します。falseを返したら処理を打ち切ってください。
    /// </summary>
    /// <param name="vm"></param>
    /// <param name="isAvailableNow">今これが表示できるのか</param>
    /// <returns></returns>
    public bool ShowFileNotSaveDialog(MainViewModel vm, bool isAvailableNow)
    {
        // True means the caller may go on. No leaves it true, Yes makes it the save result, and
        // Cancel or closing the dialog makes it false; this relies on the dialog calling back
        // before it returns.
        var notRun = true;
        this._windowService.ShowFileNotSaveDialog(ret =>
        {
            if (ret == ButtonResult.Cancel || ret == ButtonResult.None)
            {
                notRun = false;
                return;
            }

            if (ret == ButtonResult.Yes)
            {
                // A cancelled or failed save stops the caller from going on, so unsaved edits are
                // not discarded.
                notRun = this.SaveLbxFile();
            }
        }, this._currentLbxName, vm, isAvailableNow);

        return notRun;
    }

    public (bool, string, string) GetExportPath()
    {
        bool ret = false;
        string tempLbxPath = string.Empty;
        string tempCsvPath = string.Empty;
        // The temporary package is named after the current label; for example, "Label1.lbx"
        // becomes "Label1.lbxs" in the work folder.
        var tempLbxsPath = Path.Combine(_currentLbxsWorkPath, Path.GetFileNameWithoutExtension(this._currentLbxName) + ".lbxs");
        try
        {
            if (this._saveLbxsFileAgent.SaveLbxsFile(tempLbxsPath, isExporting: true, isDBSave: false))
            {
                // config.json in the work folder names the label file and an optional CSV file,
                // and each name is joined to the work folder path.
                var lbxsConfig = JsonSerializer.Deserialize<LbxsConfig>(File.ReadAllText(Path.Combine(_currentLbxsWorkPath, "config.json")));
                if (lbxsConfig != null)
                {
                    tempLbxPath = Path.Combine(_currentLbxsWorkPath, lbxsConfig.CurrentLbx);
                    if (!string.IsNullOrEmpty(lbxsConfig.CurrentCsv))
                    {
                        tempCsvPath = Path.Combine(_currentLbxsWorkPath, lbxsConfig.CurrentCsv);
                    }
                    ret = true;
                }
            }
        }
        catch
        {
            // Any failure while saving or reading the config returns false, along with any paths
            // set before the failure.
            ret = false;
        }
        finally
        {
            // The temporary package is deleted whether or not the export succeeded.
            if (File.Exists(tempLbxsPath))
            {
                File.Delete(tempLbxsPath);
            }
        }
        return (ret, tempLbxPath, tempCsvPath);
    }

    public static void SetIsRestarting()
    {
        // This is a one-way switch, read by ShouldShowFileNotSaveDialog on every instance.
        IsRestarting = true;
    }
}
