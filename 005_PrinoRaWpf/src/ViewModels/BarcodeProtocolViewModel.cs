/*
 * A Prism dialog view model that lets the user pick one barcode protocol from a list supplied by
 * the caller. The caller passes the list and an initial index when the dialog opens. OK hands back
 * the chosen index under "SelectedProtocolIndex", while Cancel returns no parameters.
 */
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using PrinoRa.Wpf.Model;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels;

public class BarcodeProtocolViewModel : BindableBase, IDialogAware
{
    public string Title { get => Properties.Resx.Resource.DlgBrcdBrcd; }

    public ObservableCollection<BarcodeProtocolOverview> ProtocolOverviewList { get; }

    public ReactiveProperty<int> SelectedProtocolIndex { get; }

    /// <summary>
    /// ElementAtOrDefault yields null for the initial -1 or for any index past the list, so no
    /// selection gives null.
    /// </summary>
    public BarcodeProtocolOverview? SelectedProtocol => ProtocolOverviewList.ElementAtOrDefault(SelectedProtocolIndex.Value);

    public DelegateCommand OkCommand { get; }
    public DelegateCommand CancelCommand { get; }


    public event Action<IDialogResult>? RequestClose;
    
    private readonly CompositeDisposable _disposables = [];

    public BarcodeProtocolViewModel()
    {
        ProtocolOverviewList = [];
        // DistinctUntilChanged stops a repeated write of the same index from raising a change.
        SelectedProtocolIndex = new ReactiveProperty<int>(-1, mode: ReactivePropertyMode.DistinctUntilChanged).AddTo(_disposables);
        // SelectedProtocol is computed, so its change is raised by hand whenever the index
        // changes.
        SelectedProtocolIndex.Subscribe(_ =>
        {
            RaisePropertyChanged(nameof(SelectedProtocol));
        });

        OkCommand = new DelegateCommand(Ok);
        CancelCommand = new DelegateCommand(Cancel);
    }

    private void Ok()
    {
        // The raw index is returned, so it can be -1 when nothing is selected.
        var selectedProtocolIndex = SelectedProtocolIndex.Value;
        var result = new DialogParameters
        {
            { "SelectedProtocolIndex", selectedProtocolIndex }
        };

        RequestClose?.Invoke(new DialogResult(ButtonResult.OK, result));
    }

    private void Cancel()
    {
        RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel));
    }


    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        if (parameters.TryGetValue("BarcodeProtocolOverviewList", out IEnumerable<BarcodeProtocolOverview> barcodeOverviewList))
        {
            // Items are appended, not replacing the existing ones.
            ProtocolOverviewList.AddRange(barcodeOverviewList);
        }
        // The index is set after the list is filled, so SelectedProtocol resolves against the
        // loaded items.
        if (parameters.TryGetValue("SelectedProtocolIndex", out int protocolIndex))
        {
            SelectedProtocolIndex.Value = protocolIndex;
        }
    }
}
