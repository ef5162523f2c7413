/*
 * Drives the database page: it shows the current sheet of a table source in a grid, filters and
 * searches its rows, and keeps check marks and visibility in step with the object handler. The
 * constructor builds the reactive properties, commands and event subscriptions. The collaborators
 * (loader, handler, file operator, merge fields, undo manager) arrive later as navigation
 * parameters in OnNavigatedTo, so every path that uses them either null-checks or starts from
 * navigation. Each sheet is copied into a display DataTable with two added bool columns, one for
 * the check mark and one for visibility. ApplyVisibility writes the visibility column from the
 * per-sheet filter conditions and the search options, and ReflectVisibility copies the visible row
 * numbers to the handler. Subscriptions, event handlers and the highlight controller are collected
 * in _disposables and released together in Destroy.
 */
using LbxViewBase.Wpf.Interface;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.Events;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using PrinoRa.Wpf.Views;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Regions;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Point = System.Windows.Point;

namespace PrinoRa.Wpf.ViewModels
{
    /// <summary>
    /// DatabasePageのModel
    /// </summary>
    public class DatabaseViewModel : BindableBase, INavigationAware, IDestructible
    {
        /// <summary>
        /// Set from navigation parameters in OnNavigatedTo and null until then; the constructor's
        /// lambdas read these fields when they run, not when they are created.
        /// </summary>
        private ITableSourceLoader _tableSourceLoader;
        private ILbxObjectHandler _lbxObjectHandler;
        private LbxFileOperator _lbxFileOperator;
        private MergeFieldProperty _mergeFieldProperty;
        private IOperationDelegate _operationDelegate;
        /// <summary>
        /// Mouse position saved by PreviewMouseDown; PreviewMouseMove compares against it to decide
        /// when a header drag has started.
        /// </summary>
        private Point _startDragPoint;
        private IUndoManager _undoManager;
        private DatabaseColumnHighlightController _highlightController;
        private readonly IPrintSessionStore _printSessionStore;
        private readonly IDialogService _dialogService;

        // DatabaseGridのDataSource
        public ReactiveProperty<DataTable> DatabaseSource { get; }
        // Databaseビューのヘッダーに表示するデータベース名
        public ReactiveProperty<string> DatabaseName { get; }
        /// <summary>
        /// Full path of the database file; it is shown only when DatabaseFilePathVisible is true,
        /// which SetTableSource sets when the file is outside the work folder.
        /// </summary>
        public ReactiveProperty<string> DatabaseFilePath { get; }
        public ReactiveProperty<bool> DatabaseFilePathVisible { get; }
        // シート選択のコンボボックスに表示するシート名の一覧
        public ObservableCollection<string> SheetNames { get; }
        // コンボボックスで選択したシート名
        public ReactiveProperty<string> SelectedSheet { get; }
        // Dataviewのヘルプボタンを押下して表示するヘルプのイメージ
        public ReactiveProperty<bool> HelpIsChecked { get; }
        // Dataviewビューのヘッダーに表示するシート名のボタンの表示/非表示
        public ReactiveProperty<bool> SheetIsVisible { get; }
        // 検索ボックスのテキスト（入力と同時にフィルタへ反映）
        public ReactiveProperty<string> SearchText { get; }
        // 検索語のハイライト表示用テキスト（入力をデバウンスして反映。IME変換中は入力と同時に更新されてしまうのを防ぐ）
        public ReactiveProperty<string> SearchHighlightText { get; }
        // 検索オプション（大文字小文字の区別 / 完全一致）
        public ReactiveProperty<bool> SearchCaseSensitive { get; }
        /// <summary>
        /// When this option or SearchCaseSensitive changes after the first value, ApplyVisibility
        /// runs again at once, without waiting for the search debounce.
        /// </summary>
        public ReactiveProperty<bool> SearchExactMatch { get; }
        // 検索オプション用ポップアップの開閉
        public ReactiveProperty<bool> IsSearchOptionPopupOpen { get; }
        // 絞り込み（フィルタ）ダイアログ
        public DelegateCommand OpenFilterDialogCommand { get; }
        // 適用中のフィルタ条件数
        public ReactiveProperty<int> ActiveFilterCount { get; }
        // データグリッドで選択されている行
        public ObservableCollectionExtended<int> SelectedIndexes { get; set; }
        // 先頭列ヘッダーのチェック状態（一部チェックはnull）
        public ReactiveProperty<bool?> HeaderCheckState { get; }
        // データベース列のハイライト表示（View側が購読する）
        public event Action<int> ShowDatabaseColumnHighlight;
        // メニューバーに表示する結合フィールド項目の一覧
        public ObservableCollection<BindableBase> JoinedFieldMenuCollection { get; set; } = new ObservableCollection<BindableBase>();
        // シートごとの絞り込み条件（メモリ上のみ。ファイルへは保存しない）
        private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyList<ColumnFilterCondition>> _sheetFilters
            = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyList<ColumnFilterCondition>>();
        /// <summary>
        /// Owns every subscription plus the cleanup action added in OnNavigatedTo; disposing it in
        /// Destroy detaches all handlers at once.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        public DelegateCommand NewDatabaseCommand { get; }
        public DelegateCommand EditDatabaseCommand { get; }
        public DelegateCommand OpenMergeFieldCommand { get; }
        public DelegateCommand<string> SetJoinedFieldCommand { get; }
        public DelegateCommand<string> DeleteJoinedFieldCommand { get; }
        public DelegateCommand CloseDatabaseCommand { get; }
        public DelegateCommand SwitchDatabaseCommand { get; }
        public DelegateCommand<MouseEventArgs> PreviewMouseMoveCommand { get; }
        public DelegateCommand<MouseEventArgs> PreviewMouseDownCommand { get; }
        public DelegateCommand<MouseEventArgs> MouseLeaveCommand { get; }
        // 先頭列のヘッダーをクリックして「すべて選択 / 解除」を切り替える
        public DelegateCommand ToggleHeaderCheckCommand { get; }
        // 選択行にマーク（チェック）
        public DelegateCommand MarkOnCommand { get; }
        // 選択行のマーク（チェック）を解除
        public DelegateCommand MarkOffCommand { get; }
        // 検索テキストのクリア
        public DelegateCommand ClearSearchCommand { get; }
        /// <summary>
        /// The dialog service and window service are captured by the command lambdas; the print
        /// session store is reset when the database is closed.
        /// </summary>
        public DatabaseViewModel(IDialogService dialogService, IWindowService windowService, IPrintSessionStore printSessionStore, IEventAggregator eventAggregator)
        {
            _printSessionStore = printSessionStore;
            _dialogService = dialogService;
            SheetIsVisible = new ReactiveProperty<bool>(false).AddTo(_disposables);
            HelpIsChecked = new ReactiveProperty<bool>(false).AddTo(_disposables);
            HeaderCheckState = new ReactiveProperty<bool?>(false).AddTo(_disposables);
            DatabaseSource = new ReactiveProperty<DataTable>().AddTo(_disposables);
            DatabaseName = new ReactiveProperty<string>("Database").AddTo(_disposables);
            DatabaseFilePath = new ReactiveProperty<string>("").AddTo(_disposables);
            DatabaseFilePathVisible = new ReactiveProperty<bool>(false).AddTo(_disposables);
            // Built with only RaiseLatestValueOnSubscribe, so a repeated value still reaches the
            // subscriber; the subscriber itself filters out values equal to the loader's current
            // sheet.
            SelectedSheet = new ReactiveProperty<string>(null, ReactivePropertyMode.RaiseLatestValueOnSubscribe).AddTo(_disposables);
            SheetNames = new ObservableCollection<string>();
            SearchText = new ReactiveProperty<string>("").AddTo(_disposables);
            SearchHighlightText = new ReactiveProperty<string>("").AddTo(_disposables);
            SearchCaseSensitive = new ReactiveProperty<bool>(false).AddTo(_disposables);
            SearchExactMatch = new ReactiveProperty<bool>(false).AddTo(_disposables);
            IsSearchOptionPopupOpen = new ReactiveProperty<bool>(false).AddTo(_disposables);
            ActiveFilterCount = new ReactiveProperty<int>(0).AddTo(_disposables);
            ClearSearchCommand = new DelegateCommand(() => SearchText.Value = "");
            OpenFilterDialogCommand = new DelegateCommand(OpenFilterDialog);
            // Both aggregator events carry a loader, and this view model reacts only when it is
            // the same loader it got from navigation; before navigation _tableSourceLoader is
            // null, so Equals fails and the event is ignored.
            eventAggregator.GetEvent<OpenDatabaseFilterEvent>().Subscribe((loader) =>
            {
                if (loader is null || !loader.Equals(_tableSourceLoader))
                {
                    return;
                }

                OpenFilterDialog();
            }).AddTo(_disposables);
            eventAggregator.GetEvent<DatabaseClosedEvent>().Subscribe((loader) =>
            {
                if (loader is null || !loader.Equals(_tableSourceLoader))
                {
                    return;
                }

                ResetSearchOptions();
            }).AddTo(_disposables);
            // Debounces typing: after typing "abc" quickly, one value "abc" arrives 300 ms after
            // the last key. The highlight text and the row filter then update together on the
            // synchronization context captured when the view model was built.
            SearchText
                .Throttle(TimeSpan.FromMilliseconds(300))
                .Select(text => text ?? "")
                .DistinctUntilChanged()
                .ObserveOn(System.Threading.SynchronizationContext.Current)
                .Subscribe(text =>
                {
                    SearchHighlightText.Value = text;
                    ApplyVisibility();
                }).AddTo(_disposables);
            // Skip(1) drops the value each property raises when subscribed, so only real option
            // changes re-filter the rows.
            Observable
                .Merge(SearchCaseSensitive.Skip(1), SearchExactMatch.Skip(1))
                .Subscribe(_ => ApplyVisibility()).AddTo(_disposables);
            SelectedSheet.Subscribe(x =>
            {
                // Null or empty values, including the one raised when the subscription is made,
                // and the sheet the loader already uses, return here. This is why SetTableSource
                // can set the current sheet without causing a reload.
                if (string.IsNullOrEmpty(x) || x == _tableSourceLoader.CurrentSheetName)
                {
                    return;
                }

                // If merged objects exist, the user must confirm first; on cancel, the combo box
                // is set back to the loader's sheet, and that nested notification stops at the
                // check above.
                if (_lbxObjectHandler.HasMergedObjs() && windowService.ShowSimpleQuestionDialog(
                        Resource.MsgChangeAnotherDb, null, Resource.MsgDbFieldReset) !=
                    ButtonResult.OK)
                {
                    SelectedSheet.Value = _tableSourceLoader.CurrentSheetName;
                    return;
                }
                _tableSourceLoader.CurrentSheetName = x;
                // Sets the loader's sheet before reloading so ResetDatabaseData and
                // CurrentSheetFilters both read the new sheet; the filter conditions saved for
                // that sheet, and the current search text, are then applied to the new table.
                ResetDatabaseData(true);
                // シート切替でDataTableは作り直されるため、現シートの絞り込みを再適用する
                ApplyVisibility();
            }).AddTo(_disposables);
            // Databaseメニューのコマンド群初期化
            NewDatabaseCommand = new DelegateCommand(() =>
            {
                // The callback runs after the connection is made and saves the temporary file,
                // because connecting records an undo point.
                DatabaseConnectFlow.ShowNewDatabaseFlow(dialogService, _lbxObjectHandler,
                    _tableSourceLoader, _mergeFieldProperty, () =>
                    {
                        // DB接続時にundopoint入るのでsave
                        _lbxFileOperator.SaveTempLbxsFile();
                    });
            }, () => _lbxFileOperator?.IsNewDatabaseEnabled == true);
            EditDatabaseCommand = new DelegateCommand(() =>
            {
                var param = new DialogParameters
                {
                    { "TableSourceLoader", _tableSourceLoader },
                    { "HasMergedObjs", _lbxObjectHandler.HasMergedObjs() },
                    { "IsEditDatabase", true }
                };
                // Passes the loader and the merged-object flag so the edit dialog works on the
                // same connection as this page.
                dialogService.ShowDialog(nameof(EditDatabaseView), param);
            },() => _lbxFileOperator?.IsEditDatabaseEnabled == true);
            OpenMergeFieldCommand = new DelegateCommand(() =>
            {
                DatabaseConnectFlow.ShowMergeFieldDialog(dialogService, _lbxObjectHandler, _mergeFieldProperty,
                    false);
            });
            // The command parameter is a field name; the Add menu item passes an empty string, and
            // existing joined-field items pass their own name.
            SetJoinedFieldCommand = new DelegateCommand<string>((fieldName) =>
            {
                var param = new DialogParameters
                {
                    { "MergeFieldProperty", _mergeFieldProperty },
                    { "TableSourceLoader", _tableSourceLoader },
                    { "lbxObjectHandler", _lbxObjectHandler },
                    { "fieldName", fieldName }
                };
                dialogService.ShowDialog(nameof(JoinedFieldView), param);
            }, (_) => _tableSourceLoader.IsConnected);
            DeleteJoinedFieldCommand = new DelegateCommand<string>((fieldName) =>
            {
                // Removing the field raises CollectionChanged on JoinedFieldList, which rebuilds
                // the menu through JoinedFieldsChangeHandler.
                _mergeFieldProperty.RemoveJoinedField(fieldName);
            });
            SwitchDatabaseCommand = new DelegateCommand(() =>
            {
                DatabaseConnectFlow.ShowImportDatabaseFlow(dialogService, _lbxObjectHandler,
                    _tableSourceLoader, _mergeFieldProperty);
            }, () => _lbxFileOperator?.IsOpenDatabaseEnabled == true);
            CloseDatabaseCommand = new DelegateCommand(() =>
            {
                // Nothing is cleared unless the user confirms with OK.
                if (windowService.ShowSimpleQuestionDialog(Resource.MsgCloseDb, null, Resource.MsgDbFieldReset) ==
                    ButtonResult.OK)
                {
                    // Clears the handler, loader, joined fields and temporary file state, then the
                    // in-memory filters and search. The print column state and undo history are
                    // reset last so nothing from the closed database remains.
                    _lbxObjectHandler.ClearDbInfo();
                    _tableSourceLoader.ClearData();
                    _mergeFieldProperty.JoinedFieldList.Clear();
                    _lbxFileOperator.ClearTempLbxsState();
                    // 絞り込み状態を初期化する
                    _sheetFilters.Clear();
                    SearchText.Value = "";
                    ResetSearchOptions();
                    ActiveFilterCount.Value = 0;
                    _printSessionStore.ResetDatabaseColumnState();
                    _undoManager.Clear();
                    _lbxObjectHandler.IsExternalInputFocused = false;
                }
            });
            PreviewMouseMoveCommand = new DelegateCommand<MouseEventArgs>(PreviewMouseMove);
            PreviewMouseDownCommand = new DelegateCommand<MouseEventArgs>(PreviewMouseDown);
            MouseLeaveCommand = new DelegateCommand<MouseEventArgs>(MouseLeave);
            ToggleHeaderCheckCommand = new DelegateCommand(ToggleHeaderCheck);
            MarkOnCommand = new DelegateCommand(() => MarkSelectedRecords(true));
            MarkOffCommand = new DelegateCommand(() => MarkSelectedRecords(false));
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Each entry is read with `as`, so a missing key or an entry of another type leaves
            // the field null rather than throwing here.
            _tableSourceLoader = navigationContext.Parameters["TableSourceLoader"] as ITableSourceLoader;
            _lbxObjectHandler = navigationContext.Parameters["LbxObjectHandler"] as ILbxObjectHandler;
            _lbxFileOperator = navigationContext.Parameters["LbxFileOperator"] as LbxFileOperator;
            _mergeFieldProperty = navigationContext.Parameters["MergeFieldProperty"] as MergeFieldProperty;
            _operationDelegate = navigationContext.Parameters["OperationDelegate"] as IOperationDelegate;
            // The cast is to the concrete UndoManager type, so an IUndoManager of any other type
            // also ends up as null.
            _undoManager = navigationContext.Parameters["UndoManager"] as UndoManager;
            // A new highlight controller is created on each navigation and added to _disposables,
            // so Destroy disposes it.
            _highlightController =
                new DatabaseColumnHighlightController(_lbxObjectHandler).AddTo(_disposables);

            // These handlers connect loader updates, saves and joined-field changes to this view
            // model; the cleanup action below removes each of them.
            _tableSourceLoader.UpdateDataEvent += DatabaseChanged;
            _lbxFileOperator.Saved += LbxFileSaved;
            _mergeFieldProperty.JoinedFieldList.CollectionChanged += JoinedFieldsChangeHandler;
            // The handler's collection is used directly, so grid selection and the handler share
            // one instance.
            SelectedIndexes = _lbxObjectHandler.SelectedDatabaseRecordNumbers;
            _highlightController.ShowHighlightOnDatabaseView += OnDatabaseColumnHighlight;
            _highlightController.ShowHighlightOnLbxView += OnMergeFieldHighlight;
            // DatabaseSourceは購読側（OnDatabaseSourceChanged）がAddTo(_disposables)で保持する
            DatabaseSource.Subscribe(OnDatabaseSourceChanged).AddTo(_disposables);
            // Runs when _disposables is disposed, removing the handlers attached above and the
            // ColumnChanged handler on the current table.
            _disposables.Add(System.Reactive.Disposables.Disposable.Create(() =>
            {
                _tableSourceLoader.UpdateDataEvent -= DatabaseChanged;
                _lbxFileOperator.Saved -= LbxFileSaved;
                _highlightController.ShowHighlightOnDatabaseView -= OnDatabaseColumnHighlight;
                _highlightController.ShowHighlightOnLbxView -= OnMergeFieldHighlight;
                _mergeFieldProperty.JoinedFieldList.CollectionChanged -= JoinedFieldsChangeHandler;
                DetachObservedTable();
            }));
            // Only a connected loader fills the grid; otherwise the grid keeps its current table
            // until UpdateDataEvent fires.
            if (_tableSourceLoader.IsConnected)
            {
                SetTableSource();
            }

            UpdateJoinedFieldMenuCollection(_mergeFieldProperty.JoinedFieldList);
            RaiseDatabaseCommandsCanExecuteChanged();
        }

        // The file operator is set only in OnNavigatedTo and its database state has no change
        // notification, so these commands are asked again then, whenever the database changes and
        // after each save (the temporary one from any New Database puts the database in the work folder).
        private void RaiseDatabaseCommandsCanExecuteChanged()
        {
            // NewDatabase, EditDatabase and SwitchDatabase read flags on the file operator in
            // their CanExecute, so they are raised together.
            NewDatabaseCommand.RaiseCanExecuteChanged();
            EditDatabaseCommand.RaiseCanExecuteChanged();
            SwitchDatabaseCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// A save may change whether the database lies in the work folder, which affects the file
        /// operator's flags.
        /// </summary>
        private void LbxFileSaved(object sender, string fileName) => RaiseDatabaseCommandsCanExecuteChanged();

        /// <summary>
        /// The whole menu is rebuilt from the list on any kind of collection change, not patched
        /// item by item.
        /// </summary>
        private void JoinedFieldsChangeHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateJoinedFieldMenuCollection(_mergeFieldProperty.JoinedFieldList);
        }

        /// <summary>
        /// The handler always receives the raw table, the path, the original sheet name and the
        /// header setting. The grid table is rebuilt and the selection cleared only when the data
        /// really changed.
        /// </summary>
        private void ResetDatabaseData(bool databaseDataChanged = true)
        {
            System.Data.DataTable data = _tableSourceLoader.GetDataSource(_tableSourceLoader.CurrentSheetName);
            _lbxObjectHandler.SetDatabaseData(data, _tableSourceLoader.FilePath,
                _tableSourceLoader.GetOriginalSheetName(_tableSourceLoader.CurrentSheetName),
                _tableSourceLoader.UseFirstRowAsHeader, databaseDataChanged);
            if (databaseDataChanged)
            {
                DatabaseSource.Value = CreateDisplayTable(data);
                // Selection indexes refer to rows of the old table, so they are cleared when the
                // table is replaced.
                SelectedIndexes.Clear(); //データベースを再度タブを開いたときには先頭の行から始める必要がある
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes the region reuse this instance, so OnNavigatedTo can run on it
            // more than once.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void Destroy()
        {
            _disposables.Dispose();
        }

        /// <summary>
        /// Databaseに変更があったとき
        /// </summary>
        private void DatabaseChanged(bool databaseDataChanged)
        {
            // The file operator's flags may have changed, so the database commands are
            // re-evaluated as well.
            SetTableSource(databaseDataChanged);
            RaiseDatabaseCommandsCanExecuteChanged();
            if (databaseDataChanged)
            {
                // Undo points made against the old data are discarded only when the data itself
                // changed, not for display-only updates.
                _undoManager.Clear();
            }
        }

        /// <summary>
        /// Setting both values to false notifies the subscription in the constructor only when a
        /// value actually changes, and each change triggers ApplyVisibility.
        /// </summary>
        private void ResetSearchOptions()
        {
            SearchCaseSensitive.Value = false;
            SearchExactMatch.Value = false;
        }


        /// <summary>
        /// DataBaseデータをデータグリッドに設定する
        /// </summary>
        private void SetTableSource(bool databaseDataChanged = true)
        {
            // The sheet list is rebuilt from scratch each time, so it never keeps names from a
            // previous file.
            SheetNames.Clear();
            var sheetNames = _tableSourceLoader.SheetNames;
            var selectedSheet = _tableSourceLoader.CurrentSheetName;
            var filePath = _tableSourceLoader.FilePath;
            DatabaseName.Value = System.IO.Path.GetFileName(filePath);
            DatabaseFilePath.Value = filePath;
            // The path is shown only for a database outside the work folder, for example one
            // opened from another location rather than created with New Database.
            DatabaseFilePathVisible.Value = !_lbxFileOperator.IsDatabaseInWorkFolder(filePath);
            // The sheet combo box is shown only for Excel files.
            SheetIsVisible.Value = (_tableSourceLoader.GetFileType(filePath) == DatabaseFileType.Excel);
            if (sheetNames.Count == 0)
            {
                // With no sheets, the grid gets an empty table without the check and visibility
                // columns, so ApplyVisibility and the check methods return early for it; filters
                // and search are not reset on this path.
                DatabaseSource.Value = new System.Data.DataTable();
                return; // シートが一枚も無かったらここで帰る
            }

            SheetNames.AddRange(sheetNames);
            // _tableSourceLoader.CurrentSheetNameがSheetNames内に存在するかのチェック
            if (SheetNames.Contains(selectedSheet))
            {
                // This matches the loader's current sheet, so the SelectedSheet subscription
                // returns without reloading, and ResetDatabaseData below does the load.
                SelectedSheet.Value = selectedSheet; // その値が一覧内に存在するならそのシート名を表示
            }
            else
            {
                // This name differs from the loader's sheet, so the SelectedSheet subscription
                // switches and reloads (asking first if merged objects exist) before
                // ResetDatabaseData runs.
                SelectedSheet.Value = SheetNames[0]; // 存在しないなら先頭のシート名を表示
            }

            ResetDatabaseData(databaseDataChanged);
            // A new or reloaded database clears the filters of every sheet and the search. The
            // highlight text is set directly so it clears without waiting for the 300 ms debounce.
            if (databaseDataChanged)
            {
                // 新しいデータベースを（再）設定した場合は絞り込みを初期化する
                _sheetFilters.Clear();
                SearchText.Value = "";
                SearchHighlightText.Value = "";
                _previewClearedByFilter = false;
                ActiveFilterCount.Value = 0;
            }
            // Runs in both cases: with unchanged data, it applies the saved filters again to the
            // table already shown.
            ApplyVisibility();
            HelpIsChecked.Value = _tableSourceLoader.IsConnected;
        }

        private void PreviewMouseDown(MouseEventArgs e)
        {
            // Both this point and the one in PreviewMouseMove use GetPosition(null), so their
            // difference is measured in the same coordinates.
            _startDragPoint = e.GetPosition(null);
        }

        private void PreviewMouseMove(MouseEventArgs e)
        {
            // With the left button down, only a column-header drag is handled; otherwise the move
            // updates the column highlight.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                //列ヘッダーからのドラッグでない時は無視
                DataGridColumnHeader header = e.OriginalSource as DataGridColumnHeader;
                if (header is null)
                {
                    return;
                }

                // A drag starts only once the pointer moves past the system minimum on either
                // axis; with a minimum of 4, a move of 5 px to the side starts it and 3 px does
                // not.
                Point currentPos = e.GetPosition(null);
                // ドラッグしているかを判定
                if (Math.Abs(currentPos.X - _startDragPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(currentPos.Y - _startDragPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // The header serves as both drag source and drag data.
                    System.Windows.DragDrop.DoDragDrop(header, header, DragDropEffects.Move);
                    e.Handled = true; // 他のハンドラが呼ばれないようにする
                }
            }
            else
            {
                // -1 means the pointer is not over any cell and clears the highlight.
                int column = -1;
                DependencyObject dep = e.OriginalSource as DependencyObject;
                // Walks up the visual tree from the element under the pointer until a DataGridCell
                // is found or the root is passed.
                for (;
                     dep != null;
                     dep = VisualTreeHelper.GetParent(dep))
                {
                    if (dep is DataGridCell)
                    {
                        break;
                    }
                }

                if (dep is DataGridCell cell)
                {
                    // DisplayIndex is the column's current on-screen position, so it follows any
                    // column reordering done by dragging.
                    column = cell.Column.DisplayIndex;
                }

                // Uses ?. because mouse events can arrive before navigation has created the
                // controller.
                _highlightController?.MouseOverDatabaseColumn(column);
            }
        }

        private void MouseLeave(MouseEventArgs a)
        {
            // Leaving the grid sends -1, which clears the highlight.
            _highlightController?.MouseOverDatabaseColumn(-1);
        }

        private void OnDatabaseColumnHighlight(int column)
        {
            // Passes the controller's column index on to the view through the public event.
            ShowDatabaseColumnHighlight?.Invoke(column);
        }

        private void OnMergeFieldHighlight(string mergeField)
        {
            // Publishing the merge field name through the operation delegate highlights it on the
            // layout side.
            _operationDelegate.HighlightMergeField.Value = mergeField;
        }

        public void OnSearchBoxFocusChanged(bool isFocused)
        {
            // Copies the search box focus state to the handler; CloseDatabaseCommand resets it to
            // false.
            _lbxObjectHandler.IsExternalInputFocused = isFocused;
        }

        /// <summary>
        /// 結合フィールドを追加したり削除したりするためのメニューを更新する
        /// </summary>
        public void UpdateJoinedFieldMenuCollection(
            IEnumerable<string> joinedFields)
        {
            // The first entry is always the Add item with an empty field name, followed by one
            // entry per joined field in list order.
            JoinedFieldMenuCollection.Clear();
            JoinedFieldMenuCollection.Add(new JoinedFieldMenuItem("", Resource.MBarDbJointFieldsAdd,
                SetJoinedFieldCommand));
            JoinedFieldMenuCollection.AddRange(
                joinedFields.Select(field =>
                    new JoinedFieldMenu(field, SetJoinedFieldCommand, DeleteJoinedFieldCommand)));
        }

        // 表示用DataTableに追加するチェック列・表示列の列名
        public const string CheckedColumnName = "__IsChecked__";
        /// <summary>
        /// Row numbers used throughout this class are row indexes in table.Rows, not positions in
        /// the sorted or filtered view.
        /// </summary>
        public const string VisibleColumnName = "__IsVisible__";
        /// <summary>
        /// True while this class writes cells itself, so OnCheckColumnChanged skips per-cell work
        /// and the sets are synced once after the loop.
        /// </summary>
        private bool _suppressCheckSync;

        private static DataTable CreateDisplayTable(DataTable data)
        {
            // A null result from the converter becomes an empty table, which still gets both extra
            // columns.
            DataTable displayTable = DatabaseConverter.CreateColumnNameConvertedDataTable(data) ?? new DataTable();
            if (!displayTable.Columns.Contains(CheckedColumnName))
            {
                // Added with default values, so every row starts unchecked (false) and visible
                // (true).
                displayTable.Columns.Add(new DataColumn(CheckedColumnName, typeof(bool)) { DefaultValue = false });
            }
            if (!displayTable.Columns.Contains(VisibleColumnName))
            {
                displayTable.Columns.Add(new DataColumn(VisibleColumnName, typeof(bool)) { DefaultValue = true });
            }
            return displayTable;
        }

        // チェック列の変更通知を現在のDataTableに張り替える
        private DataTable _observedTable;
        // 検索対象列（__IsChecked__/__IsVisible__を除いたデータ列。DataTable確定時に計算する）
        private System.Collections.Generic.IReadOnlyList<string> _searchableColumns = System.Array.Empty<string>();

        private void OnDatabaseSourceChanged(DataTable table)
        {
            DetachObservedTable();
            // Only one table at a time has the ColumnChanged handler; the old one is detached
            // first so its events no longer reach this view model.
            _observedTable = table;
            if (table != null)
            {
                table.ColumnChanged += OnCheckColumnChanged;
            }

            // The searchable column list is computed once per table and reused by every
            // ApplyVisibility call.
            _searchableColumns = BuildSearchableColumnNames(table);
            // Builds the handler's checked set from the new table; a freshly built table has no
            // checks, so the set becomes empty.
            SyncCheckedRecordNumbers();
            UpdateHeaderCheckState();
        }

        private void DetachObservedTable()
        {
            if (_observedTable != null)
            {
                _observedTable.ColumnChanged -= OnCheckColumnChanged;
                _observedTable = null;
            }
        }

        private void OnCheckColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            // ColumnChanged fires for every column; only user edits of the check column, with sync
            // not suppressed, are handled. For example, ticking row 2 in the grid adds 2 to the
            // handler's set.
            if (_suppressCheckSync || e.Column.ColumnName != CheckedColumnName)
            {
                return;
            }

            SyncCheckedRecordNumbers();
            UpdateHeaderCheckState();
        }

        /// <summary>
        /// 先頭列のヘッダーをクリックしたとき。
        /// 一部でもチェックが入っているなら現在表示中の行を全解除、すべて解除状態なら現在表示中の行を全選択する。
        /// </summary>
        private void ToggleHeaderCheck()
        {
            // Works only on the rows the filter leaves visible, so hidden rows keep their current
            // check state.
            System.Collections.Generic.IReadOnlyCollection<int> visibleRecordNumbers = GetVisibleRecordNumbers();
            System.Collections.Generic.IReadOnlyCollection<int> checkedRecordNumbers = RecordCheckPolicy.GetCheckedAfterHeaderClick(
                _lbxObjectHandler.CheckedDatabaseRecordNumbers, visibleRecordNumbers);
            // Writes the result into the table and syncs the set once.
            ApplyCheckedRecordNumbers(checkedRecordNumbers);
            // 見た目上は一部チェック（dash）のままでも、チェック集合自体は変わらないことがあるため、
            // ここでは必ずヘッダー状態を再評価してcheckboxの表示を更新する。
            HeaderCheckState.ForceNotify();
        }

        /// <summary>
        /// 選択行（データグリッドで選択されている行）にチェックを入れる／解除する
        /// </summary>
        private void MarkSelectedRecords(bool isOn)
        {
            // Works on the grid's selected rows; isOn chooses between adding and removing their
            // checks.
            System.Collections.Generic.IReadOnlyCollection<int> nextChecked = RecordCheckPolicy.GetCheckedAfterMark(
                _lbxObjectHandler.CheckedDatabaseRecordNumbers, SelectedIndexes, isOn);
            ApplyCheckedRecordNumbers(nextChecked);
        }

        private void ApplyCheckedRecordNumbers(System.Collections.Generic.IReadOnlyCollection<int> recordNumbers)
        {
            // Without a table or a check column there is nothing to write, and the handler's set
            // is left unchanged.
            if (DatabaseSource.Value is not { } table || !table.Columns.Contains(CheckedColumnName))
            {
                return;
            }

            // A HashSet argument is reused as is; any other collection is copied into one so each
            // row lookup is fast.
            System.Collections.Generic.HashSet<int> checkedRows = recordNumbers as System.Collections.Generic.HashSet<int>
                ?? new System.Collections.Generic.HashSet<int>(recordNumbers);
            _suppressCheckSync = true;
            try
            {
                // Writes a cell only when its value differs. For example, with 5 rows and {1, 3},
                // rows 1 and 3 become true and all others false.
                for (int row = 0; row < table.Rows.Count; row++)
                {
                    bool isChecked = checkedRows.Contains(row);
                    if (!Equals(table.Rows[row][CheckedColumnName], isChecked))
                    {
                        table.Rows[row][CheckedColumnName] = isChecked;
                    }
                }
            }
            finally
            {
                _suppressCheckSync = false;
            }

            SyncCheckedRecordNumbers();
            UpdateHeaderCheckState();
        }

        /// <summary>
        /// __IsChecked__列の現在値を _lbxObjectHandler.CheckedDatabaseRecordNumbers に反映する
        /// </summary>
        private void SyncCheckedRecordNumbers()
        {
            var checkedRecordNumbers = _lbxObjectHandler.CheckedDatabaseRecordNumbers;
            // The shared set is cleared first, so it ends up empty when there is no table or no
            // check column.
            checkedRecordNumbers.Clear();
            if (DatabaseSource.Value is not { } table || !table.Columns.Contains(CheckedColumnName))
            {
                return;
            }

            for (int row = 0; row < table.Rows.Count; row++)
            {
                // A cell that is not a bool, such as DBNull, counts as unchecked.
                if (table.Rows[row][CheckedColumnName] is bool isChecked && isChecked)
                {
                    checkedRecordNumbers.Add(row);
                }
            }
        }

        private void UpdateHeaderCheckState()
        {
            // The total counts all rows, including rows hidden by the filter.
            int totalCount = DatabaseSource.Value?.Rows.Count ?? 0;
            HeaderCheckState.Value = RecordCheckPolicy.GetHeaderState(_lbxObjectHandler.CheckedDatabaseRecordNumbers, totalCount);
        }

        private System.Collections.Generic.IReadOnlyCollection<int> GetVisibleRecordNumbers()
        {
            if (DatabaseSource.Value is not { } table)
            {
                return System.Array.Empty<int>();
            }

            // __IsVisible__列が無い場合は全行表示とみなす
            if (!table.Columns.Contains(VisibleColumnName))
            {
                // A table without the visibility column counts every row as visible, for example 3
                // rows give 0, 1 and 2.
                return Enumerable.Range(0, table.Rows.Count).ToArray();
            }

            var visible = new System.Collections.Generic.List<int>();
            for (int row = 0; row < table.Rows.Count; row++)
            {
                // A visibility cell that is not true, including DBNull, counts as hidden.
                if (table.Rows[row][VisibleColumnName] is bool isVisible && isVisible)
                {
                    visible.Add(row);
                }
            }
            return visible;
        }

        /// <summary>
        /// 検索対象列の列名一覧（データ列のみ。__IsChecked__と__IsVisible__の2列は対象から外す）
        /// </summary>
        internal static System.Collections.Generic.IReadOnlyList<string> BuildSearchableColumnNames(DataTable table)
        {
            if (table == null)
            {
                return System.Array.Empty<string>();
            }

            // Keeps the table's column order and drops only the two extra columns.
            return table.Columns.Cast<DataColumn>()
                .Select(column => column.ColumnName)
                .Where(name => name != CheckedColumnName && name != VisibleColumnName)
                .ToArray();
        }

        /// <summary>
        /// 現在のシートの絞り込み条件を返す（未設定ならば空）
        /// </summary>
        private System.Collections.Generic.IReadOnlyList<ColumnFilterCondition> CurrentSheetFilters()
        {
            // Filters are stored by sheet name; without a loader, the empty name is used as the
            // key.
            string sheet = _tableSourceLoader?.CurrentSheetName ?? "";
            _sheetFilters.TryGetValue(sheet, out var filters);
            return filters ?? System.Array.Empty<ColumnFilterCondition>();
        }

        /// <summary>
        /// 絞り込み/検索の条件に従ってグリッドの行表示を更新する（各行の
        /// __IsVisible__列に真偽値を入れておき、DataView標準の
        /// RowFilterで__IsVisible__=trueの行だけを表示する）。__IsChecked__は触らないため
        /// チェック状態・印刷レコードは保持される。
        /// </summary>
        internal void ApplyVisibility()
        {
            // Tables without the visibility column, such as the empty one used when there are no
            // sheets, are left as they are.
            if (DatabaseSource.Value is not { } table || !table.Columns.Contains(VisibleColumnName))
            {
                return;
            }

            var filters = CurrentSheetFilters();
            string searchText = SearchText?.Value ?? "";
            var searchableColumns = _searchableColumns;
            // Only enabled conditions count; for example, two conditions with one disabled give 1,
            // which becomes ActiveFilterCount.
            int activeFilters = filters.Count(DatabaseRecordFilter.IsEnabled);
            bool filterActive = activeFilters > 0
                                || !string.IsNullOrEmpty(searchText);

            DataView view = table.DefaultView;
            // With the filter cleared, rows do not drop out of the view one at a time while their
            // flags are rewritten; the filter is set once after the loop.
            view.RowFilter = "";
            _suppressCheckSync = true;
            // BeginLoadData stops notifications and index upkeep during the bulk write;
            // EndLoadData in finally turns them back on even if a write fails.
            table.BeginLoadData();
            try
            {
                foreach (DataRow row in table.Rows)
                {
                    // A row is visible only if it passes every filter condition and the search,
                    // using the current case and exact-match options.
                    bool visible = DatabaseRecordFilter.MatchesFilters(row, filters)
                                   && DatabaseRecordFilter.MatchesSearch(row, searchText, searchableColumns, SearchCaseSensitive.Value, SearchExactMatch.Value);
                    if (!Equals(row[VisibleColumnName], visible))
                    {
                        row[VisibleColumnName] = visible;
                    }
                }
            }
            finally
            {
                table.EndLoadData();
                _suppressCheckSync = false;
            }

            // With no enabled conditions and no search text, the flags are still written but
            // RowFilter stays empty, so every row is shown.
            view.RowFilter = filterActive ? $"[{VisibleColumnName}] = true" : "";
            ActiveFilterCount.Value = activeFilters;
            // The header check is updated and the handler's visible set is published after every
            // filter pass.
            UpdateHeaderCheckState();
            ReflectVisibility();
        }

        // 表示レコードをLbxObjectHandlerのVisibleDatabaseRecordNumbersへ反映する。
        // 表示が0件ならundo登録なしでプレビューを空にし、
        // 0件から復帰したときは先頭の表示レコードを選択する。
        private bool _previewClearedByFilter;
        /// <summary>
        /// Tracks whether the last pass hid every row and cleared the preview, so that rows
        /// becoming visible again can restore a selection.
        /// </summary>
        private void ReflectVisibility()
        {
            if (DatabaseSource.Value is not { } table)
            {
                return;
            }

            var visible = GetVisibleRecordNumbers();
            // The handler's visible set is rebuilt from scratch on each pass.
            var visibleNumbers = _lbxObjectHandler.VisibleDatabaseRecordNumbers;
            visibleNumbers.Clear();
            foreach (int row in visible)
            {
                visibleNumbers.Add(row);
            }

            // Only a non-empty table with every row hidden clears the preview; an empty table does
            // not.
            if (table.Rows.Count > 0 && visible.Count == 0)
            {
                SelectedIndexes.Clear();
                // The merge data is cleared inside IgnoringRegisterUndoPointAction, so filtering
                // leaves no undo step.
                _undoManager.IgnoringRegisterUndoPointAction(() => _lbxObjectHandler.ClearMergeObjectsData());
                _previewClearedByFilter = true;
            }
            else if (_previewClearedByFilter && visible.Count > 0)
            {
                _previewClearedByFilter = false;
                SelectedIndexes.Clear();
                // Picks the first visible row; for example, if rows 3 and 7 reappear after all
                // were hidden, the selection becomes [3].
                SelectedIndexes.Add(visible.First());
            }
        }

        /// <summary>
        /// 絞り込みダイアログを開き、確定した条件を現在のシートに適用する
        /// </summary>
        private void OpenFilterDialog()
        {
            if (DatabaseSource.Value is not { } table)
            {
                return;
            }

            // The sheet name is taken before the dialog opens, so the callback stores conditions
            // under the sheet they were made for.
            string sheet = _tableSourceLoader?.CurrentSheetName ?? "";
            _sheetFilters.TryGetValue(sheet, out var existing);
            var parameters = new DialogParameters
            {
                { "DataTable", table },
                { "ExistingConditions", (existing ?? System.Array.Empty<ColumnFilterCondition>()).ToList() }
            };
            _dialogService.ShowDialog(nameof(DatabaseFilterDialogView), parameters, result =>
            {
                // Cancelling or closing the dialog leaves the saved filters and the rows as they
                // were.
                if (result.Result != ButtonResult.OK)
                {
                    return;
                }

                // A missing Conditions value becomes an empty list, which clears the filters for
                // this sheet.
                var conditions = result.Parameters.GetValue<System.Collections.Generic.List<ColumnFilterCondition>>("Conditions") ?? new System.Collections.Generic.List<ColumnFilterCondition>();
                _sheetFilters[sheet] = conditions;
                ApplyVisibility();
            });
        }
    }
}
