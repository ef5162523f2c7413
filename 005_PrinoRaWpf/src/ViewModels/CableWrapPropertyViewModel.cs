/*
 * Backs the cable wrap property panel: on navigation it binds two-way reactive properties to the
 * cable property object (repeat text, fixed length, unit of measure, AWG size, vertical layout)
 * and to the layout property's width. The unit and AWG lists are filled once in the constructor
 * with localized enum entries, and UomFrom and AwgFrom turn model values into entries from those
 * lists. SelectedSize is derived from width, unit and layout direction, so a change to any of the
 * three raises its change notification. In vertical layout with the Dia unit, the width holds a
 * circumference and is shown as a diameter.
 */
using Prism.Common;
using Prism.Events;
using Prism.Regions;
using PrinoRa.Wpf.Model;
using static PrinoRa.Wpf.Model.PtCableObjectProperty;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Reactive.Linq;

namespace PrinoRa.Wpf.ViewModels;
public class CableWrapPropertyViewModel : CablePropertyViewModel
{
    public override CableType CableType => CableType.CableWrap;

    public ObservableCollection<LocalizedEnum<CableWrapUomType>> UomList { get; } = [];

    public ObservableCollection<LocalizedEnum<CableWrapAwgType>> AwgList { get; } = [];

    public ReactiveProperty<bool> IsRepeatTextChecked { get; private set; }

    public ReactiveProperty<bool> IsFixedLengthChecked { get; private set; }

    public ReactiveProperty<LocalizedEnum<CableWrapUomType>> SelectedUomType { get; private set; }

    public ReactiveProperty<LocalizedEnum<CableWrapAwgType>> SelectedAwgType { get; private set; }

    public ReadOnlyReactiveProperty<bool> IsAwgSelected { get; set; }

    public ReadOnlyReactiveProperty<bool> IsSizeEnabled { get; set; }

    public ReadOnlyReactiveProperty<string> CableWrapType { get; private set; }

    public ReactiveProperty<bool> IsVerticalLayout { get; set; }

    public ReactiveProperty<double?> SizeW { get; set; }

    /// <summary>
    /// The vertical layout stores a circumference in SizeW, so for UOM Dia the shown value is
    /// SizeW/π; for example, 31.4 gives 10.0.
    /// </summary>
    public double? SelectedSize
    {
        // A null unit selection gives null; horizontal layout, and vertical layout with the LEN
        // unit, return the width as stored.
        get => SelectedUomType switch
        {
            null => null,
            // 縦方向には「外周の長さ」が必要になるのでmm→円周
            { Value.ModelValue: CableWrapUomType.Dia } when IsVerticalLayout.Value => SizeW.Value / Math.PI,
            // 縦方向には「太さ」が必要になるのでmm→太さ
            { Value.ModelValue: CableWrapUomType.Dia } when IsVerticalLayout.Value => SizeW.Value,
            // 縦方向には「長さ」が必要要になるのでmm→長さ
            { Value.ModelValue: CableWrapUomType.LEN } when IsVerticalLayout.Value => SizeW.Value,

            // 横方向なら単位変換しない
            _ => SizeW.Value
        };

        // Works as the inverse of the getter: in vertical layout with Dia, an entered diameter of
        // 10 is stored as about 31.42. With LEN it is stored as entered. In vertical layout with
        // any other unit, nothing is stored.
        set
        {
            // SelectedSizeが呼ばれるのは以下2パターン
            //  * Uom changedで単位が変更されたパターン
            //  * SelectedSizeが変更されたパターン
            // 単位が変更されたときにSelectedUomを変更すると、SelectedSizeも変更される。
            // 単位が変更されたときは変換してはいけないので、IFで単位に変更が
            // 入っていないことを確認する。
            if (value == null || value == SelectedSize)
            {
                return;
            }

            // 縦書きでない場合は変換しない
            if (!IsVerticalLayout.Value)
            {
                SizeW.Value = value!.Value;
                return;
            }

            // 縦書きの場合のみ変換する
            switch (SelectedUomType.Value.ModelValue)
            {
                case CableWrapUomType.Dia:
                    // 縦方向には「太さ」が必要になるのでmm→太さ
                    SizeW.Value = value!.Value * Math.PI;
                    break;
                case CableWrapUomType.LEN:
                    // 縦方向には「長さ」が必要になるのでmm→長さ
                    SizeW.Value = value!.Value;
                    break;
            }
        }
    }

    public CableWrapPropertyViewModel(IEventAggregator eventAggregator)
        : base(eventAggregator)
    {
        // The lists must be filled before OnNavigatedTo, because UomFrom and AwgFrom look values
        // up in them when the synchronized properties are created.
        UomList.AddRange(LocalizedEnum.CreateList<CableWrapUomType>());
        AwgList.AddRange(LocalizedEnum.CreateList<CableWrapAwgType>());
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);

        IsRepeatTextChecked = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.WrapIsRepeat).AddTo(_disposables);
        IsFixedLengthChecked = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.WrapIsFixedLength).AddTo(_disposables);
        // The model holds a plain enum: UomFrom turns it into the entry shown in the view, and
        // ModelValue turns a picked entry back into the enum.
        SelectedUomType = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.UomType, UomFrom, x => x.ModelValue).AddTo(_disposables);
        SelectedAwgType = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.AwgType, AwgFrom, x => x.ModelValue).AddTo(_disposables);
        // True only when AWG is the chosen unit; a null selection gives false.
        IsAwgSelected = SelectedUomType.Select(x => x?.ModelValue == CableWrapUomType.AWG).ToReadOnlyReactiveProperty().AddTo(_disposables);
        CableWrapType = _ptCableObjectProperty.ObserveProperty(x => x.CableWrapType).ToReadOnlyReactiveProperty().AddTo(_disposables);
        IsVerticalLayout = _ptCableObjectProperty.ToReactivePropertyAsSynchronized(x => x.WrapIsVertical).AddTo(_disposables);
        // The size is the label's own width, held by the layout property.
        SizeW = (navigationContext.Parameters["PtObjectLayoutProperty"] as PtObjectLayoutProperty)
            .ToReactivePropertyAsSynchronized(x => x.SizeW).AddTo(_disposables);
        // SelectedSize is worked out from these three, so the view reads it again when one changes.
        SizeW.Select(_ => 0).Merge(SelectedUomType.Select(_ => 0)).Merge(IsVerticalLayout.Select(_ => 0))
            .Subscribe(_ => RaisePropertyChanged(nameof(SelectedSize))).AddTo(_disposables);
        RaisePropertyChanged(null); // バインド先を更新する
    }

    private LocalizedEnum<CableWrapUomType> UomFrom(CableWrapUomType x)
        => LocalizedEnum.From(UomList, x);

    private LocalizedEnum<CableWrapAwgType> AwgFrom(CableWrapAwgType x)
        => LocalizedEnum.From(AwgList, x);
}
