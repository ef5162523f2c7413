using Prism.Events;
using Prism.Regions;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.DisplayModel;
using static PrinoRa.Wpf.Model.PtCableObjectProperty;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Collections.Generic;

namespace PrinoRa.Wpf.ViewModels;
public class CableFlagPropertyViewModel : CablePropertyViewModel
{
    public override CableType CableType => CableType.CableFlag;

    /// <summary>
    /// Maximum diameter in mm in or Inch
    /// </summary>
    public double MaximumDiameter => _displayUnit == DisplayUnit.Mm ? 300.00 : 11.81;

    /// <summary>
    /// Minimum diameter in mm in or Inch
    /// </summary>
    public double MinimumDiameter => _displayUnit == DisplayUnit.Mm ? 3.00 : 0.12;

    /// <summary>
    /// Maximum flag length in mm in or Inch
    /// </summary>
    public double MaximumFlagLength => _displayUnit == DisplayUnit.Mm ? 500.00 : 19.68;

    /// <summary>
    /// Minimum flag length in mm in or Inch
    /// </summary>
    public double MinimumFlagLength => _displayUnit == DisplayUnit.Mm ? 5.00 : 0.2;

    /// <summary>
    /// User selected diameter
    /// </summary>
    public ReactiveProperty<double> SelectedDiameter { get; set; }

    /// <summary>
    /// User selected flag length
    /// </summary>
    public ReactiveProperty<double> SelectedFlagLength { get; set; }

    /// <summary>
    /// User selected flag layout type
    /// </summary>
    public ReactiveProperty<int> SelectedCableFlagLayout { get; set; }

    /// <summary>
    /// List of available flag layout types
    /// </summary>
    public List<RadioButtonWithImageDisplayModel<CableFlagLayoutType>> CableFlagLayoutList { get; }

    /// <summary>
    /// The list order sets the order of the layout radio buttons in the panel.
    /// </summary>
    public CableFlagPropertyViewModel(IEventAggregator eventAggregator)
        : base(eventAggregator)
    {
        CableFlagLayoutList =
            [
                new RadioButtonWithImageDisplayModel<CableFlagLayoutType>(){Type = CableFlagLayoutType.Layout1,Resource = "CableFlagLayoutAATemplate"},
                new RadioButtonWithImageDisplayModel<CableFlagLayoutType>(){Type = CableFlagLayoutType.Layout2,Resource = "CableFlagLayoutABTemplate"},
                new RadioButtonWithImageDisplayModel<CableFlagLayoutType>(){Type = CableFlagLayoutType.Layout3,Resource = "CableFlagLayoutAAInvertTemplate"},
                new RadioButtonWithImageDisplayModel<CableFlagLayoutType>(){Type = CableFlagLayoutType.Layout4,Resource = "CableFlagLayoutABInvertTemplate"},
            ];
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);

        // These bindings are created on each navigation, because the cable property only arrives
        // with the navigation parameters.
        SelectedDiameter = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.FlagDiameter).AddTo(_disposables);
        SelectedFlagLength = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.FlagLength).AddTo(_disposables);
        // The layout is bound as an int for the radio buttons, and an out-of-range value converts
        // back to the zero enum value.
        SelectedCableFlagLayout = _ptCableObjectProperty
            .ToReactivePropertyAsSynchronized(
                propertySelector: x => x.CableFlagLayout,
                convert: x => (int)x,
                convertBack: x => EnumUtil.ToEnumOrZero<CableFlagLayoutType>(x)
            ).AddTo(_disposables);

        // A null name refreshes every binding, including the min/max limits that depend on the
        // display unit.
        RaisePropertyChanged(null);
    }
}
