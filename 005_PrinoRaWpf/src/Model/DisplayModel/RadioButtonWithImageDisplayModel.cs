/*
 * Bindable radio-button option with an image resource, a typed value and an optional label.
 */
using System;
using Prism.Mvvm;

namespace PrinoRa.Wpf.Model.DisplayModel
{
    public class RadioButtonWithImageDisplayModel<T> : BindableBase
    {
        public string Resource { get; set; }
        public T Type { get; set; }
        public string Text { get; set; }

        public override string ToString()
        {
            // With no label set, the typed value's own text is shown.
            return Text ?? $"{Type}";
        }
    }

}
