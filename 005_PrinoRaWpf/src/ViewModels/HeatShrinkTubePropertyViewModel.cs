/*
 * Adds no bindings or state of its own. The panel gets everything from CablePropertyViewModel, and
 * this class only reports HeatShrinkTube as its CableType.
 */
using System.Linq.Expressions;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Utils;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels
{
    public class HeatShrinkTubePropertyViewModel : CablePropertyViewModel
    {
        public override CableType CableType => CableType.HeatShrinkTube;

        public HeatShrinkTubePropertyViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }
    }
}
