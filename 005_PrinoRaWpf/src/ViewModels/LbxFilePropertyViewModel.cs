using System.Reactive.Disposables;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using LbxViewBase.Wpf.Models;
using PrinoRa.Wpf.Properties.Resx;

namespace PrinoRa.Wpf.ViewModels;

public class LbxFilePropertyViewModel : BindableBase, IDialogAware
{
    public LbxFilePropertyViewModel()
    {
        CustomCommandContent = new ReactiveProperty<string>("")
            .AddTo(_disposables);

        CancelCommand = new DelegateCommand(() =>
        {
            RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
            return;
        });
        OKCommand = new DelegateCommand(() =>
        {
            // Read, modify and write back the whole summary so only the transfer script changes.
            var summary = _lbxObjectHandler.Lbx.GetSummaryInformation();
            // Normalize again on save, since the bound value may still hold CRLF pairs the view
            // had not yet collapsed.
            summary.TransferScript = CustomCommandContent.Value.Replace("\r\n", "\n");
            _lbxObjectHandler.Lbx.SetSummaryInformation(summary);

            // 結果通知
            RequestClose.Invoke(new DialogResult(ButtonResult.OK));
            return;
        });
    }

    public string Title => Resource.DlgLayoutPropertyTitle;

    public ReactiveProperty<string> CustomCommandContent { get; set; }

    public DelegateCommand CancelCommand { get; }
    public DelegateCommand OKCommand { get; }

    public event Action<IDialogResult>? RequestClose;

    private readonly CompositeDisposable _disposables = new();
    private ILbxObjectHandler _lbxObjectHandler;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
        // Disposes the reactive property; the view model is not reused after the dialog closes.
        _disposables.Dispose();
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        // Must run before OK is invoked, since the handler is only assigned here.
        _lbxObjectHandler = parameters.GetValue<ILbxObjectHandler>("ILbxObjectHandler");
        CustomCommandContent.Value = _lbxObjectHandler.Lbx.GetSummaryInformation().TransferScript;
    }
}
