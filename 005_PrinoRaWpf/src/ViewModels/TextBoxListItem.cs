/*
 * Wraps one text box style in its LocalizedEnum base, pairs it with an icon template name, and
 * carries an enabled flag that the caller supplies.
 */
using PrinoRa.Wpf.Model;
using Reactive.Bindings;

namespace PrinoRa.Wpf.ViewModels
{
    public class TextBoxListItem : LocalizedEnum<PtTextObjectProperty.TextBoxStyle>
    {
        public string IconResourceName { get; }

        public ReactiveProperty<bool> IsEnabled { get; }

        public TextBoxListItem(PtTextObjectProperty.TextBoxStyle style, ReactiveProperty<bool> isEnabled)
            : base(style)
        {
            // Keeps the caller's ReactiveProperty instance, so items built with the same property
            // enable and disable together.
            IsEnabled = isEnabled;

            // Styles that are not listed get an empty icon name.
            IconResourceName = style switch
            {
                PtTextObjectProperty.TextBoxStyle.FreeSize => "TextboxFreeSizeIconTemplate",
                PtTextObjectProperty.TextBoxStyle.LongText => "TextboxLongTextIconTemplate",
                PtTextObjectProperty.TextBoxStyle.AutoLen => "TextboxAutoLengthIconTemplate",
                PtTextObjectProperty.TextBoxStyle.FixedFrame => "TextboxFixedFrameIconTemplate",
                PtTextObjectProperty.TextBoxStyle.FixedFrameWrapText => "TextboxFixedFrameWrapTextIconTemplate",
                _ => "",
            };
        }
    }
}
