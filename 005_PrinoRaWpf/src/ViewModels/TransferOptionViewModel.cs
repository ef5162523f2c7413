/*
 * Backs a dialog that lists the text objects whose edit-on-print format is "%U" in a numbered
 * input order, lets the user move the selected entry up or down, and edits a transfer script kept
 * in the label's summary information. When the dialog opens, it reads the object handler from the
 * dialog parameters, builds the list and loads the script. Each selection change recomputes the
 * move flags, and each flag change refreshes its command's enabled state. OK writes the script
 * back and closes the dialog. Closing disposes the collected reactive objects.
 */
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using LibLbx;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace PrinoRa.Wpf.ViewModels
{
    public class TransferOptionViewModel : BindableBase, IDialogAware
    {
        public string Title => Resource.DlgTransferOptionTitle;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Set in OnDialogOpened. The list builder and the OK command dereference it with !, so
        /// they assume the dialog has been opened first.
        /// </summary>
        private ILbxObjectHandler? _lbxObjectHandler;

        public ObservableCollectionExtended<ObjectPreviewData> InputOrderList { get; }
        public ReactiveProperty<ObjectPreviewData?> SelectedObject { get; }

        public DelegateCommand MoveForwardCommand { get; }
        public DelegateCommand MoveBackwardCommand { get; }

        public ReactiveProperty<bool> CanMoveForward { get; }
        public ReactiveProperty<bool> CanMoveBackward { get; }

        public ReactiveProperty<string> CustomCommandContent { get; set; }
        public ReactiveProperty<bool> IsEditCommandVisible { get; }
        public DelegateCommand EditCommand { get; }

        public DelegateCommand CancelCommand { get; }
        public DelegateCommand OKCommand { get; }

        public event System.Action<IDialogResult>? RequestClose;

        public TransferOptionViewModel(IWindowService windowService)
        {
            InputOrderList = new ObservableCollectionExtended<ObjectPreviewData>();
            SelectedObject = new ReactiveProperty<ObjectPreviewData?>().AddTo(_disposables);

            CanMoveForward = new ReactiveProperty<bool>().AddTo(_disposables);
            CanMoveBackward = new ReactiveProperty<bool>().AddTo(_disposables);

            MoveForwardCommand = new DelegateCommand(
                () => UpdateInputOrder(true),
                () => CanMoveForward.Value);
            MoveBackwardCommand = new DelegateCommand(
                () => UpdateInputOrder(false),
                () => CanMoveBackward.Value);

            // Every selection change recomputes both move flags, including the reassignment made
            // after a move.
            SelectedObject.Subscribe(_ => UpdateCanMove());

            // DelegateCommand does not watch these flags itself, so each change raises
            // CanExecuteChanged to re-evaluate the button state.
            CanMoveForward.Subscribe(_ => MoveForwardCommand.RaiseCanExecuteChanged())
                .AddTo(_disposables);
            CanMoveBackward.Subscribe(_ => MoveBackwardCommand.RaiseCanExecuteChanged())
                .AddTo(_disposables);

            CustomCommandContent = new ReactiveProperty<string>("").AddTo(_disposables);

            IsEditCommandVisible = new ReactiveProperty<bool>().AddTo(_disposables);

            EditCommand = new DelegateCommand(() =>
            {
                // Only an OK result from the edit dialog hides the edit button. Any other result
                // leaves it visible.
                if (windowService.ShowEditCustomCommandDialog() != ButtonResult.OK)
                {
                    return;
                }
                IsEditCommandVisible.Value = false;
            });

            CancelCommand = new DelegateCommand(() => RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel)));

            OKCommand = new DelegateCommand(() =>
            {
                LibLbx.SummaryInformation summaryInformation = _lbxObjectHandler!.Lbx.GetSummaryInformation();
                // Line breaks are converted from CRLF to LF before storing, so "a\r\nb" is stored
                // as "a\nb".
                summaryInformation.TransferScript = CustomCommandContent.Value.Replace("\r\n", "\n");
                _lbxObjectHandler.Lbx.SetSummaryInformation(summaryInformation);

                // プレビュー更新のため空のオブジェクトリストを選択する
                _lbxObjectHandler.SelectedObjects.AddRange([]);
                RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
            });
        }

        private void InitialInputOrderList()
        {
            var allObjects = _lbxObjectHandler!.Lbx.GetPtObjects().EnumerateAllPtObjects(
                true, false, false, false).ToList();
            if (allObjects.Count == 0)
            {
                return;
            }
            // Keeps the first 255 matching objects in enumeration order, then sorts them by
            // EditOnPrintOrder. If nothing matches, the existing list is left unchanged.
            var sortedTextObjectsList = allObjects.OfType<LibLbx.ITextObj>()
                .Where(x => x.EditOnPrintFormat == "%U")
                .Take(255)
                .OrderBy(x => x.EditOnPrintOrder)
                .ToList();
            if (sortedTextObjectsList.Count == 0)
            {
                return;
            }
            // Each entry gets its 1-based position, so the first sorted object is numbered 1.
            var objectPreviewDatas = sortedTextObjectsList
                .Select((obj, i) => new ObjectPreviewData(obj, i + 1));
            InputOrderList.ClearAndAddRange(objectPreviewDatas);
        }

        private void UpdateCanMove()
        {
            // IndexOf returns -1 when nothing is selected, which disables both moves. With three
            // items, index 0 allows only backward and index 2 allows only forward.
            var selectedIndex = InputOrderList.IndexOf(SelectedObject.Value);
            CanMoveForward.Value = selectedIndex > 0;
            CanMoveBackward.Value = selectedIndex >= 0 && selectedIndex < InputOrderList.Count - 1;
            // Passing null signals that every property may have changed.
            RaisePropertyChanged(null);
        }

        private void UpdateInputOrder(bool isMoveForward)
        {
            // Relies on the commands' can-execute guards to keep the selected index and the swap
            // target inside the list.
            var selectedIndex = InputOrderList.IndexOf(SelectedObject.Value);
            var objectPreviewDataList = InputOrderList.ToList();

            // Forward means toward index 0, so moving the item at index 2 forward swaps it with
            // index 1.
            var swapTargetIndex = isMoveForward ? selectedIndex - 1 : selectedIndex + 1;
            (objectPreviewDataList[swapTargetIndex], objectPreviewDataList[selectedIndex])
                = (objectPreviewDataList[selectedIndex], objectPreviewDataList[swapTargetIndex]);

            // Every entry is rebuilt so that the numbers follow the new positions.
            var newList = objectPreviewDataList
                .Select((obj, i) => new ObjectPreviewData(obj.Object, i + 1));
            InputOrderList.ClearAndAddRange(newList);

            // プロパティ変更通知で更新されないためここで直接代入する
            SelectedObject.Value = InputOrderList[swapTargetIndex];
        }

        public bool CanCloseDialog() => true;

        public void OnDialogClosed() => _disposables.Dispose();

        /// <summary>
        /// The handler must be passed under the key "ILbxObjectHandler". It is read before the list
        /// and the script, because both depend on it.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            _lbxObjectHandler = parameters.GetValue<LbxViewBase.Wpf.Models.ILbxObjectHandler>("ILbxObjectHandler");
            InitialInputOrderList();

            LibLbx.SummaryInformation summaryInformation = _lbxObjectHandler.Lbx.GetSummaryInformation();
            CustomCommandContent.Value = summaryInformation.TransferScript;
            // The edit button is shown only when ValidateScripts accepts the stored script.
            IsEditCommandVisible.Value = FeatherScriptUtil.ValidateScripts(
                summaryInformation.TransferScript, _lbxObjectHandler);
            RaisePropertyChanged(null);
        }
    }
}
