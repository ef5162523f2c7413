/*
 * Runs the dialog for editing a grid of string cells before it becomes a CSV data source.
 * OnDialogOpened must run first: it supplies the edit-view loader and fills DatabaseSource with
 * initial data, the loader's current sheet or a blank table. It also pushes the first history
 * snapshot. Cut, paste, delete and serialize change the table in place, and each then stores an
 * XML snapshot in the UndoManager, which undo and redo read back into the same DataTable. OK
 * writes the table to CSV and either re-points the edit-view loader or, in deferred mode, returns
 * a pending connection with preview data. Closing stages a usage log and disposes the reactive
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using LbxViewBase.Wpf.Services;
using LbxViewBase.Wpf.Util;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels
{
    public class EditDatabaseViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// Cell text is cut to this length on paste and serialize, e.g. a 300-character value keeps
        /// its first 255 characters.
        /// </summary>
        public const int MaxLengthForCell = 255;

        /// <summary>
        /// X is the column, Y the row, and Width and Height count cells; a zero width or height
        /// means nothing is selected.
        /// </summary>
        private Rectangle _selectedCells = Rectangle.Empty;

        private readonly ILogManager _logManager;
        private readonly ITableSourceLoader _tableSourceLoaderForPreview;
        /// <summary>
        /// Assigned in OnDialogOpened, not in the constructor.
        /// </summary>
        private ITableSourceLoader _tableSourceLoaderForEditView;
        private readonly IWindowService _windowService;
        private readonly Preference _optionData;

        private readonly CompositeDisposable _disposables = [];
        private bool _hasMergedObjs;
        private bool _isEditDatabase;
        private bool _useFirstRowAsHeader;
        /// <summary>
        /// Counts serialize dialogs confirmed with OK and is reported in the close log.
        /// </summary>
        private int _serializeCount;

        /// <summary>
        /// Uses |=, so once any CSV paste came with more than one clipboard format, the flag stays
        /// true for the log.
        /// </summary>
        private bool _isPasteFormattedTable;
        private bool _deferConnect;
        /// <summary>
        /// Set when the dialog opens with supplied data, which lets OK run even before any edit.
        /// </summary>
        private bool _hasInitialData;

        /// <summary>
        /// Stays Cancel unless an OK path completes, and its string form is written to the close
        /// log.
        /// </summary>
        private ButtonResult _buttonResult = ButtonResult.Cancel;

        public DelegateCommand CancelCommand { get; }
        public DelegateCommand OKCommand { get; }
        public DelegateCommand SerializeCommand { get; }
        public DelegateCommand<DataGridRowEventArgs> LoadingRowCommand { get; }
        public DelegateCommand CutCommand { get; }
        public DelegateCommand CopyCommand { get; }
        public DelegateCommand PasteCommand { get; }
        public DelegateCommand KeyGesture_Delete { get; }
        public DelegateCommand KeyGesture_Undo { get; }
        public DelegateCommand KeyGesture_Redo { get; }
        public DelegateCommand ContextMenuOpened { get; }

        public ReactiveProperty<DataTable> DatabaseSource { get; }
        public ReactiveProperty<string> OkButtonText { get; }

        /// <summary>
        /// Reads and writes the top-left cell of the selection, so it needs a selection inside the
        /// table bounds.
        /// </summary>
        private string CurrentCell
        {
            get => DatabaseSource.Value.Rows[SelectedCells.Y][SelectedCells.X].ToString();
            set => DatabaseSource.Value.Rows[SelectedCells.Y][SelectedCells.X] = value;
        }

        public Rectangle SelectedCells
        {
            get => _selectedCells;
            // SerializeCommand depends on the selection size and the current cell, so its
            // availability is re-checked on every change.
            set
            {
                _selectedCells = value;
                SerializeCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Together with sizeOf below, this caps the memory taken by snapshots: each XML string is
        /// counted as 2 bytes per UTF-16 char.
        /// </summary>
        private const long MaxHistoryTotalSize = 512 * 1024 * 1024;
        public const int MaxHistoryCount = 32;
        /// <summary>
        /// needPushDefault is false, so the history starts empty and the first AddHistory in
        /// OnDialogOpened becomes the baseline. The manager keeps MaxHistoryCount + 1 entries, i.e.
        /// the baseline plus 32 undo steps.
        /// </summary>
        private readonly UndoManager<string> _history =
            new(maxCount: MaxHistoryCount,
                needPushDefault: false,
                sizeOf: xml => (long)xml.Length * 2,
                maxTotalSize: MaxHistoryTotalSize);
        /// <summary>
        /// Raised after undo or redo reloads the table in place, because the DataTable instance
        /// stays the same and DatabaseSource will not notify.
        /// </summary>
        public event Action HistoryChanged;

        public EditDatabaseViewModel(OptionModel optionModel, ITableSourceLoader tableSourceLoader, IDialogService dialogService, IWindowService windowService, IClipboardService clipboard, ILogManager logManager)
        {
            _optionData = optionModel.OptionData;
            _tableSourceLoaderForPreview = tableSourceLoader;
            _windowService = windowService;
            _logManager = logManager;
            _serializeCount = 0;
            _isPasteFormattedTable = false;

            DatabaseSource = new ReactiveProperty<DataTable>().AddTo(_disposables);
            OkButtonText = new ReactiveProperty<string>(Resource.DlgDbCnctOK).AddTo(_disposables);

            CutCommand = new DelegateCommand(
                () =>
                {
                    if (IsSelectionEmpty)
                    {
                        return;
                    }
                    // The selection is turned into CSV lines before it is cleared; in the reverse
                    // order the clipboard would get empty cells.
                    var convertedCsvData = CsvUtil.ConvertDataTableToCsvData(DatabaseSource.Value, SelectedCells);
                    ClearSelectedCells();

                    // The rows are joined with Environment.NewLine and stored under the CSV
                    // clipboard format that PasteCommand reads first.
                    var dataObject = new DataObject(DataFormats.CommaSeparatedValue, string.Join(Environment.NewLine, convertedCsvData));
                    clipboard.SetDataObject(dataObject);

                    AddHistory();
                },
                () => !IsSelectionEmpty);
            CopyCommand = new DelegateCommand(
                () =>
                {
                    if (IsSelectionEmpty)
                    {
                        return;
                    }
                    var convertedCsvData = CsvUtil.ConvertDataTableToCsvData(DatabaseSource.Value, SelectedCells);

                    var dataObject = new DataObject(DataFormats.CommaSeparatedValue, string.Join(Environment.NewLine, convertedCsvData));
                    clipboard.SetDataObject(dataObject);
                },
                () => !IsSelectionEmpty);
            PasteCommand = new DelegateCommand(
                () =>
                {
                    if (IsSelectionEmpty)
                    {
                        return;
                    }
                    // CSV clipboard data is pasted as a block starting at the selection's top-left
                    // cell. Without CSV, plain Unicode text goes into the single current cell.
                    var csvData = clipboard.GetData(DataFormats.CommaSeparatedValue) as string;

                    if (csvData is not null)
                    {
                        // The clipboard string is encoded to UTF-8 bytes so the CSV reader can
                        // consume it as a stream.
                        using var sr = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(csvData)));

                        var (clipboardData, _) = CsvUtil.ReadCsvToDataTable("", sr, false, ",");

                        // The block is clipped to the table's edges, not to the selection's size.
                        PasteDataTableData(clipboardData, DatabaseSource.Value, SelectedCells.Y, SelectedCells.X);
                        // If GetDataObject or GetFormats yields null, the comparison is false and
                        // the flag is left unchanged.
                        _isPasteFormattedTable |= clipboard.GetDataObject()?.GetFormats()?.Length > 1;
                    }
                    else
                    {
                        var text = clipboard.GetData(DataFormats.UnicodeText)?.ToString();
                        // Example: for 300 chars where index 254 is a high surrogate, the cut is
                        // at 254 so the surrogate pair isn't split; otherwise it is at 255.
                        if (text.Length > MaxLengthForCell)
                        {
                            // avoid Low Surrogate: \ud8xx\udcxx
                            var truncLength = char.IsHighSurrogate(text[MaxLengthForCell - 1]) ? MaxLengthForCell - 1 : MaxLengthForCell;
                            text = text[..truncLength];
                        }
                        // Pasting identical text returns before AddHistory, so no duplicate undo
                        // step is recorded.
                        if(text == CurrentCell)
                        {
                            return;
                        }
                        CurrentCell = text;
                    }
                    AddHistory();
                },
                () => !IsSelectionEmpty && ClipboardUtil.ExistPasteCsvOrPlainText(clipboard));
            KeyGesture_Delete = new DelegateCommand(
                () =>
                {
                    if (IsSelectionEmpty)
                    {
                        return;
                    }
                    ClearSelectedCells();
                    AddHistory();
                },
                () => !IsSelectionEmpty);
            KeyGesture_Undo = new DelegateCommand(
                () =>
                {
                    // Undo and redo only move the history cursor; LoadHistory then rebuilds the
                    // table from the snapshot at the new position.
                    if (_history.CanUndo)
                    {
                        _history.Undo();
                        LoadHistory();
                    }
                });
            KeyGesture_Redo = new DelegateCommand(
                () =>
                {
                    if (_history.CanRedo)
                    {
                        _history.Redo();
                        LoadHistory();
                    }
                });
            ContextMenuOpened = new DelegateCommand(
                () =>
                {
                    // Clipboard content and the selection may have changed since the last check,
                    // so the three menu commands re-evaluate their availability when the menu
                    // opens.
                    CutCommand.RaiseCanExecuteChanged();
                    CopyCommand.RaiseCanExecuteChanged();
                    PasteCommand.RaiseCanExecuteChanged();
                });
            CancelCommand = new DelegateCommand(
                () =>
                {
                    RequestClose(new DialogResult(ButtonResult.Cancel));
                });
            OKCommand = new DelegateCommand(
                () =>
                {
                    // In new mode, when the edit-view loader already points to a file, the user
                    // must confirm a new database; any answer but OK keeps the dialog open.
                    if (!string.IsNullOrEmpty(_tableSourceLoaderForEditView.FilePath) && !_isEditDatabase && _windowService.ShowSimpleQuestionDialog(Resource.MsgCreateNewDatabase) != ButtonResult.OK)
                    {
                        return;
                    }

                    // Deferred mode always writes to a new temp file. It builds preview data with
                    // the preview loader and hands the result back through the dialog parameters
                    // instead of connecting right away.
                    if (_deferConnect)
                    {
                        var tmpFileName = SaveCSVFile();

                        if (string.IsNullOrEmpty(tmpFileName))
                        {
                            return;
                        }

                        var previewData = _tableSourceLoaderForPreview.GenerateTableData(tmpFileName, "-", _useFirstRowAsHeader, DelimiterType.Comma).Item1;

                        // Clearing the history before RequestClose sets Count to 0, so the
                        // discard-edits question in CanCloseDialog, which Prism consults while
                        // closing, is skipped.
                        _history.Clear();
                        _buttonResult = ButtonResult.OK;
                        // With no preview data, the edit-view loader is connected to the temp file
                        // directly and the dialog closes with a plain OK.
                        if (previewData == null)
                        {
                            _tableSourceLoaderForEditView.CloseFile();
                            _tableSourceLoaderForEditView.SetDataSources(tmpFileName, "-", _useFirstRowAsHeader, DelimiterType.Comma);
                            RequestClose(new DialogResult(ButtonResult.OK));
                            return;
                        }
                        PendingDatabaseConnection pending = new()
                        {
                            FilePath = tmpFileName,
                            SheetName = "-",
                            UseFirstRowAsHeader = _useFirstRowAsHeader,
                            Delimiter = DelimiterType.Comma,
                            Data = previewData,
                        };
                        RequestClose(new DialogResult(ButtonResult.OK, new DialogParameters
                        {
                            { "PendingConnection", pending }
                        }));
                        return;
                    }

                    // Edit mode overwrites the file the loader had open; new mode passes "", so
                    // SaveCSVFile creates a temp file. The loader is closed before the save writes
                    // to that path.
                    var filePath = _isEditDatabase ? _tableSourceLoaderForEditView.FilePath : "";
                    _tableSourceLoaderForEditView.CloseFile();

                    var tempFileName = SaveCSVFile(filePath);
                    if (string.IsNullOrEmpty(tempFileName))
                    {
                        return;
                    }
                    _tableSourceLoaderForEditView.SetDataSources(tempFileName, "-", _useFirstRowAsHeader, DelimiterType.Comma);
                    _history.Clear();
                    _buttonResult = ButtonResult.OK;
                    RequestClose(new DialogResult(ButtonResult.OK));
                },
                () => _history.CanUndo || _history.HasDroppedOldest || _hasInitialData);
            LoadingRowCommand = new DelegateCommand<DataGridRowEventArgs>(LoadingRow);
            SerializeCommand = new DelegateCommand(
                () =>
                {
                    var dialogParam = new DialogParameters
                    {
                        { "CurrentCell", CurrentCell},
                        { "Columns", DatabaseSource.Value.Columns.Count - SelectedCells.X },
                        { "Rows", DatabaseSource.Value.Rows.Count - SelectedCells.Y },
                    };
                    // The serialize dialog gets the current cell text and the number of columns
                    // and rows from the selection to the table's edge. Its result is pasted with
                    // pasteEmpty false, so empty result cells leave the existing values in place.
                    dialogService.ShowDialog("SerializeView", dialogParam, result =>
                    {
                        if (result.Result == ButtonResult.OK)
                        {
                            PasteDataTableData(result.Parameters.GetValue<DataTable>("Result"), DatabaseSource.Value, SelectedCells.Y, SelectedCells.X, pasteEmpty: false);
                            AddHistory();
                            _serializeCount++;
                        }
                    });
                },
                () => SelectedCells.Width == 1 && SelectedCells.Height == 1 && !(string.IsNullOrEmpty(CurrentCell)));
        }

        /// <summary>
        /// Bottom and Right are exclusive (Y+Height, X+Width); e.g. X=1, Y=2, Width=2, Height=1
        /// clears row 2, columns 1 and 2.
        /// </summary>
        private void ClearSelectedCells()
        {
            for (int row = SelectedCells.Y; row < SelectedCells.Bottom; row++)
            {
                for (int col = SelectedCells.X; col < SelectedCells.Right; col++)
                {
                    DatabaseSource.Value.Rows[row][col] = null;
                }
            }
        }

        /// <summary>
        /// Copies source cells from the given row and column, stopping at the destination's last
        /// row and column. Example: a 3-row source pasted at row 8 of a 10-row table writes only
        /// rows 8 and 9.
        /// </summary>
        private static void PasteDataTableData(DataTable source, DataTable destination, int row, int col, bool pasteEmpty = true)
        {
            for (int r = 0; r < source.Rows.Count && r + row < destination.Rows.Count; r++)
            {
                for (int c = 0; c < source.Columns.Count && c + col < destination.Columns.Count; c++)
                {
                    // Null becomes "", so with pasteEmpty false a null source cell never
                    // overwrites.
                    var cellString = source.Rows[r][c]?.ToString() ?? "";
                    if (pasteEmpty || !string.IsNullOrEmpty(cellString))
                    {
                        cellString = cellString.Length > MaxLengthForCell ? cellString[..MaxLengthForCell] : cellString;
                        destination.Rows[row + r][col + c] = cellString;
                    }
                }
            }
        }

        /// <summary>
        /// Without a name, it creates a new random directory under the temp path and saves there as
        /// Database.csv. It returns "" after showing an error when saving fails, and callers then
        /// abort the close.
        /// </summary>
        private string SaveCSVFile(string fileName = "")
        {
            if (string.IsNullOrEmpty(fileName))
            {
                var tmpdir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(tmpdir);
                fileName = Path.Combine(tmpdir, "Database.csv");
            }
            var tmpFileName = fileName;

            if (!CsvUtil.SaveDataTableToCsvFile(tmpFileName, DatabaseSource.Value, _useFirstRowAsHeader))
            {
                // The %s placeholder in the resource text is replaced by the file path.
                var message = Resource.MsgFailedToSaveNewCsv.Replace("%s", tmpFileName);
                _windowService.ShowSimpleErrorDialog(message);
                return "";
            }

            return tmpFileName;
        }

        /// <summary>
        /// More than one snapshot means edits were made beyond the baseline, so the user must
        /// confirm discarding them. The count stays above one even after undoing back to the start.
        /// </summary>
        public bool CanCloseDialog()
        {
            if (_history.Count > 1)
            {
                var result = _windowService.ShowSimpleQuestionDialog(Resource.MsgCancelEditingDatabase);
                return result == ButtonResult.OK;
            }
            else
            {
                // With no edits, the dialog closes freely if the edit-view loader is connected or
                // there are no merged objects; otherwise the user must accept resetting the
                // database fields.
                return _tableSourceLoaderForEditView.IsConnected
                       || !_hasMergedObjs
                       || _windowService.ShowSimpleQuestionDialog(Resource.MsgCloseDb, message: Resource.MsgDbFieldReset) == ButtonResult.OK;

            }
        }

        /// <summary>
        /// Logs the mode, the final table size, the paste flag, the button result and the serialize
        /// count. It then closes the preview loader and disposes the reactive properties.
        /// </summary>
        public void OnDialogClosed()
        {
            var dbMode = _isEditDatabase ? DatabaseMode.Edit : DatabaseMode.New;
            _logManager.StageDatabaseEditLog(
                dbMode,
                DatabaseSource.Value.Rows.Count,
                DatabaseSource.Value.Columns.Count,
                _isPasteFormattedTable,
                _buttonResult.ToString(),
                _serializeCount
            );

            _tableSourceLoaderForPreview.CloseFile();
            _disposables.Dispose();
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Bool keys that were not passed read as false, which selects new mode and immediate
            // connection.
            _tableSourceLoaderForEditView = parameters.GetValue<TableSourceLoader>("TableSourceLoader");
            _hasMergedObjs = parameters.GetValue<bool>("HasMergedObjs");
            _isEditDatabase = parameters.GetValue<bool>("IsEditDatabase");
            _deferConnect = parameters.GetValue<bool>("deferConnect");
            // In deferred mode with mergeable objects, OK continues to another step, so its label
            // changes to the "next" text.
            if (_deferConnect && parameters.GetValue<bool>("hasMergeableObjs"))
            {
                OkButtonText.Value = Resource.DlgDbCnctNext;
            }
            // Only edit mode carries over the loader's header setting; new tables treat every row
            // as data.
            _useFirstRowAsHeader = _isEditDatabase && _tableSourceLoaderForEditView.UseFirstRowAsHeader;

            // Order of precedence: supplied initial data first, then the loader's current sheet in
            // edit mode, then a blank table sized from the preferences.
            if (parameters.GetValue<DataTable>("InitialData") is { } initialData)
            {
                _hasInitialData = true;
                // DataTable.WriteXml needs a table name, and AddHistory serializes this table
                // right after.
                initialData.TableName = "NewTable";
                DatabaseSource.Value = initialData;
            }
            else if (_isEditDatabase)
            {
                var table = _tableSourceLoaderForEditView.GetDataSource(_tableSourceLoaderForEditView.CurrentSheetName);
                DatabaseSource.Value = LbxViewBase.Wpf.Util.DatabaseConverter.CreateColumnNameConvertedDataTable(table);
            }
            else
            {
                DatabaseSource.Value = CreateNewDataTable(_optionData.Database.NewDatabaseColumn, _optionData.Database.NewDatabaseRow);
            }

            // Pushes the baseline snapshot that every later undo returns to.
            AddHistory();
        }

        /// <summary>
        /// Example: column=3, row=2 gives string columns F1, F2 and F3 and two rows of empty
        /// strings, named so that WriteXml works.
        /// </summary>
        private DataTable CreateNewDataTable(int column = 5, int row = 10)
        {
            var table = new DataTable("NewTable");
            table.Columns.AddRange([.. Enumerable.Range(1, column).Select(i => new DataColumn($"F{i}", typeof(string)))]);

            for (int i = 0; i < row; i++)
            {
                table.Rows.Add([.. Enumerable.Repeat("", column)]);
            }

            return table;
        }

        private void LoadingRow(DataGridRowEventArgs e)
        {
            // DataGrid row indexes start at 0, so the header shows them as 1-based row numbers.
            e.Row.Header = e.Row.GetIndex() + 1;
        }

        private bool IsSelectionEmpty
        {
            get
            {
                return SelectedCells.Width == 0 || SelectedCells.Height == 0;
            }
        }


        /// <summary>
        /// Serializes the whole table to XML and compares the StringBuilder with the current
        /// snapshot without building a string. An unchanged table is not pushed, which keeps undo
        /// steps meaningful.
        /// </summary>
        internal void AddHistory()
        {
            using var sw = new StringWriter();
            DatabaseSource.Value.WriteXml(sw);

            var sb = sw.GetStringBuilder();

            if (_history.CurrentItem is not null && sb.Equals(_history.CurrentItem.AsSpan()))
            {
                return;
            }

            var xml = sb.ToString();

            _history.Push(xml);

            OKCommand.RaiseCanExecuteChanged();
            SerializeCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Clear removes the rows but keeps the columns and the same DataTable instance, and
        /// ReadXml refills the rows from the snapshot at the cursor.
        /// </summary>
        private void LoadHistory()
        {
            using var sr = new StringReader(_history.CurrentItem);

            DatabaseSource.Value.Clear();

            DatabaseSource.Value.ReadXml(sr);

            HistoryChanged?.Invoke();

            OKCommand.RaiseCanExecuteChanged();
            SerializeCommand.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// The title is fixed and doesn't depend on the mode.
        /// </summary>
        public string Title => Resource.DlgDatabaseEditTitle;
        public event Action<IDialogResult> RequestClose;
    }
}
