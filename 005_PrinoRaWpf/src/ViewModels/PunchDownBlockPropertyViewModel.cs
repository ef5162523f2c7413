/*
 * Backs the punch down block cable panel. The constructor builds two fixed choice lists: block
 * types keyed by plain ints and sequence types keyed by enum. OnNavigatedTo runs the base
 * navigation. It then binds the module width to a separate layout object taken from the navigation
 * parameters, and binds block type, sequence type and start value to _ptCableObjectProperty. One
 * rule ties the choices together: picking block type 0 resets the sequence type to 0 through
 * SelectedBlockTypeValueChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Linq;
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
using PunchDownSequenceType = PrinoRa.Wpf.Model.PtCableObjectProperty.PunchDownSequenceType;

namespace PrinoRa.Wpf.ViewModels
{
    public class PunchDownBlockPropertyViewModel : CablePropertyViewModel
    {
        /// <summary>
        /// Set only from the navigation parameters. It holds SizeW, which SelectedModulewidth
        /// edits.
        /// </summary>
        private PtObjectLayoutProperty _ptObjectLayoutProperty;

        public override CableType CableType => CableType.PunchDownBlock;

        /// <summary>
        /// The Mm range of 50 to 1000 becomes 1.97 to 39.37 otherwise, the same limits divided by
        /// 25.4 (50 / 25.4 ≈ 1.97). These are computed and unnotified, so
        /// RaisePropertyChanged(null) refreshes them in the view.
        /// </summary>
        public double MaximumModulewidth => _displayUnit == Model.DisplayUnit.Mm ? 1000 : 39.37;

        public double MinimumModulewidth => _displayUnit == Model.DisplayUnit.Mm ? 50 : 1.97;

        public ReactiveProperty<double?> SelectedModulewidth { get; set; }

        public ReactiveProperty<int> SelectedBlockType { get; set; }

        public ReactiveProperty<int> SelectedSequenceType { get; set; }

        public ReactiveProperty<int> SelectedStartValue { get; set; }

        public List<RadioButtonWithImageDisplayModel<int>> PunchDownBlockList { get; }

        public List<RadioButtonWithImageDisplayModel<PunchDownSequenceType>> PunchDownSequenceList { get; }

        public PunchDownBlockPropertyViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            // Type is the int stored in PunchDownBlock. The values 2 to 5 match the pair count in
            // each template key. The value 0 marks the blank block, which
            // SelectedBlockTypeValueChanged treats specially.
            PunchDownBlockList = new List<RadioButtonWithImageDisplayModel<int>>
            {
                new RadioButtonWithImageDisplayModel<int>
                {
                    Type = 0,
                    Resource = "BlockTypeBlankTemplate",
                    Text = Resource.ELblObjPnlCablePunchDownBlockBlockTypeBlank
                },
                new RadioButtonWithImageDisplayModel<int>
                {
                    Type = 2,
                    Resource = "BlockType2PairTemplate",
                    Text = Resource.ELblObjPnlCablePunchDownBlockBlockType2Pair
                },
                new RadioButtonWithImageDisplayModel<int>
                {
                    Type = 3,
                    Resource = "BlockType3PairTemplate",
                    Text = Resource.ELblObjPnlCablePunchDownBlockBlockType3Pair
                },
                new RadioButtonWithImageDisplayModel<int>
                {
                    Type = 4,
                    Resource = "BlockType4PairTemplate",
                    Text = Resource.ELblObjPnlCablePunchDownBlockBlockType4Pair
                },
                new RadioButtonWithImageDisplayModel<int>
                {
                    Type = 5,
                    Resource = "BlockType5PairTemplate",
                    Text = Resource.ELblObjPnlCablePunchDownBlockBlockType5Pair
                },
            };
            // SelectedSequenceType holds one of these as its int value, converted back with
            // ToEnumOrZero when the view writes it.
            PunchDownSequenceList = new List<RadioButtonWithImageDisplayModel<PunchDownSequenceType>>
            {
                new RadioButtonWithImageDisplayModel<PunchDownSequenceType>
                {
                    Type = PunchDownSequenceType.NONE,
                    Resource = "SequenceTypeNoneTemplate",
                    Text = Resource.ELblObjPnlCablePunchDownBlockSequenceTypeNone
                },
                new RadioButtonWithImageDisplayModel<PunchDownSequenceType>
                {
                    Type = PunchDownSequenceType.Horizontal,
                    Resource = "SequenceTypeHorizontalTemplate",
                    Text = Resource.ELblObjPnlCablePunchDownBlockSequenceTypeHorizontal
                },
                new RadioButtonWithImageDisplayModel<PunchDownSequenceType>
                {
                    Type = PunchDownSequenceType.Backbone,
                    Resource = "SequenceTypeBackboneTemplate",
                    Text = Resource.ELblObjPnlCablePunchDownBlockSequenceTypeBackbone
                },
            };
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // The module width is the label's own width, held by the layout property.
            _ptObjectLayoutProperty = navigationContext.Parameters["PtObjectLayoutProperty"] as PtObjectLayoutProperty;
            // SizeW is nullable, hence double? here. This binding needs the cast above to have
            // found a PtObjectLayoutProperty under that key, since as yields null for a missing or
            // different value.
            SelectedModulewidth = _ptObjectLayoutProperty.ToReactivePropertyAsSynchronized(x => x.SizeW).AddTo(_disposables);
            SelectedSequenceType = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.PunchDownSequence,
                x => (int)x, x => x.ToEnumOrZero<PunchDownSequenceType>()).AddTo(_disposables);
            // Block type is kept as a plain int on both sides, so no conversion lambdas are
            // needed, unlike the sequence binding above.
            SelectedBlockType = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.PunchDownBlock).AddTo(_disposables);
            // Skip(1) leaves out the current value pushed on subscribe, so opening the panel edits nothing.
            SelectedBlockType.Skip(1).Subscribe(SelectedBlockTypeValueChanged).AddTo(_disposables);
            SelectedStartValue = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.PunchDownStartValue).AddTo(_disposables);
            RaisePropertyChanged(null); // バインド先を更新する
        }

        /// <summary>
        /// Runs on every later block type change. For 0, the blank block, it writes 0 to
        /// SelectedSequenceType; the synchronized binding converts that with ToEnumOrZero and
        /// stores it in PunchDownSequence. Any other count leaves the sequence unchanged.
        /// SelectedSequenceType is created before this subscription in OnNavigatedTo, so it already
        /// exists when the handler runs.
        /// </summary>
        private void SelectedBlockTypeValueChanged(int count)
        {
            if (count == 0)
            {
                SelectedSequenceType.Value = 0;
            }
        }
    }
}
