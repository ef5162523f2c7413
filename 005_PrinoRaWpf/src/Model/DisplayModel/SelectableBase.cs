/*
 * Base for selectable items; IsSelected notifies listeners only when the value actually changes.
 */
using Prism.Mvvm;

namespace PrinoRa.Wpf.Model.DisplayModel
{
    public abstract class SelectableBase : BindableBase
    {
        private bool _isSelected;

        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
    }
}
