/*
 * Holds one optional Preference value, settable and null until assigned.
 */
namespace PrinoRa.Wpf.Model;

public class OptionModel
{
    public Preference? OptionData { get; set; }
}
