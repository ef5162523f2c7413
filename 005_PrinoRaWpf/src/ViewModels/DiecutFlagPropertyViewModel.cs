/*
 * Backs the diecut flag cable panel by offering four layout choices as image radio buttons. The
 * constructor builds this fixed choice list. OnNavigatedTo lets the base navigation run first. It
 * then binds the selected layout, as an int, two-way to DiecutFlagLayout on the inherited
 * _ptCableObjectProperty. Finally it raises a change for every property so the view picks up the
 * newly created ReactiveProperty.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Utils;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using DiecutFlagLayoutType = PrinoRa.Wpf.Model.PtCableObjectProperty.DiecutFlagLayoutType;

namespace PrinoRa.Wpf.ViewModels
{
    public class DiecutFlagPropertyViewModel : CablePropertyViewModel
    {
        public override CableType CableType => CableType.DiecutFlag;

        public ReactiveProperty<int> SelectedDieCutFlagLayout { get; set; }

        public List<RadioButtonWithImageDisplayModel<DiecutFlagLayoutType>> DiecutFlagLayoutList { get; }

        public DiecutFlagPropertyViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            // Each entry pairs a layout value with the resource key of its image template. Unlike
            // the patch panel and punch down lists, no Text caption is set here.
            DiecutFlagLayoutList = new List<RadioButtonWithImageDisplayModel<DiecutFlagLayoutType>>
            {
                new RadioButtonWithImageDisplayModel<DiecutFlagLayoutType>
                {
                    Type = DiecutFlagLayoutType.Layout1,
                    Resource = "DiecutFlagLayoutAATemplate"
                },
                new RadioButtonWithImageDisplayModel<DiecutFlagLayoutType>
                {
                    Type = DiecutFlagLayoutType.Layout2,
                    Resource = "DiecutFlagLayoutABTemplate"
                },
                new RadioButtonWithImageDisplayModel<DiecutFlagLayoutType>
                {
                    Type = DiecutFlagLayoutType.Layout3,
                    Resource = "DiecutFlagLayoutAAInvertTemplate"
                },
                new RadioButtonWithImageDisplayModel<DiecutFlagLayoutType>
                {
                    Type = DiecutFlagLayoutType.Layout4,
                    Resource = "DiecutFlagLayoutABInvertTemplate"
                },
            };
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // The first lambda turns the enum into its int for the view. The second turns an int
            // written by the view back through ToEnumOrZero before it reaches DiecutFlagLayout.
            // AddTo ties the binding's lifetime to _disposables.
            SelectedDieCutFlagLayout = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.DiecutFlagLayout, x => (int)x, x => x.ToEnumOrZero<DiecutFlagLayoutType>())
                .AddTo(_disposables);
            RaisePropertyChanged(null); // バインド先を更新する
        }
    }
}
