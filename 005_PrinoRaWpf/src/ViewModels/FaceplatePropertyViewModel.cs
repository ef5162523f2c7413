/*
 * Backs the faceplate cable panel. After the base navigation, OnNavigatedTo binds the block count
 * and the vertical flag two-way to _ptCableObjectProperty. It also exposes the model's own list of
 * block count choices for the view.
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
using System.Collections.ObjectModel;

namespace PrinoRa.Wpf.ViewModels
{
    public class FaceplatePropertyViewModel : CablePropertyViewModel
    {
        public override CableType CableType => CableType.Faceplate;

        public ObservableCollection<int> BlockCountList { get; set; }

        public ReactiveProperty<int> SelectedBlockCount { get; set; }

        public ReactiveProperty<bool> IsVertical { get; set; }

        public FaceplatePropertyViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            SelectedBlockCount = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.FaceplateBlockCount)
                .AddTo(_disposables);

            IsVertical = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.FaceplateIsVertical)
                .AddTo(_disposables);

            // This assigns the model's ObservableCollection instance itself, so items added or
            // removed there show in the view without copying. The plain setter raises no change
            // notice, which the RaisePropertyChanged(null) below covers.
            BlockCountList = _ptCableObjectProperty.BlockCountList;
            RaisePropertyChanged(null); // バインド先を更新する
        }
    }
}
