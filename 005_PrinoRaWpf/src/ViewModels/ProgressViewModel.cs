/*
 * Backs a Prism progress dialog that follows one long task, chosen by a progress type.
 * OnDialogOpened reads optional parameters, including the message format and the type to follow.
 * After that, progress and finish events from the event aggregator are filtered by that type. A
 * progress event updates the bar values and fills the message format with the current and total
 * counts. A finish event closes the dialog with OK and hands the event payload back as "Result".
 * Cancel closes with a Cancel result, and Destroy ends the subscriptions.
 */
using System;
using System.Reactive.Disposables;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.Events;
using PrinoRa.Wpf.Properties.Resx;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels;

public class ProgressViewModel : BindableBase, IDialogAware, IDestructible
{
    /// <summary>
    /// Set once the dialog has closed, so a finish event that arrives later cannot raise
    /// RequestClose a second time.
    /// </summary>
    private bool _isClosed = false;
    private string _title;
    private double _progress = 0;
    private bool _isIndeterminate = false;
    private bool _isUacShieldVisible = false;

    public ReactiveProperty<bool> ShowCancelButton { get; }

    public ReactiveProperty<string> Message { get; }

    public DelegateCommand LoadedCommand { get; }
    public DelegateCommand CancelCommand { get; }

    /// <summary>
    /// Until OnDialogOpened sets it, this holds the enum's default value, so events carrying that
    /// value already pass the type filters below.
    /// </summary>
    public ProgressType CurrentProgressType { get; private set; }

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public double Progress
    {
        get => _progress;
        set => SetProperty(ref _progress, value);
    }

    public double Total
    {
        get => _total;
        set => SetProperty(ref _total, value);
    }
    
    public bool IsIndeterminate
    {
        get => _isIndeterminate;
        set => SetProperty(ref _isIndeterminate, value);
    }
    
    /// <summary>
    /// Starts at 100 so the bar has a range before a Total parameter or a progress event supplies
    /// one.
    /// </summary>
    private double _total = 100;
    
    /// <summary>
    /// Composite format that takes the current value as {0} and the total as {1}. It stays empty
    /// until a Message parameter arrives, so progress events before then produce an empty message.
    /// </summary>
    private string MessageFormat { get; set; } = "";
    
    public bool IsCloseButtonEnabled
    {
        get => _isCloseButtonEnabled;
        set => SetProperty(ref _isCloseButtonEnabled, value);
    }
    
    private bool _isCloseButtonEnabled = true;
    
    public bool IsUacShieldVisible
    {
        get => _isUacShieldVisible;
        set => SetProperty(ref _isUacShieldVisible, value);
    }

    public event Action<IDialogResult>? RequestClose;

    private readonly CompositeDisposable _disposables = new CompositeDisposable();

    public ProgressViewModel(IEventAggregator eventAggregator)
    {
        ShowCancelButton = new ReactiveProperty<bool>(true).AddTo(_disposables);
        Message = new ReactiveProperty<string>().AddTo(_disposables);
        
        eventAggregator.GetEvent<ProgressTaskFinishEvent>().Subscribe(result =>
        {
            // Events for a different progress type are ignored, here and in the progress
            // subscription below.
            if (CurrentProgressType != result.Type)
                return;

            if (_isClosed)
                return;

            var dialogParameters = new DialogParameters
            {
                { "Result", result },
            };
            
            // The close request runs on the WPF UI thread whatever thread publishes the event.
            // Invoke blocks the publisher until the request has run.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                RequestClose?.Invoke(new DialogResult(ButtonResult.OK, dialogParameters));
            });
        }).AddTo(_disposables);

        // The payload is a tuple of current value, total and progress type. For example, (3, 10,
        // type) with the format "Saving {0}/{1}" sets Progress to 3, Total to 10 and Message to
        // "Saving 3/10".
        eventAggregator.GetEvent<ProgressEvent>().Subscribe(p =>
        {
            if (CurrentProgressType != p.Item3)
                return;

            Progress = p.Item1;
            Total = p.Item2;
            Message.Value = string.Format(MessageFormat, p.Item1, p.Item2);
        }).AddTo(_disposables);

        // The loaded command does nothing.
        LoadedCommand = new DelegateCommand(() => { });
        CancelCommand = new DelegateCommand(() =>
        {
            RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel));
        });
    }

    public bool CanCloseDialog() => true;

    public void OnDialogClosed()
    {
        // Only sets the flag. The subscriptions stay active until Destroy, but the finish handler
        // now returns early.
        _isClosed = true;
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        if (parameters.ContainsKey("Title"))
            Title = parameters.GetValue<string>("Title");

        // Total is read as an int and widened to a double.
        if (parameters.ContainsKey("Total"))
            Total = parameters.GetValue<int>("Total");
        
        if (parameters.ContainsKey("IsIndeterminate"))
            IsIndeterminate = parameters.GetValue<bool>("IsIndeterminate");
        
        if (parameters.ContainsKey("Message"))
        {
            MessageFormat = parameters.GetValue<string>("Message");
            // IsIndeterminate has been read before this step. In indeterminate mode the " {0}/{1}"
            // suffix is stripped from the shown text, so "Loading {0}/{1}" shows "Loading".
            // Otherwise the counts start at 0 of Total. MessageFormat itself keeps the suffix, so
            // later progress events still fill in the counts.
            Message.Value = IsIndeterminate ? MessageFormat.Replace(" {0}/{1}", "") : string.Format(MessageFormat, 0, Total);
        }
        
        if (parameters.ContainsKey("ShowCancelButton"))
            ShowCancelButton.Value = parameters.GetValue<bool>("ShowCancelButton");
        
        if (parameters.ContainsKey("IsCloseButtonEnabled"))
            IsCloseButtonEnabled = parameters.GetValue<bool>("IsCloseButtonEnabled");

        if (parameters.ContainsKey("IsUacShieldVisible"))
            IsUacShieldVisible = parameters.GetValue<bool>("IsUacShieldVisible");

        // Read last, so the type filter changes only after all other values are set.
        if (parameters.ContainsKey("CurrentProgressType"))
            CurrentProgressType = parameters.GetValue<ProgressType>("CurrentProgressType");
    }

    /// <summary>
    /// Disposes both reactive properties and both event subscriptions. After this no further events
    /// reach the view model.
    /// </summary>
    public void Destroy()
    {
        _disposables.Dispose();
    }
}
