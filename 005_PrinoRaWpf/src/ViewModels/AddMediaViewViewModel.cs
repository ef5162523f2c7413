/*
 * A Prism dialog view model that adds a new media paper, a new media color, or both, for a
 * printer. OnDialogOpened must run first: it reads the printer name, model name, owner window and
 * NewMediaInfo from the dialog parameters and copies NewMediaInfo's flags, id and colors into
 * properties. OK closes the dialog and runs the add steps through AddMediaProperty. It then reads
 * the outcome from AddMediaResult, which mirrors AddMediaProperty's own AddMediaResult, and shows
 * either a restart prompt or an error message.
 */
using System.ComponentModel.DataAnnotations;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels;

public class AddMediaViewViewModel : BindableBase, IDialogAware
{
    public string Title { get => ""; }

    public string PrinterName { get; private set; } = "";

    public string ModelName { get; private set; } = "";

    public bool IsNewMediaPaper { get; private set; }

    public bool IsNewMediaColor { get; private set; }

    public int NewMediaId { get; private set; }

    private ReadOnlyReactiveProperty<AddMediaProperty.AddMediaResultType> AddMediaResult { get; }

    public ColorCombination? NewColorList { get; private set; }

    public MediaInfo? NewMediaInfo { get; private set; }

    public Window? Owner { get; private set; } = null;

    public event Action<IDialogResult>? RequestClose;

    public DelegateCommand OkCommand { get; }
    public DelegateCommand CancelCommand { get; }
    public BitmapSource UcaShieldImage { get; private set; }

    public AddMediaViewViewModel(IWindowService windowService, IEventAggregator eventAggregator, IAddMediaColorService addMediaService)
    {
        _windowService = windowService;
        _addMediaProperty = new AddMediaProperty(eventAggregator, windowService, addMediaService);
        // ObserveProperty turns AddMediaProperty's change notifications into a stream, so
        // AddMediaResult.Value is current right after each add step returns. The subscription is
        // disposed with _disposables.
        AddMediaResult = _addMediaProperty.ObserveProperty(x => x.AddMediaResult).ToReadOnlyReactiveProperty(initialValue: default).AddTo(_disposables);

        UcaShieldImage = Resources.Controls.CreateUacShieldImage.GetSecurityIcon();

        OkCommand = new DelegateCommand(ShowAddMediaUacDialog);
        CancelCommand = new DelegateCommand(Cancel);
    }

    private readonly CompositeDisposable _disposables = [];

    private readonly AddMediaProperty _addMediaProperty;
    private readonly IWindowService _windowService;

    private void ShowAddMediaUacDialog()
    {
        // Closes this dialog with a null result before any add step runs.
        RequestClose?.Invoke(default);

        if (IsNewMediaPaper)
        {
            _addMediaProperty.ShowAddMediaProgressDialog(PrinterName, Owner);
            // The color is added only after the paper step reports Success. If the paper step
            // fails, the color step is skipped and the result dialog shows the paper failure.
            if (AddMediaResult.Value == AddMediaProperty.AddMediaResultType.Success && IsNewMediaColor)
            {
                _addMediaProperty.AddMediaColorDialog(ModelName, NewMediaId, NewColorList!.ToGetColorCombination());
            }
        }
        else if (IsNewMediaColor)
        {
            // Color-only path: no paper is added, and the color goes under NewMediaId.
            _addMediaProperty.AddMediaColorDialog(ModelName, NewMediaId, NewColorList!.ToGetColorCombination());
        }

        // If neither flag is set, no step runs and the result shown is whatever AddMediaResult
        // already holds. Owner must have been passed as a parameter.
        ShowAddMediaResultDialog(AddMediaResult.Value, Owner!);
    }

    /// <summary>
    /// Maps the outcome to one follow-up dialog: Success asks to restart, ErrorPaperListFull shows
    /// message 3, ErrorTimeout shows message 2, and any other value falls through to message 1.
    /// </summary>
    private void ShowAddMediaResultDialog(AddMediaProperty.AddMediaResultType info, Window owner)
    {
        if (info == AddMediaProperty.AddMediaResultType.Success)
        {
            ShowRestartApplication(owner);
            return;
        }

        if (info == AddMediaProperty.AddMediaResultType.ErrorPaperListFull)
        {
            _windowService.ShowSimpleErrorDialog(Properties.Resx.Resource.MsgFailedAddMediaError3, owner: owner);
            return;
        }

        if (info == AddMediaProperty.AddMediaResultType.ErrorTimeout)
        {
            _windowService.ShowSimpleErrorDialog(Properties.Resx.Resource.MsgFailedAddMediaError2, owner: owner);
            return;
        }

        _windowService.ShowSimpleErrorDialog(Properties.Resx.Resource.MsgFailedAddMediaError1, owner: owner);
    }

    private void ShowRestartApplication(Window owner)
    {
        // The prompt text is two resource strings joined by a newline. Only an OK answer marks the
        // restart through LbxFileOperator before restarting; any other button leaves the
        // application running.
        _windowService.ShowRestartApplicationDialog($"{Properties.Resx.Resource.MsgRestartAfterAppliedMediaMessage1}{Environment.NewLine}{Properties.Resx.Resource.MsgRestartAfterAppliedMediaMessage2}", owner,
            (result) =>
            {
                if (result == ButtonResult.OK)
                {
                    LbxFileOperator.SetIsRestarting();
                    _windowService.RestartApplication();
                }
            });
    }

    private void Cancel()
    {
        // Closes with a Cancel result and runs no add step.
        RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel));
    }


    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    /// <summary>
    /// Every key is optional except NewMediaInfo, which is dereferenced below without a check. A
    /// missing name key leaves the name as an empty string, and a missing Owner key leaves Owner
    /// null.
    /// </summary>
    public void OnDialogOpened(IDialogParameters parameters)
    {
        if (parameters.ContainsKey("PrinterName"))
        {
            PrinterName = parameters.GetValue<string>("PrinterName");
        }
        if (parameters.ContainsKey("ModelName"))
        {
            ModelName = parameters.GetValue<string>("ModelName");
        }
        if (parameters.ContainsKey("NewMediaInfo"))
        {
            NewMediaInfo = parameters.GetValue<MediaInfo>("NewMediaInfo");
        }
        if (parameters.ContainsKey("Owner"))
        {
            Owner = parameters.GetValue<Window>("Owner");
        }

        IsNewMediaColor = NewMediaInfo!.IsNewMediaColor;
        IsNewMediaPaper = NewMediaInfo.IsNewMediaPaper;
        NewColorList = NewMediaInfo.NewColor;
        NewMediaId = NewMediaInfo.NewMediaId;
    }
}
