/*
 * View settings with change notification. Only a label info indicator string is declared.
 */
using System.ComponentModel;

namespace LbxViewBase.Wpf.Models;

public interface ILbxViewSettings : INotifyPropertyChanged
{
    string LabelInfoIndicatorString { set; get; }
}
