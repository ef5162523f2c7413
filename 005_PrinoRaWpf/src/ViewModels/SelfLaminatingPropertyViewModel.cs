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
    /// <summary>
    /// Settings panel for self-laminating wrap labels.
    /// </summary>
    public class SelfLaminatingPropertyViewModel : CablePropertyViewModel
    {
        public ReactiveProperty<bool> IsFixedLengthChecked { get; set; }

        public ReadOnlyReactiveProperty<string> SelfLaminatingType { get; private set; }

        public override CableType CableType => CableType.SelfLaminating;

        public SelfLaminatingPropertyViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }

        /// <summary>
        /// Returns focus to the view after the fixed-length box is toggled, so keyboard input goes
        /// back to the label.
        /// </summary>
        private void IsFixedLengthCheckedValueChanged(bool x)
        {
            FocusView();
        }
    }
}
