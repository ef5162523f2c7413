/*
 * Backs the patch panel cable panel and, through its virtual labels, the panels of subclasses. The
 * constructor keeps the dialog service, wires ChangeRatioCommand and builds six separator choices.
 * OnNavigatedTo runs the base navigation, then binds the port, orientation, separator and reverse
 * settings two-way to _ptCableObjectProperty, registering each binding in _disposables. The
 * spacing limits follow the inherited _displayUnit. ChangeRatio hands the same property object to
 * a separate dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Utils;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using PatchPanelSeparatorType = PrinoRa.Wpf.Model.PtCableObjectProperty.PatchPanelSeparatorType;

namespace PrinoRa.Wpf.ViewModels
{
    public class PatchPanelPropertyViewModel : CablePropertyViewModel
    {
        private readonly IDialogService _dialogService;

        public override CableType CableType => CableType.PatchPanel;

        /// <summary>
        /// Virtual so that a subclass can reuse this view model and its view with its own wording
        /// for the count and length fields.
        /// </summary>
        public virtual string BlockCountLabel => Resource.ELblObjPnlCablePatchPanelNumOfPorts;

        public virtual string BlockLengthLabel => Resource.ELblObjPnlCablePatchPanelPortLength;

        public ReactiveProperty<double> SelectedPortSpacing { get; set; }

        public ReactiveProperty<int> SelectedPorts { get; set; }

        public ReactiveProperty<bool> IsVertical { get; set; }

        public ReactiveProperty<int> SelectedSeparator { get; set; }

        public ReactiveProperty<bool> IsReverseChecked { get; set; }

        /// <summary>
        /// In Mm the spacing range is 5 to 1000. The other values are those limits divided by 25.4:
        /// 1000 / 25.4 ≈ 39.37, and 5 / 25.4 ≈ 0.197, rounded to 0.2. Being computed, these raise
        /// no change of their own, so the view rereads them on RaisePropertyChanged(null).
        /// </summary>
        public double MaximumPortSpacing => _displayUnit == Model.DisplayUnit.Mm ? 1000 : 39.37;

        public double MinimumPortSpacing => _displayUnit == Model.DisplayUnit.Mm ? 5 : 0.2;

        public DelegateCommand ChangeRatioCommand { get; }

        public List<RadioButtonWithImageDisplayModel<PatchPanelSeparatorType>> PatchPanelSeparatorList { get; }

        public PatchPanelPropertyViewModel(IEventAggregator eventAggregator, IDialogService dialogService) : base(eventAggregator)
        {
            _dialogService = dialogService;

            ChangeRatioCommand = new DelegateCommand(ChangeRatio);

            // Each choice carries the separator value, the key of its image template and its
            // localized caption. SelectedSeparator holds the chosen value as an int.
            PatchPanelSeparatorList = new List<RadioButtonWithImageDisplayModel<PatchPanelSeparatorType>>
            {
                new RadioButtonWithImageDisplayModel<PatchPanelSeparatorType>
                {
                    Type = PatchPanelSeparatorType.Tic,
                    Resource = "SeparatorTicTemplate",
                    Text = Resource.ELblObjPnlCablePatchPanelSeparatorTic
                },
                new RadioButtonWithImageDisplayModel<PatchPanelSeparatorType>
                {
                    Type = PatchPanelSeparatorType.Dash,
                    Resource = "SeparatorDashTemplate",
                    Text = Resource.ELblObjPnlCablePatchPanelSeparatorDash
                },
                new RadioButtonWithImageDisplayModel<PatchPanelSeparatorType>
                {
                    Type = PatchPanelSeparatorType.Line,
                    Resource = "SeparatorLineTemplate",
                    Text = Resource.ELblObjPnlCablePatchPanelSeparatorLine
                },
                new RadioButtonWithImageDisplayModel<PatchPanelSeparatorType>
                {
                    Type = PatchPanelSeparatorType.Bold,
                    Resource = "SeparatorBoldTemplate",
                    Text = Resource.ELblObjPnlCablePatchPanelSeparatorBold
                },
                new RadioButtonWithImageDisplayModel<PatchPanelSeparatorType>
                {
                    Type = PatchPanelSeparatorType.Frame,
                    Resource = "SeparatorFrameTemplate",
                    Text = Resource.ELblObjPnlCablePatchPanelSeparatorFrame
                },
                new RadioButtonWithImageDisplayModel<PatchPanelSeparatorType>
                {
                    Type = PatchPanelSeparatorType.None,
                    Resource = "SeparatorNoneTemplate",
                    Text = Resource.ELblObjPnlCablePatchPanelSeparatorNone
                },
            };
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Port spacing is stored in PatchPanelBlockLength, shown under the BlockLengthLabel
            // caption and kept within the Minimum/MaximumPortSpacing range above.
            SelectedPortSpacing = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.PatchPanelBlockLength)
                .AddTo(_disposables);

            SelectedPorts = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.PatchPanelBlockCount)
                .AddTo(_disposables);

            IsVertical = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.PatchPanelIsVertical)
                .AddTo(_disposables);

            // The separator is exposed as an int. Writes from the view go back through
            // ToEnumOrZero before reaching PatchPanelSeparator.
            SelectedSeparator = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.PatchPanelSeparator,
                x => (int)x, x => x.ToEnumOrZero<PatchPanelSeparatorType>()).AddTo(_disposables);

            IsReverseChecked = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.PatchPanelIsReverse)
                .AddTo(_disposables);
            RaisePropertyChanged(null); // バインド先を更新する
        }

        /// <summary>
        /// Opens the ChangeRatioView dialog through the Prism dialog service. It passes
        /// _ptCableObjectProperty under the key PtCableObjectProperty, which the dialog must read
        /// by that exact name. The null callback means nothing here acts on how the dialog closes.
        /// </summary>
        private void ChangeRatio()
        {
            var linkedDialogParameters = new DialogParameters
            {
                { "PtCableObjectProperty", _ptCableObjectProperty },
            };

            _dialogService.ShowDialog("ChangeRatioView", linkedDialogParameters, null);
        }
    }
}
