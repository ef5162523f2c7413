/*
 * Builds the rows, the preview and the click overlays from the parameters the dialog is opened
 * with, then keeps them in step as the user edits. Each row's field change and each change of the
 * chosen record run UpdatePreview. UpdatePreview renders a new image and rebuilds one overlay per
 * row, matched by index. The selected row index only toggles overlay highlights. OK commits any
 * pending connection, applies the assignments to the label and stores the zoom. Closing disposes
 * the renderer and every subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Media.Imaging;
using LbxViewBase.Wpf.Models;
using LibLbx;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Services;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels;

/// <summary>
/// Merge-field assignment dialog: one row per mergeable object with the database field it takes,
/// a preview of the chosen record with the fields applied, and OK, Cancel and Back.
/// Parameters come from DatabaseConnectFlow.
/// </summary>
public class MergeFieldViewModel : BindableBase, IDialogAware, IDisposable
{
    /// <summary>
    /// One mergeable object and the field assigned to it; an empty field means none.
    /// </summary>
    public class MergeFieldAssignment : BindableBase
    {
        private string _fieldName;

        public MergeFieldAssignment(IPtObj ptObject, string fieldName)
        {
            PtObject = ptObject;
            _fieldName = fieldName;
        }

        public IPtObj PtObject { get; }

        public string ObjectName => PtObject.ObjectName;

        public string FieldName
        {
            get => _fieldName;
            set => SetProperty(ref _fieldName, value);
        }
    }

    /// <summary>
    /// Owns the reactive properties, Zoom and the per-row FieldName subscriptions made in
    /// OnDialogOpened, so one Dispose releases them all.
    /// </summary>
    private readonly CompositeDisposable _disposables = new();
    private readonly IDirectoryPathService _directoryPathService;
    private ILbxObjectHandler _lbxObjectHandler;
    /// <summary>
    /// Null unless the caller passes "commitConnection"; Ok invokes it only when set.
    /// </summary>
    private Action _commitConnection;
    /// <summary>
    /// Null until OnDialogOpened and again after Dispose, and UpdatePreview does nothing while it
    /// is null.
    /// </summary>
    private MergeFieldPreviewRenderer _renderer;

    public string Title => Properties.Resx.Resource.DlgDbMergeFldAsgn;

    public event Action<IDialogResult> RequestClose;

    public ObservableCollection<string> Fields { get; } = new();

    public ObservableCollection<MergeFieldAssignment> Assignments { get; } = new();

    public ObservableCollection<MergeFieldOverlayItem> OverlayItems { get; } = new();

    public ReactiveProperty<int> SelectedAssignmentIndex { get; }

    public ReactiveProperty<DataTable> DatabaseRecords { get; }

    public ReactiveProperty<int> SelectedRecordIndex { get; }

    public ReactiveProperty<BitmapImage> PreviewImage { get; }

    public ReactiveProperty<bool> ShowBackButton { get; }

    public ZoomControlViewModel Zoom { get; }

    public DelegateCommand<MergeFieldOverlayItem> OverlayClickCommand { get; }

    public DelegateCommand OkCommand { get; }

    public DelegateCommand CancelCommand { get; }

    public DelegateCommand BackCommand { get; }

    public MergeFieldViewModel(IDirectoryPathService directoryPathService, IApplicationInfoService applicationInfoService)
    {
        _directoryPathService = directoryPathService;
        // -1 selects no row, so no overlay starts highlighted.
        SelectedAssignmentIndex = new ReactiveProperty<int>(-1).AddTo(_disposables);
        DatabaseRecords = new ReactiveProperty<DataTable>().AddTo(_disposables);
        SelectedRecordIndex = new ReactiveProperty<int>(0).AddTo(_disposables);
        PreviewImage = new ReactiveProperty<BitmapImage>().AddTo(_disposables);
        ShowBackButton = new ReactiveProperty<bool>(false).AddTo(_disposables);
        // The zoom starts from the stored percent, and Ok is the only place that writes it back.
        Zoom = new ZoomControlViewModel(applicationInfoService.GetLatestMergeFieldZoomPercent(),
            percent => applicationInfoService.UpdateLatestMergeFieldZoomPercent(percent)).AddTo(_disposables);

        // A click on an object in the preview selects its row.
        OverlayClickCommand = new DelegateCommand<MergeFieldOverlayItem>(item => SelectedAssignmentIndex.Value = item.MergeFieldIndex);
        // Only the highlight flags change here; the overlays themselves are rebuilt only by
        // UpdatePreview.
        SelectedAssignmentIndex.Subscribe(index =>
        {
            foreach (var overlay in OverlayItems)
                overlay.IsHighlighted = overlay.MergeFieldIndex == index;
        }).AddTo(_disposables);
        // ReactiveProperty pushes its current value on subscribe, but _renderer is still null
        // here, so that first call returns at once.
        SelectedRecordIndex.Subscribe(_ => UpdatePreview()).AddTo(_disposables);

        OkCommand = new DelegateCommand(Ok);
        CancelCommand = new DelegateCommand(() => Close(ButtonResult.Cancel));
        // Back closes with Abort so the caller can tell it apart from Cancel.
        BackCommand = new DelegateCommand(() => Close(ButtonResult.Abort));
    }

    /// <summary>
    /// A pending connection is committed first, so the label has the new database when the
    /// fields are merged.
    /// </summary>
    private void Ok()
    {
        _commitConnection?.Invoke();
        // The objects are the dictionary keys, so each object may appear in only one row. A null
        // field is passed as empty, which means no field.
        var mergeObjs = Assignments.ToDictionary(a => a.PtObject, a => a.FieldName ?? string.Empty);
        // With no rows, nothing is merged, but the zoom is still saved and the dialog closes with
        // OK.
        if (mergeObjs.Count > 0)
            _lbxObjectHandler.MergeField(mergeObjs, true);
        Zoom.Save();
        Close(ButtonResult.OK);
    }

    private void Close(ButtonResult result)
    {
        RequestClose?.Invoke(new DialogResult(result));
    }

    private void UpdatePreview()
    {
        if (_renderer is null)
            return;
        // Field names go in row order, and the loop below pairs the i-th returned rectangle with
        // the i-th row.
        var (image, rects) = _renderer.Render(Assignments.Select(a => a.FieldName ?? string.Empty).ToList(),
            SelectedRecordIndex.Value);
        PreviewImage.Value = image;
        // The overlays are rebuilt on every render, and the highlight is set again from the
        // current selection.
        OverlayItems.Clear();
        // The loop is bounded by both counts. For example, 3 rows and 2 rectangles give 2
        // overlays, and the third row cannot be clicked in the preview.
        for (var i = 0; i < rects.Count && i < Assignments.Count; i++)
        {
            var rect = rects[i];
            OverlayItems.Add(new MergeFieldOverlayItem(Assignments[i].PtObject, Assignments[i].ObjectName,
                rect.Left, rect.Top, rect.Width, rect.Height, i)
            {
                IsHighlighted = i == SelectedAssignmentIndex.Value
            });
        }
    }

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
        // The renderer and all subscriptions are released here, so this instance is not used again
        // after it closes.
        Dispose();
    }

    /// <summary>
    /// Rows start from the objects' current fields, except for a new connection that does not
    /// keep them; those start with no field.
    /// </summary>
    public void OnDialogOpened(IDialogParameters parameters)
    {
        _lbxObjectHandler = parameters.GetValue<ILbxObjectHandler>("lbxObjectHandler");
        var mergeableObjs = parameters.GetValue<List<IPtObj>>("mergeableObjs");
        Fields.AddRange(parameters.GetValue<List<string>>("fields"));
        ShowBackButton.Value = parameters.GetValue<bool>("showBackButton");
        parameters.TryGetValue("commitConnection", out _commitConnection);
        parameters.TryGetValue("pendingConnection", out PendingDatabaseConnection pendingConnection);
        // With no pending connection, the current fields are always kept; otherwise the caller
        // decides through "keepCurrentAssignments".
        var keepAssignments = pendingConnection is null || parameters.GetValue<bool>("keepCurrentAssignments");

        var styles = _lbxObjectHandler.Lbx.GetDatabaseMergeFieldStyles();
        foreach (var obj in mergeableObjs)
        {
            var styleName = obj.GetDbMergeProperty().MergeFieldStyle;
            // The object's current field is found through its merge style name, using the first
            // style with that name; a missing style gives null.
            var fieldName = keepAssignments ? styles.FirstOrDefault(s => s.Name == styleName)?.FieldName : null;
            // A field that is not in the offered list becomes empty. For example, "Price" with
            // fields {"Name","Code"} starts with no field, and a null name is treated the same
            // way.
            var assignment = new MergeFieldAssignment(obj, Fields.Contains(fieldName) ? fieldName : string.Empty);
            // Passing false skips the current value, so building the rows does not render once per
            // row; the single first render comes at the end.
            assignment.ObserveProperty(a => a.FieldName, false).Subscribe(_ => UpdatePreview()).AddTo(_disposables);
            Assignments.Add(assignment);
        }

        // The records come from the pending connection's data when there is one, otherwise from
        // the label's current database.
        DatabaseRecords.Value = pendingConnection?.Data ?? _lbxObjectHandler.DatabaseData.Value;
        // The renderer is created only after every row exists, so the next call draws all of them
        // at once.
        _renderer = MergeFieldPreviewRenderer.Create(_lbxObjectHandler, mergeableObjs, _directoryPathService, pendingConnection);
        UpdatePreview();
    }

    public void Dispose()
    {
        // Setting the renderer to null makes any later UpdatePreview return early instead of using
        // the disposed renderer.
        _renderer?.Dispose();
        _renderer = null;
        _disposables.Dispose();
    }
}
