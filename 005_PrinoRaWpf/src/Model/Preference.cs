/*
 * Groups four preference sections; its plain auto-properties raise no change notification even
 * though the class derives from BindableBase.
 */
using Prism.Mvvm;
using PrinoRa.Wpf.Models;

namespace PrinoRa.Wpf.Model
{
    public class Preference : BindableBase
    {
        public General General { get; set; }
        public DefaultSettings DefaultSettings { get; set; }
        public Database Database { get; set; }
        public BasePath BasePath { get; set; }
    }
}
