/*
 * Bindable state for a password prompt: the entered password and whether saving it is checked;
 * SetProperty notifies only when a value actually changes.
 */
using Prism.Mvvm;

namespace PrinoRa.Wpf.Model
{
    public class PasswordInputProperty : BindableBase
    {
        private bool _isSavePasswordChecked;
        public bool IsSavePasswordChecked
        {
            get => _isSavePasswordChecked;
            set => SetProperty(ref _isSavePasswordChecked, value);
        }

        private string _password;
        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }
    }
}
