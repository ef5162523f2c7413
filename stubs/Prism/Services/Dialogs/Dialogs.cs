// Stand-in for Prism 8's Prism.Services.Dialogs types (IDialogAware, IDialogParameters,
// DialogParameters, IDialogResult, DialogResult, ButtonResult, IDialogWindow); Prism is not served
// by the package registry.
using System.ComponentModel;
using System.Windows;
using Prism.Common;

namespace Prism.Services.Dialogs
{
    /// <summary>
    /// The view model of a dialog view. RequestClose closes the dialog with the given result.
    /// </summary>
    public interface IDialogAware
    {
        string Title { get; }

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);

        event Action<IDialogResult> RequestClose;
    }

    public interface IDialogParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        T GetValue<T>(string key);

        bool TryGetValue<T>(string key, out T value);
    }

    public class DialogParameters : ParametersBase, IDialogParameters
    {
    }

    public enum ButtonResult
    {
        Abort = 3,
        Cancel = 2,
        No = 7,
        None = 0,
        OK = 1,
        Yes = 6,
    }

    public interface IDialogResult
    {
        IDialogParameters Parameters { get; }

        ButtonResult Result { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult()
        {
        }

        public DialogResult(ButtonResult result)
        {
            Result = result;
        }

        public DialogResult(ButtonResult result, IDialogParameters parameters)
        {
            Result = result;
            Parameters = parameters;
        }

        public IDialogParameters Parameters { get; private set; } = new DialogParameters();

        public ButtonResult Result { get; private set; } = ButtonResult.None;
    }

    /// <summary>
    /// The window a dialog view is shown in.
    /// </summary>
    public interface IDialogWindow
    {
        object Content { get; set; }

        void Close();

        Window Owner { get; set; }

        void Show();

        bool? ShowDialog();

        object DataContext { get; set; }

        event RoutedEventHandler Loaded;

        event EventHandler Closed;

        event CancelEventHandler Closing;

        IDialogResult Result { get; set; }

        Style Style { get; set; }
    }
}
