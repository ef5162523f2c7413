/*
 * Holds the label information text for the view as a bindable property that notifies listeners
 * through Prism's SetProperty when it changes.
 */
using LbxViewBase.Wpf.Models;
using Prism.Mvvm;

namespace PrinoRa.Wpf.Model;

public class LbxViewSettings : BindableBase, ILbxViewSettings
{
    private string _labelInfoIndicatorString;
    public string LabelInfoIndicatorString
    {
        get => this._labelInfoIndicatorString;
        set
        {
            this.SetProperty(ref this._labelInfoIndicatorString, value);
        }
    }
}
