/*
 * Backs the label editor's menu bar. Most menu entries are Prism commands or reactive flags. Their
 * actions forward to the label handler, file operator, table source loader, undo manager or one of
 * the property objects in the private fields, or open a named dialog with those objects passed as
 * parameters. Enable states are not tracked live. The selection, cell and z-order handlers and the
 * menu-opened commands raise CanExecuteChanged on groups of commands, so each predicate re-reads
 * the current fields. Format submenus hold item objects that re-read the font, text, image,
 * date-time and drawing properties whenever those raise PropertyChanged. Event hookups are undone
 * in Destroy, either by explicit removal or by disposing the CompositeDisposable.
 */
using LbxViewBase.Wpf.Interface;
using LbxViewBase.Wpf.Models;
using LibLbx;
using Microsoft.Win32;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.Events;
using PrinoRa.Wpf.Provider;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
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
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using static PrinoRa.Wpf.Properties.Resx.Resource;

namespace PrinoRa.Wpf.ViewModels;

internal partial class MenuBarViewModel : BindableBase, INavigationAware, IDestructible
{
    #region コマンド

    // ホーム画面表示
    public DelegateCommand HomeCommand { get; }

    // 新規作成
    public DelegateCommand NewCommand { get; }

    // 開く
    public DelegateCommand OpenCommand { get; }

    // 終了
    public DelegateCommand CloseCommand { get; }

    // 上書き保存
    public DelegateCommand SaveCommand { get; }

    // 別名保存
    public DelegateCommand SaveAsCommand { get; }

    // 書き出し
    public DelegateCommand ExportCommand { get; }

    // 印刷
    public DelegateCommand PrintCommand { get; }

    // 転送
    public DelegateCommand TransferCommand { get; }

    // 転送(全般&COMポート)
    public DelegateCommand TransferOptionCommand { get; }

    // 閉じる
    public DelegateCommand ExitCommand { get; }

    // ファイルを開く
    public DelegateCommand<string> OpenFileCommand { get; }

    // 最近使ったファイルの表示
    public ReactiveProperty<bool> IsRecentFilesVisible { get; }

    // 元に戻す
    public DelegateCommand UndoCommand { get; }

    // やり直し
    public DelegateCommand RedoCommand { get; }

    // 切り取り
    public DelegateCommand CutCommand { get; }

    // コピー
    public DelegateCommand CopyCommand { get; }

    // 貼り付け
    public DelegateCommand PasteCommand { get; }

    // 削除
    public DelegateCommand DeleteCommand { get; }

    // すべて選択
    public DelegateCommand SelectAllCommand { get; }

    // 編集メニュー表示時
    public DelegateCommand EditMenuOpenedCommand { get; }

    // リンク メニュー 表示時
    public DelegateCommand LinkObjectMenuOpenedCommand { get; }

    // オブジェクトのセル内挿入
    public DelegateCommand<string> CellInsertObjectCommand { get; }

    // 定規
    public ReactiveProperty<bool> IsRulerVisible { get; private set; }

    // 目盛
    public ReactiveProperty<bool> IsGridVisible { get; private set; }

    // プロパティパネルを開く
    public ReactiveProperty<bool> IsLeftPanelExpanded { get; private set; }

    // オブジェクト画像パネルを開く
    public ReactiveProperty<bool> IsRightPanelExpanded { get; private set; }

    // DBパネルを開く
    public ReactiveProperty<bool> IsObjectListPanelExpanded { get; private set; }

    //セルが選択状態か否か
    public ReactiveProperty<bool> IsCellEnable { get; }

    // ズームイン
    public DelegateCommand ZoomInCommand { get; }

    // ズームアウト
    public DelegateCommand ZoomOutCommand { get; }

    // 固定テキスト追加
    public DelegateCommand<PopupObjectInfo> InsertTextCommand { get; }

    /// <summary>
    /// Popup entries for the text-insert menu, taken as is from the list generator given to the
    /// constructor. They are of the same type that InsertTextCommand receives as its parameter.
    /// </summary>
    public ObservableCollection<PopupObjectInfo> TextPopupObjectInfoList { get; private set; }

    // 外枠追加
    public DelegateCommand InsertFrameCommand { get; }

    // クリップアート追加
    public DelegateCommand InsertClipArtCommand { get; }

    // 背景画像追加
    public DelegateCommand InsertImageCommand { get; }

    // 線追加
    public DelegateCommand InsertLineCommand { get; }

    // 四角形追加
    public DelegateCommand InsertRectangleCommand { get; }

    // 角丸四角形追加
    public DelegateCommand InsertRoundedRectangleCommand { get; }

    // 楕円形追加
    public DelegateCommand InsertOvalCommand { get; }

    // 表追加
    public DelegateCommand InsertTableCommand { get; }

    // バーコード追加
    public DelegateCommand InsertBarCodeCommand { get; }

    // 日時追加
    public DelegateCommand InsertDataTimeCommand { get; }


    #endregion
    #region プロパティ

    public ReactiveProperty<bool> IsKumimoji { get; set; }
    public ReactiveProperty<bool> IsKumimojiEnabled { get; set; }

    public DelegateCommand LinkCommand { get; }

    public DelegateCommand UnlinkCommand { get; }

    public DelegateCommand CreateLinkTextCommand { get; }

    public DelegateCommand CreateLinkBarcodeCommand { get; }

    public ReadOnlyReactiveProperty<bool> IsChangeFontStyleEnabled { get; set; }

    // 表
    public DelegateCommand TableInsertRow { get; set; }
    public DelegateCommand TableInsertColumn { get; set; }
    public DelegateCommand TableInsertDeleteRow { get; set; }
    public DelegateCommand TableInsertDeleteColumn { get; set; }
    public DelegateCommand TableDistributeWidth { get; set; }
    public DelegateCommand TableDistributeHeight { get; set; }
    public DelegateCommand TableMergeCells { get; set; }
    public DelegateCommand TableUnmergeCells { get; set; }

    // ナンバリング
    public ReactiveProperty<bool> IsNumberingChecked { get; private set; }
    public ReactiveProperty<bool> NumberingEnable { get; private set; }

    // データベース
    public DelegateCommand DatabaseMenuOpenedCommand { get; }
    public DelegateCommand OpenDatabaseCommand { get; }
    public DelegateCommand NewDatabaseCommand { get; }
    public DelegateCommand EditDatabaseCommand { get; }
    public DelegateCommand OpenAnotherCommand { get; }
    public DelegateCommand CloseDatabaseCommand { get; }
    public DelegateCommand OpenFilterDialogCommand { get; }
    public DelegateCommand MergeFieldsCommand { get; }
    public DelegateCommand<string> SetJoinedFieldCommand { get; }
    public DelegateCommand<string> DeleteJoinedFieldCommand { get; }

    // レイアウト
    public DelegateCommand GroupCommand { get; }
    public DelegateCommand UngroupCommand { get; }
    public DelegateCommand ForegroundCommand { get; }
    public DelegateCommand BackgroundCommand { get; }
    public DelegateCommand ForwardCommand { get; }
    public DelegateCommand BackwardCommand { get; }
    public DelegateCommand LeftAlignmentCommand { get; }
    public DelegateCommand HorizontalCenterAlignmentCommand { get; }
    public DelegateCommand RightAlignmentCommand { get; }
    public DelegateCommand TopAlignmentCommand { get; }
    public DelegateCommand VerticalCenterAlignmentCommand { get; }
    public DelegateCommand BottomAlignmentCommand { get; }
    public DelegateCommand HorizontalJustifyAlignmentCommand { get; }
    public DelegateCommand VerticalJustifyAlignmentCommand { get; }
    public ReactiveProperty<bool> IsFitToPrintAreaChecked { get; private set; }
    public DelegateCommand RotateLeftCommand { get; }
    public DelegateCommand RotateRightCommand { get; }
    public DelegateCommand ScaleToPrintAreaCommand { get; }
    public DelegateCommand ScaleToPrintAreaWithRatioCommand { get; }
    public DelegateCommand LayoutLargerCommand { get; }
    public DelegateCommand LayoutSmallerCommand { get; }

    // ヘルプ
    public DelegateCommand HelpCommand { get; }
    public DelegateCommand SupportWebCommand { get; }
    public DelegateCommand InformationScanCommand { get; }
    public DelegateCommand PreferencesCommand { get; }
    public DelegateCommand OpenGridSettingsCommand { get; }
    public DelegateCommand AboutCommand { get; }
    public DelegateCommand CheckUpdateCommand { get; }

    #endregion
    #region 公開メンバー
    /// <summary>
    /// Holds at most ten entries, newest first. UpdateRecentFiles rebuilds it at construction and
    /// whenever the application info service reports a change to file access info.
    /// </summary>
    public ObservableCollection<RecentFile> RecentFiles { get; } = new ObservableCollection<RecentFile>();
    /// <summary>
    /// One TextFont per entry in the font property's FontNameList, addressed by index.
    /// FontNameListChanged rebuilds it as a whole rather than patching single items.
    /// </summary>
    public ObservableCollection<TextFont> FontList { get; } = new ObservableCollection<TextFont>();
    public ObservableCollection<TextSize> SizeList { get; } = new ObservableCollection<TextSize>();
    public ObservableCollection<TextStyle> StyleList { get; } = new ObservableCollection<TextStyle>();
    public ObservableCollection<TextAlignment> AlignmentList { get; } = new ObservableCollection<TextAlignment>();
    public ObservableCollection<TextOrientation> OrientationList { get; } = new ObservableCollection<TextOrientation>();
    public ObservableCollection<TextCharSpacing> CharSpacingList { get; } = new ObservableCollection<TextCharSpacing>();
    public ObservableCollection<TextLineSpacing> LineSpacingList { get; } = new ObservableCollection<TextLineSpacing>();
    public ObservableCollection<TextBoxNameItem> TextBoxList { get; } = new ObservableCollection<TextBoxNameItem>();
    public ObservableCollection<ImageMenu> ImageMenuList { get; } = new ObservableCollection<ImageMenu>();
    public ObservableCollection<DateTimeMenu> DateTimeMenuList { get; } = new ObservableCollection<DateTimeMenu>();
    public ObservableCollection<FillPattern> FillPatternList { get; } = new ObservableCollection<FillPattern>();
    /// <summary>
    /// After UpdateJoinedFieldMenuCollection runs, the first element is the add entry, followed by
    /// one entry per joined field in list order.
    /// </summary>
    public ObservableCollection<BindableBase> JoinedFieldMenuCollection { get; set; } = new ObservableCollection<BindableBase>();
    #endregion
    #region メンバー変数
    /// <summary>
    /// Used by the constructor, the help command and UpdateRecentFiles. It must be assigned before
    /// UpdateRecentFiles first runs.
    /// </summary>
    private readonly IApplicationInfoService _applicationInfoService;
    /// <summary>
    /// Print session store whose database column state is reset when the database is closed.
    /// </summary>
    private readonly IPrintSessionStore _printSessionStore;
    /// <summary>
    /// Owns the teardown actions registered in the constructor and every subscription added with
    /// AddTo. Destroy disposes it, which detaches the file access handler, the General preference
    /// subscription and IsCellEnable.
    /// </summary>
    private readonly CompositeDisposable _disposables = new CompositeDisposable();
    /// <summary>
    /// None of the fields from here to _mergeFieldProperty is assigned in the constructor, so most
    /// command predicates guard them with ?. combined with ?? false or == true, and report disabled
    /// while a field is null.
    /// </summary>
    private LoadFileModel _loadFile;
    private ILbxObjectHandler _lbxObjectHandler;
    private ITableSourceLoader _tableSourceLoader;
    private IOperationDelegate _operationDelegate;
    private ILbxViewRenderer _lbxViewRenderer;
    private IUndoManager _undoManager;
    private LbxFileOperator _lbxFileOperator;
    private SaveLbxsFileAgent _saveLbxsFileAgent;
    private PtCellObjectProperty _cellProperty;
    private PtObjectLayoutProperty _ptObjectLayoutProperty;
    private PtFontObjectProperty _fontProperty;
    private PtTextObjectProperty _textProperty;
    private PtImageObjectProperty _imageProperty;
    private PtTableObjectProperty _tableProperty;
    private PtDateTimeObjectProperty _dateTimeProperty;
    private DrawingProperty _drawingProperty;
    private NumberingProperty _numberingProperty;
    private MergeFieldProperty _mergeFieldProperty;
    /// <summary>
    /// Job name used for printing when the label has no file path, and passed to the transfer
    /// dialog as DefaultJobName. It is empty at construction.
    /// </summary>
    private String _defaultJobName = String.Empty;
    /// <summary>
    /// Cached result of whether any object is selected, refreshed by SelectedObjectsChangedHandler.
    /// The rotate, scale and resize predicates read this flag instead of querying the handler.
    /// </summary>
    private bool _isSelectedObj = false;
    /// <summary>
    /// Last chosen text insert kind, kept in step with the application info service by
    /// InsertTextCommand.
    /// </summary>
    private ReactiveProperty<PopupObjectInfo.ObjectId> _selectedTextInsertMethod;
    /// <summary>
    /// Last chosen shape kind, kept in step with the application info service by the rectangle,
    /// rounded rectangle and ellipse commands.
    /// </summary>
    private ReactiveProperty<PopupObjectInfo.ObjectId> _selectedShapeInsertMethod;
    /// <summary>
    /// Styles turned off in the style menu whenever any selected object is a date-time object;
    /// SetFormatMenuEnabled checks each style item against this list.
    /// </summary>
    private readonly TextStyleName[] _dateTimeUnableStyleNames = new[] {
        TextStyleName.Underline,
        TextStyleName.DoubleUnderline,
        TextStyleName.Strikethrough,
        TextStyleName.DoubleStrikethrough,
    };

    #endregion

    #region コンストラクタ

    /// <summary>
    /// The lambdas built here read the private fields when they run, not when they are created, so
    /// a command keeps working after its fields are assigned later. The zoom predicates are an
    /// exception to the null-means-disabled pattern: a null renderer gives null != 4, which is
    /// true, so zoom in reports enabled while its action does nothing through ?. on the delegate.
    /// </summary>
    public MenuBarViewModel(
        IWindowService launcher,
        IWin32Service win32Service,
        IDialogService dialogService,
        IApplicationInfoService applicationInfoService,
        IUpdateAppService updateAppService,
        IRegionInfoService regionService,
        ICultureInfoService cultureService,
        IPrinterInfoProvider printerInfoProvider,
        ILogManager logManager,
        IEventAggregator eventAggregator,
        IPrintSessionStore printSessionStore,
        IPopupObjectInfoListGenerator popupObjectInfoListGenerator,
        IDirectoryPathService directoryPathService)
    {
        _applicationInfoService = applicationInfoService;
        _printSessionStore = printSessionStore;
        // _applicationInfoService must already be set here, because UpdateRecentFiles reads the
        // access history through that field and not through the parameter.
        UpdateRecentFiles();
        TextPopupObjectInfoList = popupObjectInfoListGenerator.TextPopupObjectInfoList;

        // The matching unsubscribe is registered in _disposables, so disposing it in Destroy
        // detaches this handler from the service.
        applicationInfoService.LbxFileAccessInfoChanged += LbxFileAccessInfoChanged;
        _disposables.Add(Disposable.Create(() =>
        {
            applicationInfoService.LbxFileAccessInfoChanged -= LbxFileAccessInfoChanged;
        }));

        #region ファイル
        // ホーム画面表示
        HomeCommand = new DelegateCommand(() =>
        {
            App.HomeView.Show();
            // A minimized home window is set back to Normal before Activate brings it to the
            // front, so the command also works after the home window was minimized.
            if (App.HomeView.WindowState == WindowState.Minimized) { App.HomeView.WindowState = WindowState.Normal; }
            App.HomeView.Activate();
        });

        // 新規作成
        NewCommand = new DelegateCommand(() =>
        {
            // Looks up the label's current printer among the supported printers by name. When no
            // printer matches, the command returns without publishing or launching anything.
            var printers = printerInfoProvider.SupportPrinters();
            var printer = PrinterUtil.FindPrinterByName(printers, _lbxObjectHandler.Lbx.CurrentPrinterName);
            if (printer is null) return;

            // The capture event is published with the current handler before the new main window
            // is launched for the matched printer.
            eventAggregator.GetEvent<CaptureCurrentLabelForNewEvent>().Publish(_lbxObjectHandler);
            launcher.LaunchMainWindowFromCurrentLabel(printer);
        });

        //終了
        CloseCommand = new DelegateCommand(() =>
        {
            // Closes only the current window; ExitCommand closes all windows.
            launcher.CloseCurrentWindow();
        });

        // 書き出し
        ExportCommand = new DelegateCommand(() =>
            {
                // GetExportPath returns a success flag together with the label and CSV paths. On
                // success both paths go to ExportView; otherwise the save error dialog is shown.
                // The predicate keeps the command disabled while the file operator is null.
                var (isSuccess, lbxFilePath, csvFilePath) = _lbxFileOperator.GetExportPath();
                if (isSuccess)
                {
                    IDialogParameters param = new DialogParameters()
                    {
                        { "LbxFilePath", lbxFilePath },
                        { "CsvFilePath", csvFilePath }
                    };
                    dialogService.ShowDialog("ExportView", param, null);
                }
                else
                {
                    launcher.ShowSaveErrorDialog();
                }
            },
            () => _lbxFileOperator?.IsExportEnabled ?? false);

        // 印刷
        PrintCommand = new DelegateCommand(() =>
        {
            // Printing is refused with a no-target-records message when the guard finds no visible
            // record for the current handler. No dialog opens in that case.
            if (PrintEntryGuard.HasNoVisibleRecordToPrint(_lbxObjectHandler))
            {
                launcher.ShowSimpleErrorDialog(Properties.Resx.Resource.MsgNoTargetRecords);
                return;
            }
            var filePath = _lbxFileOperator.CurrentLbxfilePath;
            // The job name is the file name with its extension and without folders; for example, a
            // path ending in name.lbx gives name.lbx. A label whose path is null or empty falls
            // back to _defaultJobName.
            var jobName = String.IsNullOrEmpty(filePath)? _defaultJobName : System.IO.Path.GetFileName(filePath);
            IDialogParameters param = new DialogParameters()
            {
                { "ILbxObjectHandler", _lbxObjectHandler },
                { "NumberingCount", _numberingProperty.NumberingCount },
                { "JobName", jobName },
                { "LoadFileModel", _loadFile },
                { "SaveLbxsFileAgent", _saveLbxsFileAgent }
            };
            dialogService.ShowDialog("PrintSettingView", param, null);
        });

        // 転送
        TransferCommand = new DelegateCommand(() =>
        {
            // Same no-record guard as printing, applied before the printer lookup, so transfer
            // stops early when there is nothing to send.
            if (PrintEntryGuard.HasNoVisibleRecordToPrint(_lbxObjectHandler))
            {
                launcher.ShowSimpleErrorDialog(Properties.Resx.Resource.MsgNoTargetRecords);
                return;
            }
            // The matched printer is passed to the dialog as PrinterInfo, or null when
            // FindPrinterByName finds no supported printer with the current name.
            var targetPrinter = PrinterUtil.FindPrinterByName(printerInfoProvider.SupportPrinters(), _lbxObjectHandler.Lbx.CurrentPrinterName);

            // The transfer dialog receives the handler, loader, file operator, save agent,
            // load-file model and font property held by this view model, together with the default
            // job name and the IsTransferTemplate flag set to true.
            IDialogParameters param = new DialogParameters()
            {
                { "IsTransferTemplate", true },
                { "ILbxObjectHandler", _lbxObjectHandler },
                { "DefaultJobName", _defaultJobName },
                { "TableSourceLoader", _tableSourceLoader },
                { "PrinterInfo", targetPrinter },
                { "LoadFileModel", _loadFile },
                { "LbxFileOperator", _lbxFileOperator },
                { "SaveLbxsFileAgent", _saveLbxsFileAgent },
                { "FontProperty", _fontProperty }
            };
            dialogService.ShowDialog("TransferView", param, null);
        });

        // 転送(全般＆COMポート)
        TransferOptionCommand = new DelegateCommand(() =>
        {
            // Transfer options need only the handler and skip the no-record check that
            // TransferCommand performs.
            IDialogParameters param = new DialogParameters()
            {
                { "ILbxObjectHandler", _lbxObjectHandler }
            };
            dialogService.ShowDialog("TransferOptionView", param, null);
        });

        // アプリケーションを閉じる
        ExitCommand = new DelegateCommand(() =>
        {
            launcher.CloseAllWindow();
        });

        // ラベルファイルを開く
        OpenCommand = new DelegateCommand(() =>
        {
            // Opening goes through the file operator, which receives the window launcher.
            _lbxFileOperator.OpenLbxFile(launcher);
        });

        // ラベルファイルを上書き保存
        SaveCommand = new DelegateCommand(() =>
        {
            _lbxFileOperator.SaveLbxFile();
        });

        // ラベルファイルを別名で保存
        SaveAsCommand = new DelegateCommand(() =>
        {
            _lbxFileOperator.SaveAsLbxFile("");
        });

        OpenFileCommand = new DelegateCommand<string>((filePath) =>
        {
            // A null or empty path, or a path whose file does not exist, shows the open error
            // dialog and then calls GetCreatedLabel instead of launching a window.
            if (String.IsNullOrEmpty(filePath) || !System.IO.File.Exists(filePath))
            {
                launcher.ShowOpenErrorDialog();
                applicationInfoService.GetCreatedLabel();
                return;
            }

            // An existing file opens in a new main window through a LoadFileModel of type Other.
            var loadFile = new LoadFileModel(LoadFileType.Other, filePath);
            launcher.LaunchMainWindowFromLbxFile(loadFile);
        });

        // Starts from the saved General preference. DistinctUntilChanged suppresses a notification
        // when the same value is set again, and RaiseLatestValueOnSubscribe hands the current
        // value to each new subscriber at once.
        IsRecentFilesVisible = new ReactiveProperty<bool>(
            applicationInfoService.GetPreference().General.IsSaveCreatedLabels,
            ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe);

        // Keeps the flag in step with each published General preference; the subscription is
        // disposed together with _disposables in Destroy.
        eventAggregator.GetEvent<PubSubEvent<General>>()
            .Subscribe(general => IsRecentFilesVisible.Value = general.IsSaveCreatedLabels)
            .AddTo(_disposables);
        #endregion
        #region データベース

        //データベースから取り込み
        OpenDatabaseCommand = new DelegateCommand(() =>
        {
            // Enabled only when a loader exists and is not connected. The ?? true makes a null
            // loader count as connected, so the negated result is false and the command is
            // disabled.
            DatabaseConnectFlow.ShowImportDatabaseFlow(
                dialogService,
                _lbxObjectHandler,
                _tableSourceLoader,
                _mergeFieldProperty);
        }, () => !(_tableSourceLoader?.IsConnected ?? true));

        // データベースから取り込み2
        OpenAnotherCommand = new DelegateCommand(() =>
        {
            // Same import flow as OpenDatabaseCommand, but enabled only while a database is
            // already connected and the file operator allows opening another. A null loader yields
            // false before the operator is read, because && short-circuits.
            DatabaseConnectFlow.ShowImportDatabaseFlow(
                dialogService,
                _lbxObjectHandler,
                _tableSourceLoader,
                _mergeFieldProperty);
        }, () => (_tableSourceLoader?.IsConnected ?? false) && _lbxFileOperator.IsOpenDatabaseEnabled);

        //データベースを作成
        NewDatabaseCommand = new DelegateCommand(() =>
        {
            // The new-database flow receives a callback that saves a temporary lbxs file through
            // the operator. The flow itself decides whether and when to call it.
            DatabaseConnectFlow.ShowNewDatabaseFlow(
                dialogService,
                _lbxObjectHandler,
                _tableSourceLoader,
                _mergeFieldProperty,
                () => _lbxFileOperator.SaveTempLbxsFile());
        }, () => _lbxFileOperator?.IsNewDatabaseEnabled ?? false);

        //データベースを編集
        EditDatabaseCommand = new DelegateCommand(() =>
        {
            // For an lbxs label whose data source is not a CSV/TXT file, the temporary lbxs file
            // is saved before the edit dialog opens. CSV/TXT sources, and labels that are not
            // lbxs, skip that save.
            if (_lbxFileOperator.IsLbxs
                && _tableSourceLoader.GetFileType(_tableSourceLoader.FilePath)
                    != DatabaseFileType.CsvTxt)
            {
                _lbxFileOperator.SaveTempLbxsFile();
            }
            // HasMergedObjs is evaluated when the command runs, so the dialog receives the state
            // at opening time together with the loader and the edit flag.
            IDialogParameters param = new DialogParameters()
            {
                {"TableSourceLoader",  _tableSourceLoader },
                {"HasMergedObjs", _lbxObjectHandler.HasMergedObjs() },
                {"IsEditDatabase", true }
            };
            dialogService.ShowDialog("EditDatabaseView", param, null);
        }, () => _lbxFileOperator?.IsEditDatabaseEnabled ?? false);

        //データベースを閉じる
        CloseDatabaseCommand = new DelegateCommand(() =>
        {
            // Nothing is cleared unless the user confirms the question dialog with OK.
            if (launcher.ShowSimpleQuestionDialog(MsgCloseDb, null, MsgDbFieldReset) == ButtonResult.OK)
            {
                // The handler's DB info, the loader data, the joined fields, the temp lbxs state
                // and the print-session column state are cleared in that order.
                // DatabaseClosedEvent is then published with the emptied loader, and the undo
                // history is cleared last, so earlier undo steps are no longer available after the
                // close.
                _lbxObjectHandler.ClearDbInfo();
                _tableSourceLoader.ClearData();
                _mergeFieldProperty.JoinedFieldList.Clear();
                _lbxFileOperator.ClearTempLbxsState();
                _printSessionStore.ResetDatabaseColumnState();
                eventAggregator.GetEvent<DatabaseClosedEvent>().Publish(_tableSourceLoader);
                _undoManager.Clear();
            }
        }, () => _tableSourceLoader?.IsConnected ?? false);

        // フィルタダイアログを開く
        OpenFilterDialogCommand = new DelegateCommand(() =>
        {
            // The filter dialog is not opened here. The loader is only published on
            // OpenDatabaseFilterEvent, and any subscriber to that event acts on it.
            eventAggregator.GetEvent<OpenDatabaseFilterEvent>().Publish(_tableSourceLoader);
        }, () => _tableSourceLoader?.IsConnected ?? false);

        // データベースメニュー表示時
        DatabaseMenuOpenedCommand = new DelegateCommand(() =>
        {
            // Re-evaluates each database item's predicate as the menu opens, so the items reflect
            // the connection and file state at that moment. DeleteJoinedFieldCommand has no
            // predicate and is not refreshed here.
            OpenDatabaseCommand.RaiseCanExecuteChanged();
            OpenAnotherCommand.RaiseCanExecuteChanged();
            NewDatabaseCommand.RaiseCanExecuteChanged();
            EditDatabaseCommand.RaiseCanExecuteChanged();
            CloseDatabaseCommand.RaiseCanExecuteChanged();
            OpenFilterDialogCommand.RaiseCanExecuteChanged();
            MergeFieldsCommand.RaiseCanExecuteChanged();
            SetJoinedFieldCommand.RaiseCanExecuteChanged();
        });

        #endregion
        #region 編集

        // 元に戻す
        UndoCommand = new DelegateCommand(() =>
        {
            // After an undo, the handler is flagged for rerendering so the view redraws the
            // restored state. The predicate's == true turns a null manager into disabled.
            _undoManager.Undo();
            _lbxObjectHandler.IsRerenderRequired.Value = true;
        }, () => _undoManager?.CanUndo == true);

        // やり直し
        RedoCommand = new DelegateCommand(() =>
        {
            // Redo sets the same rerender flag as undo.
            _undoManager.Redo();
            _lbxObjectHandler.IsRerenderRequired.Value = true;
        }, () => _undoManager?.CanRedo == true);

        // 切り取り
        CutCommand = new DelegateCommand(
            () => _lbxObjectHandler.CutSelectedObjects(),
            () => _lbxObjectHandler?.CanCutDelete == true);

        // コピー
        CopyCommand = new DelegateCommand(
            () => _lbxObjectHandler.CopySelectedObjects(),
            () => _lbxObjectHandler?.CanCopy == true);

        // 貼り付け
        PasteCommand = new DelegateCommand(
            ()=> _lbxObjectHandler.PasteSelectedObjects(),
            ()=> _lbxObjectHandler?.CanPaste == true);

        // 削除
        DeleteCommand = new DelegateCommand(
            () => _lbxObjectHandler.RemoveSelectedObjects(),
            () => _lbxObjectHandler?.CanCutDelete == true);

        // すべて選択
        SelectAllCommand = new DelegateCommand(
            () => _lbxObjectHandler.SelectAllObjects(),
            () => _lbxObjectHandler?.Lbx.GetPtObjects().Any() == true);

        // 編集メニュー表示時
        EditMenuOpenedCommand = new DelegateCommand(() =>
        {
            // Edit items re-query their undo, redo, clipboard and selection predicates when the
            // menu opens. In each predicate, == true turns a null handler or manager into
            // disabled.
            UndoCommand.RaiseCanExecuteChanged();
            RedoCommand.RaiseCanExecuteChanged();
            CutCommand.RaiseCanExecuteChanged();
            CopyCommand.RaiseCanExecuteChanged();
            PasteCommand.RaiseCanExecuteChanged();
            DeleteCommand.RaiseCanExecuteChanged();
            SelectAllCommand.RaiseCanExecuteChanged();
        });

        // リンク メニュー 表示時
        LinkObjectMenuOpenedCommand = new DelegateCommand(() =>
        {
            // The four link items are refreshed on menu open. UpdateOptionsEnable also refreshes
            // them on selection and z-order changes.
            CreateLinkTextCommand.RaiseCanExecuteChanged();
            CreateLinkBarcodeCommand.RaiseCanExecuteChanged();
            LinkCommand.RaiseCanExecuteChanged();
            UnlinkCommand.RaiseCanExecuteChanged();
        });


        // 差込フィールド作成
        MergeFieldsCommand = new DelegateCommand(() =>
        {
            // Opens the merge-field dialog flow with the handler and merge field property. The
            // command is enabled only while a loader exists and is connected.
            DatabaseConnectFlow.ShowMergeFieldDialog(
                dialogService,
                _lbxObjectHandler,
                _mergeFieldProperty
            );
        }, () => _tableSourceLoader?.IsConnected ?? false);

        // 差込フィールド設定
        SetJoinedFieldCommand = new DelegateCommand<string>((fieldName) =>
        {
            // The string parameter goes to JoinedFieldView as fieldName, together with the merge
            // field property, the loader and the handler.
            IDialogParameters param = new DialogParameters()
            {
                { "MergeFieldProperty", _mergeFieldProperty },
                { "TableSourceLoader", _tableSourceLoader },
                { "lbxObjectHandler", _lbxObjectHandler },
                { "fieldName", fieldName }
            };
            dialogService.ShowDialog("JoinedFieldView", param, null);
        }, (_) => _tableSourceLoader.IsConnected);

        // 差込フィールド削除
        DeleteJoinedFieldCommand = new DelegateCommand<string>((fieldName) =>
        {
            // Removes the field by name from the merge field property. When JoinedFieldList then
            // raises CollectionChanged, JoinedFieldsChangeHandler rebuilds the menu.
            _mergeFieldProperty.RemoveJoinedField(fieldName);
        });

        // セルが選択状態か否か
        IsCellEnable = new ReactiveProperty<bool>(false).AddTo(_disposables);

        // ズームイン
        ZoomInCommand = new DelegateCommand(
            ()=> _operationDelegate?.ZoomInLbxView(),
            ()=> _lbxViewRenderer?.RenderScale != 4);
        
        // ズームアウト
        ZoomOutCommand = new DelegateCommand(
            ()=> _operationDelegate?.ZoomOutLbxView(),
            ()=> _lbxViewRenderer?.RenderScale != 0.25);

        // オブジェクトをセル内に挿入
        CellInsertObjectCommand = new DelegateCommand<string>((type) =>
        {
            // The string parameter must spell a CellContentType member exactly. Enum.Parse throws
            // ArgumentNullException for null and ArgumentException for any other text.
            _cellProperty.ChangeContent(Enum.Parse<CellContentType>(type));
        });

        // 表 (rows and columns of the selected cells)
        TableInsertRow = new DelegateCommand(() => _tableProperty.InsertCells(PtTableObjectProperty.TableDataType.Row), () => _lbxObjectHandler?.SelectedCells.Count > 0);
        // The ?. makes the comparison lifted, so a null handler gives null > 0, which is false,
        // and the command is disabled. Inserting and deleting rows or columns needs at least one
        // selected cell.
        TableInsertColumn = new DelegateCommand(() => _tableProperty.InsertCells(PtTableObjectProperty.TableDataType.Column), () => _lbxObjectHandler?.SelectedCells.Count > 0);
        TableInsertDeleteRow = new DelegateCommand(() => _tableProperty.DeleteCells(PtTableObjectProperty.TableDataType.Row), () => _lbxObjectHandler?.SelectedCells.Count > 0);
        TableInsertDeleteColumn = new DelegateCommand(() => _tableProperty.DeleteCells(PtTableObjectProperty.TableDataType.Column), () => _lbxObjectHandler?.SelectedCells.Count > 0);
        // Equalizing width works on columns and equalizing height on rows. Both need two or more
        // selected cells; for example, a single cell gives 1 > 1, which is false.
        TableDistributeWidth = new DelegateCommand(() => _tableProperty.EqualizeCellSize(PtTableObjectProperty.TableDataType.Column), () => _lbxObjectHandler?.SelectedCells.Count > 1);
        TableDistributeHeight = new DelegateCommand(() => _tableProperty.EqualizeCellSize(PtTableObjectProperty.TableDataType.Row), () => _lbxObjectHandler?.SelectedCells.Count > 1);
        // Merging needs at least two selected cells forming a rectangular range; with a null
        // handler, && short-circuits before _tableProperty is read. Unmerging needs only one
        // selected cell.
        TableMergeCells = new DelegateCommand(() => _tableProperty.MergeOrUnMergeCells(true), () => _lbxObjectHandler?.SelectedCells.Count > 1 && _tableProperty.SelectedCellRangeIsRect());
        TableUnmergeCells = new DelegateCommand(() => _tableProperty.MergeOrUnMergeCells(false), () => _lbxObjectHandler?.SelectedCells.Count > 0);

        // 固定テキスト追加
        InsertTextCommand = new DelegateCommand<PopupObjectInfo>((info) =>
        {
            // A null parameter falls back to fixed text. Both branches record the chosen kind in
            // the application info service and in _selectedTextInsertMethod before adding a Text
            // object with the Rectangle shape type.
            if (info is null)
            {
                applicationInfoService.SetTextInsertMethod(PopupObjectInfo.ObjectId.Fixed_Text);
                _selectedTextInsertMethod.Value = PopupObjectInfo.ObjectId.Fixed_Text;
                ILbxObjectHandler.ShapeObjectType shapeType = ILbxObjectHandler.ShapeObjectType.Rectangle;
                PopupObjectInfo.ObjectId objectType = PopupObjectInfo.ObjectId.Fixed_Text;
                InitPtObjUtil.AddNewObj(LibLbx.ObjectType.Text,
                    _lbxObjectHandler, shapeType, objectType, applicationInfoService);
                return;
            }
            applicationInfoService.SetTextInsertMethod(info.Id);
            _selectedTextInsertMethod.Value = info.Id;
            InitPtObjUtil.AddNewObj(LibLbx.ObjectType.Text,
                _lbxObjectHandler, ILbxObjectHandler.ShapeObjectType.Rectangle, info.Id, applicationInfoService);
        });

        // 枠線追加
        InsertFrameCommand = new DelegateCommand(() =>
        {
            // The frame, clip art, image and table inserts call the AddNewObj overload without the
            // application info service, always with Rectangle and Fixed_Text as the shape and
            // object arguments.
            InitPtObjUtil.AddNewObj(LibLbx.ObjectType.Frame, _lbxObjectHandler,
                ILbxObjectHandler.ShapeObjectType.Rectangle, PopupObjectInfo.ObjectId.Fixed_Text);
        });

        // クリップアート追加
        InsertClipArtCommand = new DelegateCommand(() =>
        {
            InitPtObjUtil.AddNewObj(LibLbx.ObjectType.Clipart, _lbxObjectHandler,
                ILbxObjectHandler.ShapeObjectType.Rectangle, PopupObjectInfo.ObjectId.Fixed_Text);
        });

        // 背景画像追加
        InsertImageCommand = new DelegateCommand(() =>
        {
            InitPtObjUtil.AddNewObj(LibLbx.ObjectType.Image, _lbxObjectHandler,
                ILbxObjectHandler.ShapeObjectType.Rectangle, PopupObjectInfo.ObjectId.Fixed_Text);
        });

        // 線追加
        InsertLineCommand = new DelegateCommand(() =>
        {
            // Lines pass the Line shape type and, unlike frames, also pass the application info
            // service.
            InitPtObjUtil.AddNewObj(LibLbx.ObjectType.Line, _lbxObjectHandler,
                ILbxObjectHandler.ShapeObjectType.Line, PopupObjectInfo.ObjectId.Fixed_Text, applicationInfoService);
        });

        // 四角形追加
        InsertRectangleCommand = new DelegateCommand(() =>
        {
            // Each shape command stores its kind through SetShapeInsertMethod and
            // _selectedShapeInsertMethod, then adds a Shape object whose ShapeObjectType matches
            // that kind: Rectangle, RoundRectangle or Ellipse.
            applicationInfoService.SetShapeInsertMethod(PopupObjectInfo.ObjectId.Rectangle);
            _selectedShapeInsertMethod.Value = PopupObjectInfo.ObjectId.Rectangle;
            InitPtObjUtil.AddNewObj(LibLbx.ObjectType.Shape, _lbxObjectHandler,
                ILbxObjectHandler.ShapeObjectType.Rectangle, PopupObjectInfo.ObjectId.Fixed_Text, applicationInfoService);
        });

        // 角丸四角形追加
        InsertRoundedRectangleCommand = new DelegateCommand(() =>
        {
            applicationInfoService.SetShapeInsertMethod(PopupObjectInfo.ObjectId.Rounded_Rectangle);
            _selectedShapeInsertMethod.Value = PopupObjectInfo.ObjectId.Rounded_Rectangle;
            InitPtObjUtil.AddNewObj(LibLbx.ObjectType.Shape, _lbxObjectHandler,
                ILbxObjectHandler.ShapeObjectType.RoundRectangle, PopupObjectInfo.ObjectId.Fixed_Text, applicationInfoService);
        });

        // 楕円追加
        InsertOvalCommand = new DelegateCommand(() =>
        {
            applicationInfoService.SetShapeInsertMethod(PopupObjectInfo.ObjectId.Ellipse);
            _selectedShapeInsertMethod.Value = PopupObjectInfo.ObjectId.Ellipse;
            InitPtObjUtil.AddNewObj(LibLbx.ObjectType.Shape, _lbxObjectHandler,
                ILbxObjectHandler.ShapeObjectType.Ellipse, PopupObjectInfo.ObjectId.Fixed_Text, applicationInfoService);
        });

        // 表追加
        InsertTableCommand = new DelegateCommand(() =>
        {
            InitPtObjUtil.AddNewObj(LibLbx.ObjectType.Table, _lbxObjectHandler,
                ILbxObjectHandler.ShapeObjectType.Rectangle, PopupObjectInfo.ObjectId.Fixed_Text);
        });

        // バーコード追加
        InsertBarCodeCommand = new DelegateCommand(() =>
        {
            // Barcodes are not added directly; InsertBarcodeDialogView receives the handler and
            // numbering property, and the result callback ignores the outcome.
            IDialogParameters param = new DialogParameters()
            {
                { "LbxObjectHandler", _lbxObjectHandler },
                { "NumberingProperty", _numberingProperty }
            };
            dialogService.ShowDialog("InsertBarcodeDialogView", param, result => { });
        });

        // 日時追加
        InsertDataTimeCommand = new DelegateCommand(() =>
        {
            // Date-time objects use the same AddNewObj path as text and shapes, passing the
            // application info service.
            InitPtObjUtil.AddNewObj(LibLbx.ObjectType.DateTime, _lbxObjectHandler,
                ILbxObjectHandler.ShapeObjectType.Rectangle, PopupObjectInfo.ObjectId.Fixed_Text, applicationInfoService);
        });

        #endregion
        #region ヘルプ
        HelpCommand = new DelegateCommand(() =>
        {
            // The help URL is chosen from the UI language in preferences and from whether the help
            // server settings report staging. The help-open log is sent only after the site is
            // opened.
            var general = _applicationInfoService.GetPreference().General;
            var helpServerEnvSettings = new HelpServerEnvSettings();
            var url = UrlUtil.GetHelpUrl(general.UILanguage, helpServerEnvSettings.IsStaging());
            win32Service.OpenWebsite(url);

            // CpslLog:ヘルプ（開く）
            logManager.SendMiscLog(Model.Enums.MiscLogType.HelpOpen);
        });
        #endregion

        // サポートサイト
        SupportWebCommand = new DelegateCommand(() =>
        {
            // The support URL combines the printer id, formatted as at least two uppercase hex
            // digits (10 gives 0A, 255 gives FF), with the three-letter Windows region and
            // language names.
            var region = regionService.ThreeLetterWindowsRegionName;
            var lang = cultureService.ThreeLetterWindowsLanguageName;
            var url = UrlUtil.GetSupportUrl(_lbxObjectHandler.Lbx.CurrentPrinterId.ToString("X2"), region, lang);
            win32Service.OpenWebsite(url);
        });

        //情報スキャン
        InformationScanCommand = new DelegateCommand(() =>
        {
            launcher.ShowSoftwareScanInfoDialog();
        });

        //バージョン情報
        AboutCommand = new DelegateCommand(() =>
        {
            // AboutView opens with no parameters and no result callback.
            dialogService.ShowDialog("AboutView", null, null);
        });

        //オプションを開く
        PreferencesCommand = new DelegateCommand(() =>
        {
            // Preferences and grid settings open the same OptionView with the handler. The
            // grid-settings command additionally passes isViewSetting set to true.
            IDialogParameters param = new DialogParameters()
            {
                { "LbxObjectHandler", _lbxObjectHandler }
            };
            dialogService.ShowDialog("OptionView", param, null);
        });

        //目盛設定
        OpenGridSettingsCommand = new DelegateCommand(() =>
        {
            IDialogParameters param = new DialogParameters()
            {
                { "LbxObjectHandler", _lbxObjectHandler },
                { "isViewSetting", true }
            };
            dialogService.ShowDialog("OptionView", param, null);
        });

        //グループ化
        GroupCommand = new DelegateCommand(()=>_lbxObjectHandler.GroupSelectedObjects(), ()=>_lbxObjectHandler?.IsGroupEnabled == true);

        //グループ解除
        UngroupCommand = new DelegateCommand(() =>_lbxObjectHandler.UngroupSelectedObjects(), () => _lbxObjectHandler?.IsUngroupEnabled == true);

        // リンク処理
        LinkCommand = new DelegateCommand(() => _lbxObjectHandler.LinkSelectedObjects(), () => _lbxObjectHandler?.IsLinkEnabled == true);

        // リンク解除
        UnlinkCommand = new DelegateCommand(() => _lbxObjectHandler.UnlinkSelectedObjects(), () => _lbxObjectHandler?.IsUnlinkEnabled == true);

        // テキストを含んだリンク作成
        CreateLinkTextCommand = new DelegateCommand(
            () => InitPtObjUtil.CreateLinkTextObject(_lbxObjectHandler, applicationInfoService),
            () => _lbxObjectHandler?.IsCreateLinkEnabled == true
        );

        // バーコードリンク作成
        CreateLinkBarcodeCommand = new DelegateCommand(() =>
        LinkBarcodeObjectCreator.Create(_lbxObjectHandler, directoryPathService),
        () => _lbxObjectHandler?.IsCreateLinkEnabled == true);

        // 最前面へ
        ForegroundCommand = new DelegateCommand(() => _ptObjectLayoutProperty.MoveZOrderForeground(), () => _ptObjectLayoutProperty?.CanMoveZOrderForeground() ?? false);

        // 最背面へ
        BackgroundCommand = new DelegateCommand(() => _ptObjectLayoutProperty.MoveZOrderBackground(), () => _ptObjectLayoutProperty?.CanMoveZOrderBackground() ?? false);

        // 前面へ
        ForwardCommand = new DelegateCommand(() => _ptObjectLayoutProperty.MoveZOrderForward(), () => _ptObjectLayoutProperty?.CanMoveZOrderForward() ?? false);

        // 背面へ
        BackwardCommand = new DelegateCommand(()=> _ptObjectLayoutProperty.MoveZOrderBackward(), () => _ptObjectLayoutProperty?.CanMoveZOrderBackward() ?? false);

        // 左揃え
        LeftAlignmentCommand = new DelegateCommand(() => _ptObjectLayoutProperty.AlignLeft(), () => _ptObjectLayoutProperty?.CanLayoutAlign() ?? false);

        // 水平方向中央揃え
        HorizontalCenterAlignmentCommand = new DelegateCommand(() => _ptObjectLayoutProperty.AlignHorizontalCenter(), () => _ptObjectLayoutProperty?.CanLayoutAlign() ?? false);

        // 右揃え
        RightAlignmentCommand = new DelegateCommand(() => _ptObjectLayoutProperty.AlignRight(), () => _ptObjectLayoutProperty?.CanLayoutAlign() ?? false);

        // 上揃え
        TopAlignmentCommand = new DelegateCommand(() => _ptObjectLayoutProperty.AlignTop(), () => _ptObjectLayoutProperty?.CanLayoutAlign() ?? false);

        // 垂直方向中央揃え
        VerticalCenterAlignmentCommand = new DelegateCommand(() => _ptObjectLayoutProperty.AlignVerticalCenter(), () => _ptObjectLayoutProperty?.CanLayoutAlign() ?? false);

        // 下揃え
        BottomAlignmentCommand = new DelegateCommand(() => _ptObjectLayoutProperty.AlignBottom(), () => _ptObjectLayoutProperty?.CanLayoutAlign() ?? false);

        // 同サイズ(水平方向)
        HorizontalJustifyAlignmentCommand = new DelegateCommand(() => _ptObjectLayoutProperty.AlignHorizontalJustify(), () => _ptObjectLayoutProperty?.CanLayoutAlignJustify() ?? false);

        // 同サイズ(垂直方向)
        VerticalJustifyAlignmentCommand = new DelegateCommand(() => _ptObjectLayoutProperty.AlignVerticalJustify(), () => _ptObjectLayoutProperty?.CanLayoutAlignJustify() ?? false);

        // 左に90度
        RotateLeftCommand = new DelegateCommand(() => _ptObjectLayoutProperty.RotateLeft(), () => _isSelectedObj);

        // 右に90度
        RotateRightCommand = new DelegateCommand(() => _ptObjectLayoutProperty.RotateRight(), () => _isSelectedObj);

        // 印刷可能領域に合わせる(最大化)
        ScaleToPrintAreaCommand = new DelegateCommand(() => _ptObjectLayoutProperty.MaximumSize(false), () => _isSelectedObj);

        // アスペクト比維持を印刷可領域に合わせる(最大化)
        ScaleToPrintAreaWithRatioCommand = new DelegateCommand(() => _ptObjectLayoutProperty.MaximumSize(true), () => _isSelectedObj);

        // サイズの拡大
        LayoutLargerCommand = new DelegateCommand(() => _ptObjectLayoutProperty.LayoutResizeByDiff(1), () => _isSelectedObj);

        // サイズの縮小
        LayoutSmallerCommand = new DelegateCommand(() => _ptObjectLayoutProperty.LayoutResizeByDiff(-1), () => _isSelectedObj);
        
        // 更新確認
        CheckUpdateCommand = new DelegateCommand(async () =>
        {
            // Picks the window that holds keyboard focus. If no window has focus, FirstOrDefault
            // yields null and null is passed on.
            var activeWindow = Application.Current.Windows.OfType<Window>()
                .FirstOrDefault(w => w.IsKeyboardFocusWithin);
            // The lambda is async, so DelegateCommand receives an async void action and returns to
            // its caller before the update check finishes.
            await updateAppService.CheckAndInstallIfRequired(false, activeWindow);
        });
    }

    #endregion

    #region INavigationAware
    /// <summary>
    /// Returning true tells Prism navigation to reuse this instance when navigating to its view,
    /// rather than creating a new one.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    /// <summary>
    /// Leaving the view needs no work here; teardown happens in Destroy.
    /// </summary>
    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }
    #endregion

    #region バインドされた変更を把握する
    /// <summary>
    /// Any change to the joined field list, of whatever kind, rebuilds the whole menu from the
    /// current list. For example, adding C to a list holding A and B yields the add entry plus A, B
    /// and C.
    /// </summary>
    private void JoinedFieldsChangeHandler(object sender, NotifyCollectionChangedEventArgs e)
    {
        UpdateJoinedFieldMenuCollection(_mergeFieldProperty.JoinedFieldList);
    }

    /// <summary>
    /// Z-order changes can change which layout and link commands apply, so all of their predicates
    /// are re-read.
    /// </summary>
    private void ObjectsZOrderChanged(object sender, EventArgs e)
    {
        UpdateOptionsEnable();
    }

    private void FontNameListChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // TextFont reads FontNameList by index, so the font items are rebuilt whenever the list is
        // swapped (printer fonts on or off); the new items take the enabled state of the selection.
        FontList.Clear();
        FontList.AddRange(_fontProperty.FontNameList.Select((_, i) => new TextFont(_fontProperty, i)));
        SetFormatMenuEnabled();
    }

    /// <summary>
    /// フォントの値が変更された時に実行されるイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void FontPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only re-read notifications are sent here. IsEnabled keeps the value SetFormatMenuEnabled
        // last assigned.
        foreach (var fontItem in FontList) fontItem.FontPropertyChanged();
        foreach (var sizeItem in SizeList) sizeItem.FontPropertyChanged();
        foreach (var styleItem in StyleList) styleItem.FontPropertyChanged();
    }
    /// <summary>
    /// Textの値が変更された時に実行されるイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void TextPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Text property changes notify the alignment, orientation, spacing and text-box items;
        // none of these items has its enabled state changed here.
        foreach (var alignmentItem in AlignmentList) alignmentItem.TextPropertyChanged();
        foreach (var orientationItem in OrientationList) orientationItem.TextPropertyChanged();
        foreach (var charSpacingItem in CharSpacingList) charSpacingItem.TextPropertyChanged();
        foreach (var lineSpacingItem in LineSpacingList) lineSpacingItem.TextPropertyChanged();
        foreach (var textBox in TextBoxList) textBox.TextPropertyChanged();
    }
    /// <summary>
    /// Names of the brightness and contrast child items. SetImageMenuItem uses each value's
    /// ToString as the item text.
    /// </summary>
    public enum ImageCtrlName
    {
        UseDefault,
        Up,
        Down
    }
    /// <summary>
    /// Tells a child image item whether it adjusts brightness or contrast.
    /// </summary>
    public enum ImageCtrlType
    {
        Brightness,
        Contrast,
    }

    /// <summary>
    /// Imageの値が変更された時に実行されるイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void ImagePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only child items react to image changes. Top-level entries whose Children is null are
        // skipped.
        foreach (var imageItem in ImageMenuList)
        {
            if (imageItem.Children == null) continue;
            foreach (var child in imageItem.Children) child.ImagePropertyChanged();
        }
    }

    /// <summary>
    /// DataTimeの値が変更された場合に実行されるイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void DateTimePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // A date-time entry with no children notifies itself; an entry with children notifies only
        // its children.
        foreach (var dataTimeItem in DateTimeMenuList)
        {
            if (dataTimeItem.Children.Count == 0) dataTimeItem.DateTimePropertyChanged();
            foreach (var child in dataTimeItem.Children) child.DateTimePropertyChanged();
        }
    }

    /// <summary>
    /// 図の値が変更された時に実行されるイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void DrawingPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Each fill pattern item re-reads the drawing property; the list is not rebuilt.
        foreach (var fillPatternItem in FillPatternList)
            fillPatternItem.DrawingPropertyChanged();
    }
    #endregion

    #region SelectedObjectsChangedHandler
    public enum NumericUpDownName
    {
        UseDefault,
        Tighten,
        Loosen
    }
    public enum TextBoxName
    {
        FixWidth,
        FixHeight,
        WrapText
    }
    public enum OrientationName
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// Runs when the handler's selected objects change and refreshes every state derived from the
    /// selection.
    /// </summary>
    private void SelectedObjectsChangedHandler(object sender, NotifyCollectionChangedEventArgs e)
    {
        //オブジェクトが選択されているかどうか(レイアウトの変更に使用する)
        _isSelectedObj = _lbxObjectHandler.SelectedObjects.Any();

        // _isSelectedObj must be updated before these calls, because the rotate, scale and resize
        // predicates read it. The table predicates, the format menu enable states and the layout
        // and link predicates are then refreshed, in that order.
        CanExecuteChanged();
        SetFormatMenuEnabled();
        UpdateOptionsEnable();

    }

    /// <summary>
    /// 選択されているオブジェクト・表の状態に応じて実行可能かのフラグを変更する
    /// </summary>
    /// <param name="databaseDataChanged"></param>
    private void UpdateOptionsEnable(bool databaseDataChanged = true)
    {
        // Covers the grouping, z-order, alignment, justify, rotation, scaling, resizing and link
        // commands. Table commands are refreshed separately by CanExecuteChanged.
        GroupCommand.RaiseCanExecuteChanged();
        UngroupCommand.RaiseCanExecuteChanged();
        ForegroundCommand.RaiseCanExecuteChanged();
        BackgroundCommand.RaiseCanExecuteChanged();
        ForwardCommand.RaiseCanExecuteChanged();
        BackwardCommand.RaiseCanExecuteChanged();
        LeftAlignmentCommand.RaiseCanExecuteChanged();
        HorizontalCenterAlignmentCommand.RaiseCanExecuteChanged();
        RightAlignmentCommand.RaiseCanExecuteChanged();
        TopAlignmentCommand.RaiseCanExecuteChanged();
        VerticalCenterAlignmentCommand.RaiseCanExecuteChanged();
        BottomAlignmentCommand.RaiseCanExecuteChanged();
        HorizontalJustifyAlignmentCommand.RaiseCanExecuteChanged();
        VerticalJustifyAlignmentCommand.RaiseCanExecuteChanged();
        RotateLeftCommand.RaiseCanExecuteChanged();
        RotateRightCommand.RaiseCanExecuteChanged();
        ScaleToPrintAreaCommand.RaiseCanExecuteChanged();
        ScaleToPrintAreaWithRatioCommand.RaiseCanExecuteChanged();
        LayoutLargerCommand.RaiseCanExecuteChanged();
        LayoutSmallerCommand.RaiseCanExecuteChanged();
        LinkCommand.RaiseCanExecuteChanged();
        UnlinkCommand.RaiseCanExecuteChanged();
        CreateLinkTextCommand.RaiseCanExecuteChanged();
        CreateLinkBarcodeCommand.RaiseCanExecuteChanged();
    }

    public void Destroy()
    {
        // Detaches the property and collection handlers first, then disposes _disposables.
        // Removing a handler that is not attached is a no-op, and CompositeDisposable ignores a
        // second Dispose.
        _fontProperty.PropertyChanged -= FontPropertyChanged;
        _textProperty.PropertyChanged -= TextPropertyChanged;
        _imageProperty.PropertyChanged -= ImagePropertyChanged;
        _dateTimeProperty.PropertyChanged -= DateTimePropertyChanged;
        _drawingProperty.PropertyChanged -= DrawingPropertyChanged;
        _fontProperty.FontNameList.CollectionChanged -= FontNameListChanged;
        _mergeFieldProperty.JoinedFieldList.CollectionChanged -= JoinedFieldsChangeHandler;
        _disposables.Dispose();
    }

    private void SelectedCellsChangedHandler(object sender, NotifyCollectionChangedEventArgs e)
    {
        // IsCellEnable is true when at least one cell is selected and false when none is.
        IsCellEnable.Value = _lbxObjectHandler.SelectedCells.Count > 0;
        // The table commands also depend on the selected cells, so they are refreshed here too.
        CanExecuteChanged();
        SetFormatMenuEnabled();
    }
    #endregion
    #region 表
    /// <summary>
    /// 表関係のメソッドを一つにまとめた
    /// </summary>
    private void CanExecuteChanged()
    {
        // Re-reads every table command predicate. Both selection handlers call it, because the
        // table predicates depend on the selected cells.
        TableInsertRow.RaiseCanExecuteChanged();
        TableInsertColumn.RaiseCanExecuteChanged();
        TableInsertDeleteRow.RaiseCanExecuteChanged();
        TableInsertDeleteColumn.RaiseCanExecuteChanged();
        TableDistributeWidth.RaiseCanExecuteChanged();
        TableDistributeHeight.RaiseCanExecuteChanged();
        TableMergeCells.RaiseCanExecuteChanged();
        TableUnmergeCells.RaiseCanExecuteChanged();
    }


    /// <summary>
    /// Imageに関するメニューのデータを設定する
    /// </summary>
    /// <param name="imageNames"></param>
    private void SetImageMenuItem(ImageCtrlName[] imageNames)
    {
        // Appends without clearing: a Change entry, an entry with empty text and a no-op action,
        // then the Brightness and Contrast parents. Each parent gets one child per given name; for
        // example, UseDefault, Up and Down give three children under each. A second call would
        // append four more entries.
        ImageMenuList.Add(new ImageMenu(_imageProperty, "Change...", () => _imageProperty.ChangeImage()));
        ImageMenuList.Add(new ImageMenu(_imageProperty, "", () => { }));
        var brightnessItemList = new ObservableCollection<ImageMenu>();
        var contrastItemList = new ObservableCollection<ImageMenu>();
        brightnessItemList.AddRange(imageNames.Select(
            (x => new ImageMenu(_imageProperty, x.ToString(), ImageCtrlType.Brightness)))
        );
        contrastItemList.AddRange(imageNames.Select(
            (x => new ImageMenu(_imageProperty, x.ToString(), ImageCtrlType.Contrast)))
        );
        ImageMenuList.Add(new ImageMenu(_imageProperty, "Brightness", brightnessItemList));
        ImageMenuList.Add(new ImageMenu(_imageProperty, "Contrast", contrastItemList));
    }


    /// <summary>
    /// 日付時刻追加に関する
    /// </summary>
    private void SetDateTimeMenuItem()
    {
        // Appends seven entries, two of them with empty text, without clearing the list first.
        DateTimeMenuList.Add(new DateTimeMenu(_dateTimeProperty, "Date"));
        DateTimeMenuList.Add(new DateTimeMenu(_dateTimeProperty, "Time"));
        DateTimeMenuList.Add(new DateTimeMenu(_dateTimeProperty, ""));
        DateTimeMenuList.Add(new DateTimeMenu(_dateTimeProperty, "Date Format"));
        DateTimeMenuList.Add(new DateTimeMenu(_dateTimeProperty, "Time Format"));
        DateTimeMenuList.Add(new DateTimeMenu(_dateTimeProperty, ""));
        DateTimeMenuList.Add(new DateTimeMenu(_dateTimeProperty, "Auto (Date/Time printed)"));
    }

    public void UpdateJoinedFieldMenuCollection(IEnumerable<string> joinedFields)
    {
        // Cleared first, so repeated calls replace the menu rather than append to it. The add
        // entry comes first, then one entry per field in input order; for example, fields A and B
        // give three entries.
        JoinedFieldMenuCollection.Clear();

        JoinedFieldMenuCollection.Add(
            new JoinedFieldMenuItem("",
                Properties.Resx.Resource.MBarDbJointFieldsAdd,
                SetJoinedFieldCommand)
        );

        JoinedFieldMenuCollection.AddRange(joinedFields.Select(
            field => new JoinedFieldMenu(field, SetJoinedFieldCommand, DeleteJoinedFieldCommand)
            )
        );
    }

    /// <summary>
    /// オブジェクトを選択するとき、書式系のメニューがすでに選択しているオブジェクトに意味のあるものであるかで
    /// 有効か無効化を指定する
    /// 背景色も同時設定している。
    /// </summary>
    private void SetFormatMenuEnabled()
    {
        // The Count check is needed because All over an empty selection is true. Text counts as
        // selected only when every selected object is a text, date-time or cable object.
        bool isTextSelected = _lbxObjectHandler.GetSelectedPtObjs().Count > 0 &&
            _lbxObjectHandler.GetSelectedPtObjs().All(obj => (obj is ITextObj || obj is IDateTimeObj || obj is ICableObj));
            
        // Any selected date-time object narrows the style and alignment menus below, even when
        // other object types are also selected.
        bool isDateTimeObject = _lbxObjectHandler.GetSelectedPtObjs().Any(
            obj =>obj is IDateTimeObj);

        foreach (var fontItem in FontList)
        {
            // Each item first gets its enabled state and is then told to re-read the font
            // property.
            fontItem.IsEnabled = isTextSelected;
            fontItem.FontPropertyChanged();
        }

        foreach (var sizeItem in SizeList)
        {
            sizeItem.IsEnabled = isTextSelected;
            sizeItem.FontPropertyChanged();
        }

        foreach (var styleItem in StyleList)
        {
            // With a text and a date-time object selected, underline, double underline,
            // strikethrough and double strikethrough are disabled while the other styles stay
            // enabled. With only plain text selected, all styles are enabled.
            styleItem.IsEnabled = isTextSelected &&
                (!isDateTimeObject || !_dateTimeUnableStyleNames.Contains(styleItem.TextStyleName));
            styleItem.FontPropertyChanged();
        }

        foreach (var alignmentItem in AlignmentList)
        {
            // The Equal alignment is disabled when any date-time object is selected; the other
            // alignments follow isTextSelected alone.
            alignmentItem.IsEnabled = isTextSelected &&
                (!isDateTimeObject || TextAlignmentName.Equal != alignmentItem.TextAlignmentName);
            alignmentItem.TextPropertyChanged();
        }

        foreach (var orientationItem in OrientationList)
        {
            orientationItem.IsEnabled = isTextSelected;
            orientationItem.TextPropertyChanged();
        }
        
        foreach (var charSpacingItem in CharSpacingList)
        {
            charSpacingItem.IsEnabled = isTextSelected;
            charSpacingItem.TextPropertyChanged();
        }

        foreach (var lineSpacingItem in LineSpacingList)
        {
            lineSpacingItem.IsEnabled = isTextSelected;
            lineSpacingItem.TextPropertyChanged();
        }

        foreach (var textBox in TextBoxList)
        {
            textBox.IsEnabled = isTextSelected;
            textBox.TextPropertyChanged();
        }
    }

    private void UpdateRecentFiles()
    {
        // Cleared first, so a null or empty access list leaves no stale entries behind.
        RecentFiles.Clear();
        var accessInfos = _applicationInfoService.GetLatestFileAccessInfo();
        if(accessInfos is not null && accessInfos.Count > 0)
        {
            // Sorted newest first by access-or-print date and capped at ten; for example, fifteen
            // records yield the ten most recent.
            RecentFiles.AddRange(
                accessInfos.OrderByDescending(x => x.AccessOrPrintDate)
                .Select(x => new RecentFile(x.Path))
                .Take(10)
            );
        }
    }

    #endregion

    private void LbxFileAccessInfoChanged(object? sender, EventArgs e)
    {
        // Raised by the application info service; this handler is detached when Destroy disposes
        // _disposables.
        UpdateRecentFiles();
    }

    private void LbxFileSaved(object? sender, string fileName)
    {
        // After a save, the export predicate is re-read so the export item reflects the operator's
        // IsExportEnabled.
        ExportCommand.RaiseCanExecuteChanged();
    }
}
