/*
 * Base for the cable property panels: it keeps the cable property object received on navigation
 * and the current display unit, and derives unit-dependent step and decimal settings for numeric
 * inputs. On navigation it reads the "CableProperty" and "PtObjectLayoutProperty" parameters, and
 * each change to the layout width or height makes the cable property recompute its selected cells.
 * A display unit published through the event aggregator updates both this view model and the cable
 * property's unit, then refreshes every binding.
 */
using Prism.Events;
using Prism.Regions;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;

namespace PrinoRa.Wpf.ViewModels;
public abstract class CablePropertyViewModel : ObjectPropertyViewModel
{
    protected readonly IApplicationInfoService _applicationInfoService;
    protected PtCableObjectProperty? _ptCableObjectProperty;
    public DisplayUnit _displayUnit;

    public abstract CableType CableType { get; }

    public override string Header => CableType.ToUIString();

    public override PtObjectType ObjectType => PtObjectType.Cable;

    public string GeneralUnitText => _displayUnit?.ToString();

    public double NumericUpDownStep => _displayUnit == DisplayUnit.Mm ? 1.0 : 0.1;

    public double Decimal => _displayUnit == DisplayUnit.Mm ? 1 : 2;

    public CablePropertyViewModel(
        IEventAggregator eventAggregator)
        : base(false)
    {
        eventAggregator.GetEvent<PubSubEvent<DisplayUnit>>().Subscribe(unit =>
        {
            _displayUnit = unit;
            _ptCableObjectProperty!.Unit = unit;
            RaisePropertyChanged(nameof(Decimal));
            // Passing null marks all properties as changed, which also refreshes GeneralUnitText,
            // NumericUpDownStep and the unit-based limits defined in subclasses.
            RaisePropertyChanged(null);
        }).AddTo(_disposables);
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);

        if (navigationContext.Parameters["CableProperty"] is PtCableObjectProperty
            ptCableObjectProperty)
        {
            _ptCableObjectProperty = ptCableObjectProperty;
            _displayUnit = ptCableObjectProperty.Unit;
        }

        if (navigationContext.Parameters["PtObjectLayoutProperty"] is PtObjectLayoutProperty
            ptObjectLayoutProperty)
        {
            // Pushing the current value first makes the selected cells update once right away, not
            // only on later size changes.
            ptObjectLayoutProperty.ObserveProperty(x => x.SizeW, isPushCurrentValueAtFirst: true).ToReadOnlyReactiveProperty()
                .Subscribe(_ => _ptCableObjectProperty!.UpdateSelectedCells()).AddTo(_disposables);

            ptObjectLayoutProperty.ObserveProperty(x => x.SizeH, isPushCurrentValueAtFirst: true).ToReadOnlyReactiveProperty()
                .Subscribe(_ => _ptCableObjectProperty!.UpdateSelectedCells()).AddTo(_disposables);
        }

        RaisePropertyChanged(null);
    }
}
