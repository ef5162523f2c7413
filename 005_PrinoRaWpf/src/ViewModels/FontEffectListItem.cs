/*
 * Wraps one font effect value in its LocalizedEnum base and pairs it with the name of an icon
 * template, which the constructor picks once from the effect.
 */
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.ViewModels
{
    public class FontEffectListItem : LocalizedEnum<PtFontObjectProperty.EffectStyle>
    {
        public string IconResourceName { get; }

        public FontEffectListItem(PtFontObjectProperty.EffectStyle effect)
            : base(effect)
        {
            // Each listed effect maps to its own template name, and any other value gets an empty
            // string instead of throwing. Note that ShadowLight maps to the plain shadow icon,
            // while Shadow maps to the shadow-with-outline icon.
            IconResourceName = effect switch
            {
                PtFontObjectProperty.EffectStyle.NoEffect => "FormatDecoIconTemplate",
                PtFontObjectProperty.EffectStyle.ShadowLight => "FormatDecoShadowIconTemplate",
                PtFontObjectProperty.EffectStyle.Shadow => "FormatDecoShadowOutlineIconTemplate",
                PtFontObjectProperty.EffectStyle.Horizontal => "FormatDecoHorizontalIconTemplate",
                PtFontObjectProperty.EffectStyle.Outline => "FormatDecoOutlineIconTemplate",
                PtFontObjectProperty.EffectStyle.Surround => "FormatDecoSurroundIconTemplate",
                PtFontObjectProperty.EffectStyle.FrameOut => "FormatDecoFrameIconTemplate",
                PtFontObjectProperty.EffectStyle.Reversal => "FormatDecoInvertColorIconTemplate",
                _ => "",
            };
        }

    }
}
