/*
 * Drives the layout panel through a PtObjectLayoutProperty supplied on navigation. The constructor
 * creates the commands once; each calls the model when run, and the ones with a CanExecute
 * predicate ask the model, reporting false while it is still null. OnNavigatedTo wires the model:
 * selection, cell and z-order events from the object handler, plus any model property change,
 * re-query those predicates. Position, size, limits, unit and check-box state become reactive
 * properties that are replaced on each navigation. The display unit arrives through a
 * PubSubEvent<DisplayUnit> and is written into the model, from which the unit text, spinner step
 * and decimal count are derived.
 */
using LbxViewBase.Wpf.Models;
using Prism.Commands;
using Prism.Events;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.DisplayModel;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels
{
    public class LayoutPropertyViewModel : ObjectPropertyViewModel
    {
        /// <summary>
        /// Null until OnNavigatedTo and replaced on each navigation.
        /// </summary>
        PtObjectLayoutProperty _ptObjectLayoutProperty;

        public override PtObjectType ObjectType => PtObjectType._Unknown;
        public override string Header => Resource.ELblObjPnlLytLyt;

        public LayoutPropertyViewModel(IEventAggregator eventAggregator) : base(false) {
            eventAggregator.GetEvent<PubSubEvent<DisplayUnit>>()
            .Subscribe((unit) =>
            {
                // Setting the model's Unit feeds the Unit, UpDownStep and Decimal streams built in
                // OnNavigatedTo.
                _ptObjectLayoutProperty.Unit = unit;
            }).AddTo(_disposables);

            // レイアウト操作用コマンドの作成
            LeftAlignmentCommand = new DelegateCommand(() => { _ptObjectLayoutProperty.AlignLeft(); },
                () => _ptObjectLayoutProperty?.CanLayoutAlign() == true);
            HorizontalCenterAlignmentCommand = new DelegateCommand(() => { _ptObjectLayoutProperty.AlignHorizontalCenter(); },
                () => _ptObjectLayoutProperty?.CanLayoutAlign() == true);
            RightAlignmentCommand = new DelegateCommand(() => { _ptObjectLayoutProperty.AlignRight(); },
                () => _ptObjectLayoutProperty?.CanLayoutAlign() == true);
            // Justify uses CanLayoutAlignJustify, a separate condition from the plain alignments;
            // the ?. with == true makes a null model read as not executable.
            HorizontalJustifyAlignmentCommand = new DelegateCommand(() => { _ptObjectLayoutProperty.AlignHorizontalJustify(); },
                () => _ptObjectLayoutProperty?.CanLayoutAlignJustify() == true);
            TopAlignmentCommand = new DelegateCommand(() => { _ptObjectLayoutProperty.AlignTop(); },
                () => _ptObjectLayoutProperty?.CanLayoutAlign() == true);
            VerticalCenterAlignmentCommand = new DelegateCommand(() => { _ptObjectLayoutProperty.AlignVerticalCenter(); },
                () => _ptObjectLayoutProperty?.CanLayoutAlign() == true);
            BottomAlignmentCommand = new DelegateCommand(() => { _ptObjectLayoutProperty.AlignBottom(); },
                () => _ptObjectLayoutProperty?.CanLayoutAlign() == true);
            VerticalJustifyAlignmentCommand = new DelegateCommand(() => { _ptObjectLayoutProperty.AlignVerticalJustify(); },
                () => _ptObjectLayoutProperty?.CanLayoutAlignJustify() == true);

            // Fit and the two rotations have no predicate, so they are always enabled and are left
            // out of UpdateLayoutCommands.
            ScaleToPrintAreaCommand = new DelegateCommand(() => { _ptObjectLayoutProperty.FitToPrintableArea(); });

            RotateLeftCommand = new DelegateCommand(() => { _ptObjectLayoutProperty.RotateLeft(); });
            RotateRightCommand = new DelegateCommand(() => { _ptObjectLayoutProperty.RotateRight(); });

            // Each z-order command asks its own model predicate, so the four can be enabled
            // independently.
            ForegroundCommand = new DelegateCommand(() => { _ptObjectLayoutProperty.MoveZOrderForeground(); },
                () => _ptObjectLayoutProperty?.CanMoveZOrderForeground() == true);
            BackgroundCommand = new DelegateCommand(() => { _ptObjectLayoutProperty.MoveZOrderBackground(); },
                () => _ptObjectLayoutProperty?.CanMoveZOrderBackground() == true);
            ForwardCommand = new DelegateCommand(() => { _ptObjectLayoutProperty.MoveZOrderForward(); },
                () => _ptObjectLayoutProperty?.CanMoveZOrderForward() == true);
            BackwardCommand = new DelegateCommand(() => { _ptObjectLayoutProperty.MoveZOrderBackward(); },
                () => _ptObjectLayoutProperty?.CanMoveZOrderBackward() == true);
        }

        // コマンドの更新
        private void UpdateLayoutCommands()
        {
            // Re-queries all twelve commands that have a CanExecute predicate; DelegateCommand
            // re-evaluates only when told, so every event that can change selection, z-order or
            // fit state calls this.
            ForegroundCommand.RaiseCanExecuteChanged();
            BackgroundCommand.RaiseCanExecuteChanged();
            ForwardCommand.RaiseCanExecuteChanged();
            BackwardCommand.RaiseCanExecuteChanged();
            LeftAlignmentCommand.RaiseCanExecuteChanged();
            HorizontalCenterAlignmentCommand.RaiseCanExecuteChanged();
            RightAlignmentCommand.RaiseCanExecuteChanged();
            TopAlignmentCommand.RaiseCanExecuteChanged();
            VerticalCenterAlignmentCommand.RaiseCanExecuteChanged();
            BottomAlignmentCommand.RaiseCanExecuteChanged();
            HorizontalJustifyAlignmentCommand.RaiseCanExecuteChanged();
            VerticalJustifyAlignmentCommand.RaiseCanExecuteChanged();
        }

        // レイアウトコマンドの使用可否に必要なイベントの登録
        private void SelectedObjectsChanged(object sender, NotifyCollectionChangedEventArgs e) { UpdateLayoutCommands(); }
        /// <summary>
        /// The three handlers ignore their arguments; any change only re-queries the commands.
        /// </summary>
        private void SelectedCellsChanged(object sender, NotifyCollectionChangedEventArgs e) { UpdateLayoutCommands(); }
        private void ObjectsZOrderChanged(object sender, EventArgs e) { UpdateLayoutCommands(); }

        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // The as cast yields null for a missing parameter, and the model is used below without
            // a check, so navigation must always pass it.
            _ptObjectLayoutProperty = navigationContext.Parameters["PtObjectLayoutProperty"] as PtObjectLayoutProperty;
            var handler = navigationContext.Parameters["LbxObjectHandler"] as ILbxObjectHandler;
            if (handler != null)
            {
                // 変更通知の解除
                Disposable.Create(() =>
                {
                    handler.SelectedObjects.CollectionChanged -= SelectedObjectsChanged;
                    handler.SelectedCells.CollectionChanged -= SelectedCellsChanged;
                    handler.ObjectsZOrderChanged -= ObjectsZOrderChanged;
                }).AddTo(_disposables);

                // Detachment is registered in _disposables before attaching, so disposing the view
                // model removes these three handlers; each navigation with a handler adds one more
                // attach and detach pair.
                handler.SelectedObjects.CollectionChanged += SelectedObjectsChanged;
                handler.SelectedCells.CollectionChanged += SelectedCellsChanged;
                handler.ObjectsZOrderChanged += ObjectsZOrderChanged;
            }

            // レイアウトコマンドの更新
            _ptObjectLayoutProperty.PropertyChangedAsObservable().Subscribe((a) =>
            {
                // Any model property change, including position or size edits, re-queries the
                // commands and returns focus to the view through FocusView.
                UpdateLayoutCommands();
                this.FocusView();
            }).AddTo(_disposables);

            // Skip(1) drops the first value IsSelectionChanged emits, so only later selection
            // changes move focus.
            _ptObjectLayoutProperty.IsSelectionChanged.Skip(1).Subscribe((a) => { 
                this.FocusView();
            }).AddTo(_disposables);

            // Ctrlキー押下時の通知
            IsFixAspectRatioChecked = _ptObjectLayoutProperty.IsFixAspectRatioEnabled.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(_disposables);

            // 印刷エリアに合わせるチェック
            IsFitToPrintAreaChecked = Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ToReactivePropertyAsSynchronized(_ptObjectLayoutProperty.IsFitToPrintableAreaEnabled, x => x.Value, Reactive.Bindings.ReactivePropertyMode.DistinctUntilChanged).AddTo(_disposables);
            // Align and Justify need fewer objects against the print area, so the tick asks again.
            _ptObjectLayoutProperty.IsFitToPrintableAreaEnabled.Subscribe(_ => UpdateLayoutCommands()).AddTo(_disposables);

            // The limits are get-only on the model and are read by the position and size setters below.
            MaxPositionX = _ptObjectLayoutProperty.ObserveProperty(x => x.MaxPositionX).ToReactiveProperty().AddTo(_disposables);
            // ObserveProperty pushes the model's current value at subscription, so each limit
            // holds a value from creation; they are one-way, and writing one changes only this
            // copy, which LimitValue then uses until the model raises a new value.
            MinPositionX = _ptObjectLayoutProperty.ObserveProperty(x => x.MinPositionX).ToReactiveProperty().AddTo(_disposables);
            MaxPositionY = _ptObjectLayoutProperty.ObserveProperty(x => x.MaxPositionY).ToReactiveProperty().AddTo(_disposables);
            MinPositionY = _ptObjectLayoutProperty.ObserveProperty(x => x.MinPositionY).ToReactiveProperty().AddTo(_disposables);
            MaxSizeW = _ptObjectLayoutProperty.ObserveProperty(x => x.MaxSizeW).ToReactiveProperty().AddTo(_disposables);
            MinSizeW = _ptObjectLayoutProperty.ObserveProperty(x => x.MinSizeW).ToReactiveProperty().AddTo(_disposables);
            MaxSizeH = _ptObjectLayoutProperty.ObserveProperty(x => x.MaxSizeH).ToReactiveProperty().AddTo(_disposables);
            MinSizeH = _ptObjectLayoutProperty.ObserveProperty(x => x.MinSizeH).ToReactiveProperty().AddTo(_disposables);

            // 位置設定
            PositionX = Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ToReactivePropertyAsSynchronized(_ptObjectLayoutProperty, x =>
             x.PositionX, x => x, x => PrinoRa.Wpf.Utils.LimitValueUtil.LimitValue(x, MaxPositionX.Value, MinPositionX.Value)).AddTo(_disposables);
            // The convert lambda passes the model value unchanged to the view; the convert-back
            // lambda runs view edits through LimitValueUtil.LimitValue with the current max and
            // min before they reach the model, reading the limits at edit time.
            PositionY = Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ToReactivePropertyAsSynchronized(_ptObjectLayoutProperty, x =>
             x.PositionY, x => x, x => PrinoRa.Wpf.Utils.LimitValueUtil.LimitValue(x, MaxPositionY.Value, MinPositionY.Value)).AddTo(_disposables);

            // Width and height follow the same scheme against MaxSizeW/MinSizeW and
            // MaxSizeH/MinSizeH.
            SizeW = Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ToReactivePropertyAsSynchronized(_ptObjectLayoutProperty, x =>
            x.SizeW, x => x, x => PrinoRa.Wpf.Utils.LimitValueUtil.LimitValue(x, MaxSizeW.Value, MinSizeW.Value)).AddTo(_disposables);
            SizeH = Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ToReactivePropertyAsSynchronized(_ptObjectLayoutProperty, x =>
             x.SizeH, x => x, x => PrinoRa.Wpf.Utils.LimitValueUtil.LimitValue(x, MaxSizeH.Value, MinSizeH.Value)).AddTo(_disposables);


            // 印刷設定が出力範囲: 切り出しならばfalse。*1
            IsSizeEnabled = _ptObjectLayoutProperty.ObserveProperty(x => x.IsSizeEnabled).ToReactiveProperty().AddTo(_disposables);

            // Unit: mm/inchのReactivePropertyを作成
            // 小数点以下桁数と刻み幅の更新購読
            Unit = Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ObserveProperty(_ptObjectLayoutProperty, x => x.Unit).Select((PrinoRa.Wpf.Model.DisplayUnit unit) => unit.ToString()).ToReactiveProperty().AddTo(_disposables);
            // Each of the three unit streams observes the model's Unit separately: switching from
            // Mm to any other unit changes the step from 1 to 0.1 and the decimal count from 1 to
            // 2.
            UpDownStep = Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ObserveProperty(_ptObjectLayoutProperty, x => x.Unit).Select(x => x == PrinoRa.Wpf.Model.DisplayUnit.Mm ?
                1d : 0.1).ToReactiveProperty().AddTo(_disposables);
            Decimal = Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ObserveProperty(_ptObjectLayoutProperty, x => x.Unit).Select(x => x == PrinoRa.Wpf.Model.DisplayUnit.Mm ?
                1 : 2).ToReactiveProperty().AddTo(_disposables);
            // The properties are replaced, so every binding is read again.
            RaisePropertyChanged(null);
        }

        // レイアウトコマンド
        public DelegateCommand LeftAlignmentCommand { get; }
        /// <summary>
        /// Commands are created once in the constructor and live as long as the view model; only
        /// the reactive properties are replaced per navigation.
        /// </summary>
        public DelegateCommand HorizontalCenterAlignmentCommand { get; }
        public DelegateCommand RightAlignmentCommand { get; }
        public DelegateCommand HorizontalJustifyAlignmentCommand { get; }
        public DelegateCommand TopAlignmentCommand { get; }
        public DelegateCommand VerticalCenterAlignmentCommand { get; }
        public DelegateCommand BottomAlignmentCommand { get; }
        public DelegateCommand VerticalJustifyAlignmentCommand { get; }

        // 印刷エリアに合わせるCheckBoxIsChecked
        public ReactiveProperty<bool> IsFitToPrintAreaChecked { get; private set; }

        // 位置X、位置Y
        public ReactiveProperty<double?> PositionX { get; private set; }
        /// <summary>
        /// Two-way with the model's PositionY; edits are limited against MaxPositionY and
        /// MinPositionY.
        /// </summary>
        public ReactiveProperty<double?> PositionY { get; private set; }
        /// <summary>
        /// Limit mirrors are read by the position setters at edit time, so a new model limit
        /// applies to the next edit, not to the value already shown.
        /// </summary>
        public ReactiveProperty<double> MaxPositionX { get; private set; }
        public ReactiveProperty<double> MaxPositionY { get; private set; }
        public ReactiveProperty<double> MinPositionX { get; private set; }
        public ReactiveProperty<double> MinPositionY { get; private set; }

        // 印刷エリアに合わせるボタン
        public DelegateCommand ScaleToPrintAreaCommand { get; }

        // 縦横比を保持ボタンIsChecked
        public ReactiveProperty<bool> IsFixAspectRatioChecked { get; private set; }

        // 縦、横
        public ReactiveProperty<double?> SizeW { get; private set; }
        public ReactiveProperty<double?> SizeH { get; private set; }
        /// <summary>
        /// Size limits mirror the model the same way as the position limits.
        /// </summary>
        public ReactiveProperty<double> MaxSizeW { get; private set; }
        public ReactiveProperty<double> MaxSizeH { get; private set; }
        public ReactiveProperty<double> MinSizeW { get; private set; }
        public ReactiveProperty<double> MinSizeH { get; private set; }

        // 縦横が変更可能ならtrue
        public ReactiveProperty<bool> IsSizeEnabled { get; private set; }

        // レイアウト回転
        public DelegateCommand RotateLeftCommand { get; }
        /// <summary>
        /// No CanExecute predicate, so rotation is never disabled by this view model.
        /// </summary>
        public DelegateCommand RotateRightCommand { get; }

        /// <summary>
        /// Enabled per CanMoveZOrderForeground and re-queried whenever the handler raises
        /// ObjectsZOrderChanged.
        /// </summary>
        public DelegateCommand ForegroundCommand { get; }

        public DelegateCommand BackgroundCommand { get; }
        public DelegateCommand ForwardCommand { get; }
        public DelegateCommand BackwardCommand { get; }

        // Unit: mm/inchのReactiveProperty
        // Unitと、小数点以下桁数と刻み幅
        public ReactiveProperty<string> Unit { get; private set; }
        /// <summary>
        /// Decimal and UpDownStep are derived from the model's Unit itself, not from the Unit
        /// string property above.
        /// </summary>
        public ReactiveProperty<int> Decimal { get; private set; }
        public ReactiveProperty<Double> UpDownStep { get; private set; }
    }
}
