/*
 * Backs a simple Prism dialog that shows a title and a text body taken from the dialog parameters;
 * it can always close, and OK closes it with a null result.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace PrinoRa.Wpf.ViewModels;

public class TextDisplayViewModel : BindableBase,IDialogAware
{
    public string Title { get; private set; }

    public string Content { get; private set; }

    public event Action<IDialogResult>? RequestClose;

    public DelegateCommand OKCommand { get; }

    public TextDisplayViewModel()
    {
        OKCommand = new DelegateCommand(() =>
        {
            RequestClose?.Invoke(null);
        });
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
        Title = parameters.GetValue<string>("Title");
        // The text is padded with one newline before and after.
        Content = "\n" + parameters.GetValue<string>("Content") + "\n";

        // A null property name refreshes every binding, since Title and Content raise no change
        // of their own.
        RaisePropertyChanged(null);
    }
}
