/*
 * Shows the document, printer, port and a running "printed/total" count while labels print, then
 * closes itself when the job finishes. The caller passes a PrintProgressInfo under its type name
 * when opening the dialog. That object supplies the static texts, a PrintedCount stream that
 * drives the counter, and a Completion task that the Loaded command awaits. Closing happens on
 * completion or on Cancel, and the _isClosed flag stops a second close request after the dialog is
 * gone.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Reactive.Disposables;
using System.Threading.Tasks;

namespace PrinoRa.Wpf.ViewModels;

public class PrintProgressViewModel : BindableBase, IDialogAware, IDestructible
{
    private readonly CompositeDisposable _disposables = new();
    private PrintProgressInfo? _printProgressInfo;
    /// <summary>
    /// This is set by OnDialogClosed and checked in Close, so the completion path does nothing if
    /// Cancel already closed the dialog.
    /// </summary>
    private bool _isClosed;

    public ReactiveProperty<string> DocumentName { get; }
    public ReactiveProperty<string> PrinterName { get; }
    public ReactiveProperty<string> PortMessage { get; }
    public ReactiveProperty<string> PrintedCountText { get; }
    public ReactiveProperty<int> PrintedCount { get; }
    public ReactiveProperty<int> TotalLabelCount { get; }

    public DelegateCommand LoadedCommand { get; }
    public DelegateCommand CancelCommand { get; }

    public string Title { get; }
    public event Action<IDialogResult>? RequestClose;

    public PrintProgressViewModel(IAssemblyInfoService assemblyInfoService)
    {
        Title = $"{assemblyInfoService.AppName} {new Version(assemblyInfoService.AssemblyVersion).Major}";

        DocumentName = new ReactiveProperty<string>().AddTo(_disposables);
        PrinterName = new ReactiveProperty<string>().AddTo(_disposables);
        PortMessage = new ReactiveProperty<string>().AddTo(_disposables);
        PrintedCountText = new ReactiveProperty<string>().AddTo(_disposables);
        PrintedCount = new ReactiveProperty<int>().AddTo(_disposables);
        TotalLabelCount = new ReactiveProperty<int>().AddTo(_disposables);

        LoadedCommand = new DelegateCommand(async () => await CloseWhenPrintCompletedAsync());
        CancelCommand = new DelegateCommand(() => Close(ButtonResult.Cancel));
    }

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
        _isClosed = true;
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        _printProgressInfo = parameters.GetValue<PrintProgressInfo>(nameof(PrintProgressInfo));
        DocumentName.Value = _printProgressInfo.DocumentName;
        PrinterName.Value = _printProgressInfo.PrinterName;
        // The "%1" placeholder in the resource string is replaced by the port name.
        PortMessage.Value = Resource.DlgPrintPrgsOnPort.Replace("%1", _printProgressInfo.PortName);
        // This must be set before UpdatePrintedCount runs, because the counter text reads it.
        TotalLabelCount.Value = _printProgressInfo.TotalLabelCount;
        // This shows "0/total" right away, for example "0/12", before the stream reports any
        // progress.
        UpdatePrintedCount(0);
        // Each reported count rewrites both the number and the text, so 5 of 12 shows "5/12". The
        // subscription is released in Destroy.
        _printProgressInfo.PrintedCount.Subscribe(UpdatePrintedCount).AddTo(_disposables);
    }

    public void Destroy()
    {
        _disposables.Dispose();
    }

    private void UpdatePrintedCount(int printedCount)
    {
        PrintedCount.Value = printedCount;
        PrintedCountText.Value = $"{printedCount}/{TotalLabelCount.Value}";
    }

    private async Task CloseWhenPrintCompletedAsync()
    {
        try
        {
            // This relies on OnDialogOpened having run before the view's Loaded event fires the
            // command.
            await _printProgressInfo!.Completion;
        }
        catch (Exception)
        {
        }

        // Any fault or cancellation of Completion is swallowed, so the dialog still closes with
        // OK.
        Close(ButtonResult.OK);
    }

    private void Close(ButtonResult buttonResult)
    {
        if (_isClosed)
        {
            return;
        }
        RequestClose?.Invoke(new DialogResult(buttonResult));
    }
}
