/*
 * Backs the self-laminating cable panel. After the base navigation, it binds the fixed length flag
 * two-way to _ptCableObjectProperty and calls the inherited FocusView on each later toggle. It
 * also mirrors SelfLaminatingType into a property the view can read but not write.
 */
using System.Linq.Expressions;
using System.Reactive.Linq;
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
    public class SelfLaminatingPropertyViewModel : CablePropertyViewModel
    {
        public ReactiveProperty<bool> IsFixedLengthChecked { get; set; }

        public ReadOnlyReactiveProperty<string> SelfLaminatingType { get; private set; }

        public override CableType CableType => CableType.SelfLaminating;

        public SelfLaminatingPropertyViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            IsFixedLengthChecked = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.SelfLamiIsFixedLength)
                .AddTo(_disposables);
            // Skip(1) leaves out the current value pushed on subscribe, so only a toggle moves focus.
            IsFixedLengthChecked.Skip(1).Subscribe(IsFixedLengthCheckedValueChanged).AddTo(_disposables);
            // ObserveProperty follows changes in the model only, so this stays one-way and picks
            // up each new value the model raises.
            SelfLaminatingType = _ptCableObjectProperty.ObserveProperty(x => x.SelfLaminatingType).ToReadOnlyReactiveProperty()
                .AddTo(_disposables);
            RaisePropertyChanged(null); // バインド先を更新する
        }

        /// <summary>
        /// The new flag value is ignored: any change, on or off, triggers FocusView.
        /// </summary>
        private void IsFixedLengthCheckedValueChanged(bool x)
        {
            FocusView();
        }
    }
}
