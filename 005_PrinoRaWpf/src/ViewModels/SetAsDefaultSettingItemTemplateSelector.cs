/*
 * Chooses a data template by the item's runtime type. Line and edge style options share one
 * template, fill pattern options get another, and every other item gets the fallback. An unset
 * template yields null.
 */
using System.Windows;
using System.Windows.Controls;
using static PrinoRa.Wpf.Models.DefaultSettings;

namespace PrinoRa.Wpf.ViewModels;

public sealed class SetAsDefaultSettingItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate? StyleOptionTemplate { get; set; }
    public DataTemplate? FillPatternOptionTemplate { get; set; }
    public DataTemplate? OthersTemplate { get; set; }

    public override DataTemplate? SelectTemplate(object item, DependencyObject container)
    {
        return
            item is LineStyleOption or EdgeStyleOption ? StyleOptionTemplate :
            item is FillPatternOption ? FillPatternOptionTemplate :
            OthersTemplate;
    }
}
