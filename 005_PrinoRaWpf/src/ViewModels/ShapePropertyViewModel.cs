/*
 * Drives the shape tab, which covers line weight, line style, start and end edge styles, fill
 * pattern and object colours. Its list and selection properties stay null until OnNavigatedTo
 * binds them to the DrawingProperty and PtObjectColorProperty passed as navigation parameters. Raw
 * model values are translated to entries of the matching display lists and back.
 * GetDifferenceFromDefault compares the current selections with the stored shape defaults from
 * OptionModel. Every drawing change re-queries the inherited set-as-default command.
 */
namespace PrinoRa.Wpf.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using LibLbx;
    using LbxViewBase.Wpf.Models;
    using PrinoRa.Wpf.Model;
    using PrinoRa.Wpf.Model.DisplayModel;
    using static PrinoRa.Wpf.Models.DefaultSettings;
    using PrinoRa.Wpf.Properties.Resx;
    using Prism.Commands;
    using Reactive.Bindings;
    using Reactive.Bindings.Extensions;

    public class ShapePropertyViewModel : ObjectPropertyViewModel
    {
        /// <summary>
        /// Set on navigation; it supplies the display lists and is the two-way source for the
        /// selections.
        /// </summary>
        private DrawingProperty _drawingProperty;
        private PtObjectColorProperty _colorProperty;
        /// <summary>
        /// Its OptionData.DefaultSettings.ShapeObject holds the stored defaults that the current
        /// values are compared with.
        /// </summary>
        private readonly OptionModel _optionModel;

        public override string Header => Resource.ELblObjPnlShapeLineShape;
        public override PtObjectType ObjectType => PtObjectType.Shape;

        /// <summary>
        /// These setters run only in OnNavigatedTo, so bindings pick up the new instances through
        /// RaisePropertyChanged(null) there.
        /// </summary>
        public ObservableCollection<FillPatternDisplayObject> FillPatternList { get; private set; }
        public ObservableCollectionExtended<ObjectColor> ObjectColorList { get; private set; }
        public ReactiveProperty<FillPatternDisplayObject> SelectedFillPattern { get; private set; }
        public ReactiveProperty<bool> FillIsVisible { get; private set; }
        public ReadOnlyReactiveProperty<bool> IsPatternFilled { get; private set; }
        public ReactiveProperty<ObjectColor> SelectedObjectPenColor { get; private set; }
        public ReactiveProperty<ObjectColor> SelectedObjectBrushColor { get; private set; }
        public ReactiveProperty<ObjectColor> SelectedObjectBackgroundColor { get; private set; }
        public ReactiveProperty<bool> IsObjectColorVisible { get; private set; }

        public ObservableCollection<PenWidthDisplayObject> WeightList { get; private set; }
        public ReactiveProperty<PenWidthDisplayObject> SelectedWeight { get; private set; }
        public ObservableCollection<LineStyleDisplayObject<PenStyle>> LineStyleList { get; private set; }
        public ReactiveProperty<LineStyleDisplayObject<PenStyle>> SelectedLineStyle { get; private set; }
        public ObservableCollection<LineStyleDisplayObject<EdgeStyle>> StartEdgeStyleList { get; private set; }
        public ReactiveProperty<LineStyleDisplayObject<EdgeStyle>> SelectedStartEdgeStyle { get; private set; }
        public ObservableCollection<LineStyleDisplayObject<EdgeStyle>> EndEdgeStyleList { get; private set; }
        public ReactiveProperty<LineStyleDisplayObject<EdgeStyle>> SelectedEndEdgeStyle { get; private set; }
        public ReactiveProperty<bool> EdgeIsVisible { get; private set; }

        public ReactiveProperty<bool> IsCellEnabled { get; private set; }

        protected override DefaultSettingItem[] GetDifferenceFromDefault()
        {
            var items = new List<DefaultSettingItem>();

            // Before navigation these are still null, so a can-execute query made earlier reports
            // no differences.
            if (SelectedWeight is null
                || SelectedLineStyle is null
                || SelectedStartEdgeStyle is null
                || SelectedEndEdgeStyle is null
                || SelectedFillPattern is null
                || FillIsVisible is null
                || EdgeIsVisible is null)
            {
                return items.ToArray();
            }

            // Missing option data or missing shape defaults likewise yields no differences.
            var defaultItems = _optionModel.OptionData?.DefaultSettings.ShapeObject;
            if (defaultItems is null)
            {
                return items.ToArray();
            }

            // Items and ItemTypes are read in parallel, so ItemTypes[i] gives the kind of
            // Items[i].
            for (var i = 0; i < defaultItems.Items.Count; i++)
            {
                var type = defaultItems.ItemTypes[i];
                // Each case wraps the current selection together with its list. Edge styles count
                // only while EdgeIsVisible is true, and the fill pattern only while FillIsVisible
                // is true. For example, with edges hidden, a changed end edge style is never
                // reported. A null selection or any other item type gives null, and the item is
                // skipped.
                DefaultSettingItem item = type switch
                {
                    ItemType.LineWeight when SelectedWeight.Value is not null
                        => new LineWeightOption(type, SelectedWeight.Value.Width, [.. WeightList]),
                    ItemType.LineStyle when SelectedLineStyle.Value is not null
                        => new LineStyleOption(type, SelectedLineStyle.Value.Style, [.. LineStyleList]),
                    ItemType.StartEdgeStyle when EdgeIsVisible.Value && SelectedStartEdgeStyle.Value is not null
                        => new EdgeStyleOption(type, SelectedStartEdgeStyle.Value.Style, [.. StartEdgeStyleList]),
                    ItemType.EndEdgeStyle when EdgeIsVisible.Value && SelectedEndEdgeStyle.Value is not null
                        => new EdgeStyleOption(type, SelectedEndEdgeStyle.Value.Style, [.. EndEdgeStyleList]),
                    ItemType.FillPattern when FillIsVisible.Value && SelectedFillPattern.Value is not null
                        => new FillPatternOption(type, SelectedFillPattern.Value.PatternId, [.. FillPatternList]),
                    _ => null,
                };

                // Only items whose value differs from the stored item at the same index are
                // reported.
                if (item is not null && !item.Value.Equals(defaultItems.Items[i].Value))
                {
                    // Each reported item takes its family from the stored defaults.
                    item.DisplayNameFamily = defaultItems.Family;
                    items.Add(item);
                }
            }

            return items.ToArray();
        }

        /// <summary>
        /// Passing false starts the tab hidden and unselected.
        /// </summary>
        public ShapePropertyViewModel(OptionModel optionModel) : base(false)
        {
            _optionModel = optionModel;
        }

        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // A missing parameter gives null here, and the next lines dereference both values, so
            // both parameters must be supplied.
            _drawingProperty = navigationContext.Parameters["DrawingProperty"] as DrawingProperty;
            _colorProperty = navigationContext.Parameters["ColorProperty"] as PtObjectColorProperty;

            // The lists must be assigned before the synchronized properties, because the
            // converters look values up in them.
            WeightList = _drawingProperty.WeightList;
            LineStyleList = _drawingProperty.LineStyleList;
            StartEdgeStyleList = _drawingProperty.StartEdgeStyleList;
            EndEdgeStyleList = _drawingProperty.EndEdgeStyleList;
            FillPatternList = _drawingProperty.FillPatternList;
            // Two-way sync: a model Weight of 3 becomes the WeightList entry whose Width is 3, or
            // null if there is none. Choosing an entry writes its Width back, and a null selection
            // writes null.
            SelectedWeight = _drawingProperty.ToReactivePropertyAsSynchronized(x => x.Weight, ToDisplayWeight, x => x?.Width).AddTo(_disposables);
            SelectedLineStyle = _drawingProperty.ToReactivePropertyAsSynchronized(x => x.LineStyle, ToDisplayLineStyle, x => x?.Style).AddTo(_disposables);
            SelectedStartEdgeStyle = _drawingProperty.ToReactivePropertyAsSynchronized(x => x.StartEdgeStyle, ToDisplayStartEdgeStyle, x => x?.Style).AddTo(_disposables);
            SelectedEndEdgeStyle = _drawingProperty.ToReactivePropertyAsSynchronized(x => x.EndEdgeStyle, ToDisplayEndEdgeStyle, x => x?.Style).AddTo(_disposables);
            SelectedFillPattern = _drawingProperty.ToReactivePropertyAsSynchronized(x => x.FillPatternId, ToDisplayPattern, x => x?.PatternId).AddTo(_disposables);
            // Pattern id -1 is no fill, so the fill colours apply only to other patterns.
            IsPatternFilled = _drawingProperty.ObserveProperty(x => x.FillPatternId).Select(x => x is not null and not -1).ToReadOnlyReactiveProperty().AddTo(_disposables);
            // These follow the model one way only; setting them does not write back to the
            // DrawingProperty.
            FillIsVisible = _drawingProperty.ObserveProperty(x => x.IsFillPatternEnabled).ToReactiveProperty().AddTo(_disposables);
            EdgeIsVisible = _drawingProperty.ObserveProperty(x => x.IsEdgeEnabled).ToReactiveProperty().AddTo(_disposables);
            IsCellEnabled = _drawingProperty.ObserveProperty(x => x.IsCellEnabled).ToReactiveProperty().AddTo(_disposables);

            // The colours synchronize both ways without conversion, because the model and the view
            // use the same ObjectColor values.
            ObjectColorList = _colorProperty.ObjectSupportColors;
            IsObjectColorVisible = _colorProperty.ObserveProperty(x => x.IsObjectColorVisible).ToReactiveProperty().AddTo(_disposables);
            SelectedObjectPenColor = _colorProperty.ToReactivePropertyAsSynchronized(x => x.ObjectPenColor).AddTo(_disposables);
            SelectedObjectBrushColor = _colorProperty.ToReactivePropertyAsSynchronized(x => x.ObjectBrushColor).AddTo(_disposables);
            SelectedObjectBackgroundColor = _colorProperty.ToReactivePropertyAsSynchronized(x => x.ObjectBackgroundColor).AddTo(_disposables);

            // Any drawing change re-checks whether set-as-default is offered.
            _drawingProperty.PropertyChangedAsObservable().Select(_ => System.Reactive.Unit.Default).Subscribe(UpdateSetAsDefaultButtonVisibility).AddTo(_disposables);
            // Passing null tells the view that every property changed, so it rebinds to the
            // replaced instances.
            RaisePropertyChanged(null);
        }

        /// <summary>
        /// This is true only when every selected object is a rectangle object or a polygon whose
        /// shape is Rectangle. One rectangle plus a polygon of another shape gives false. An empty
        /// selection gives true, because All holds vacuously.
        /// </summary>
        public bool SelectedObjectIsSupported()
        {
            return _lbxObjectHandler.GetSelectedPtObjs()
                .All(obj => obj switch
                {
                    IRectObj => true,
                    IPolyObj { Shape: PolyShape.Rectangle } => true,
                    _ => false,
                });
        }

        /// <summary>
        /// This returns null for a null value or a width missing from the list, which leaves the
        /// selection empty.
        /// </summary>
        private PenWidthDisplayObject ToDisplayWeight(int? x) =>
            x is null ? null : WeightList.FirstOrDefault(w => w.Width == x.Value);

        private LineStyleDisplayObject<PenStyle> ToDisplayLineStyle(PenStyle? x) =>
            x is null ? null : LineStyleList.FirstOrDefault(f => f.Style == x.Value);

        private LineStyleDisplayObject<EdgeStyle> ToDisplayStartEdgeStyle(EdgeStyle? x) =>
            x is null ? null : StartEdgeStyleList.FirstOrDefault(f => f.Style == x.Value);

        private LineStyleDisplayObject<EdgeStyle> ToDisplayEndEdgeStyle(EdgeStyle? x) =>
            x is null ? null : EndEdgeStyleList.FirstOrDefault(f => f.Style == x.Value);

        private FillPatternDisplayObject ToDisplayPattern(int? x) =>
            x is null ? null : FillPatternList.FirstOrDefault(f => f.PatternId == x.Value);

        /// <summary>
        /// The Unit parameter matches the observable; each drawing change makes can-execute
        /// recompute the differences.
        /// </summary>
        private void UpdateSetAsDefaultButtonVisibility(System.Reactive.Unit _)
        {
            SetAsDefaultCommand.RaiseCanExecuteChanged();
        }
    }
}
