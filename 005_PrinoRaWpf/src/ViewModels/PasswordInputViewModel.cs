/*
 * Shows a password prompt dialog and hands back the typed password and the save-password flag when
 * it closes. Both values are reactive properties seeded from a PasswordInputProperty model. Every
 * change to Password re-evaluates whether OK is enabled. OK returns the values as dialog
 * parameters, Cancel returns none, and Dispose releases the subscriptions.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Model;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace PrinoRa.Wpf.ViewModels
{
    public class PasswordInputViewModel : BindableBase, IDialogAware, IDisposable
    {
        public DelegateCommand OkCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public ReactiveProperty<string> Password { get; set; }
        public ReactiveProperty<bool> IsSavePasswordChecked { get; set; }

        /// <summary>
        /// プロパティの変更通知に使用するオブジェクト
        /// </summary>
        private readonly PasswordInputProperty _passwordProperty;

        private readonly CompositeDisposable _disposables;

        public PasswordInputViewModel()
        {
            _disposables = new CompositeDisposable();
            _passwordProperty = new PasswordInputProperty();

            // The lambda reads Password only when it runs, so Password can be assigned after this
            // line. A null password makes the lifted comparison false, and "" gives 0 > 0, so OK
            // stays disabled until at least one character is entered.
            OkCommand = new DelegateCommand(OK, () => (Password.Value?.Length > 0));
            CancelCommand = new DelegateCommand(Cancel);
            IsSavePasswordChecked = _passwordProperty.ObserveProperty(x => x.IsSavePasswordChecked).ToReactiveProperty().AddTo(_disposables);
            Password = _passwordProperty.ObserveProperty(x => x.Password).ToReactiveProperty().AddTo(_disposables);
            // This must follow the OkCommand assignment, because ReactiveProperty replays its
            // current value on subscribe and calls OkCommand at once.
            Password.Subscribe(_ => OkCommand.RaiseCanExecuteChanged()).AddTo(_disposables);
        }

        public string Title => "";

        public event Action<IDialogResult> RequestClose;

        public void OK()
        {
            // The keys "Password" and "IsSavePasswordChecked" are the names the dialog's caller
            // reads the results by.
            var p = new DialogParameters
            {
                { "Password", Password.Value },
                { "IsSavePasswordChecked", IsSavePasswordChecked.Value }
            };

            RequestClose(new DialogResult(ButtonResult.OK, p));
        }

        public void Cancel()
        {
            RequestClose(new DialogResult(ButtonResult.Cancel));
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
        }

        public void Dispose()
        {
            // This ends both model observations and the CanExecute subscription together.
            _disposables.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
