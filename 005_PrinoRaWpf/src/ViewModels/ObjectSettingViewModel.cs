/*
 * Shows, hides and selects the property tabs of an object settings panel so they match what is
 * selected on the label. OnNavigatedTo takes a handler from the navigation parameters and builds
 * an ObjectSettingTabSwitcher over it. It subscribes to the switcher's TabTypes and to the
 * handler's SelectedObjects, and both events end in one routine that recomputes which tabs are
 * visible and which is selected. When a region manager is passed, every property view is queued
 * for navigation into the tab-control region. The switcher and the unsubscribe step live in one
 * CompositeDisposable, which Destroy releases.
 */
using LibLbx;
using LbxViewBase.Wpf.Models;
using PrinoRa.Wpf.Model;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Controls;

namespace PrinoRa.Wpf.ViewModels
{
    public class ObjectSettingViewModel : BindableBase, INavigationAware, IDestructible
    {
        /// <summary>
        /// Comes from the "RegionManager" navigation parameter and stays null until one is
        /// received. The visibility routine reads it to find the tab views.
        /// </summary>
        public IRegionManager RegionManager { get; private set; }

        /// <summary>
        /// Must match the region that OnNavigatedTo fills and that the visibility routine searches.
        /// </summary>
        private readonly string _tabControlRegionName = "ContentRegion_ObjectSettingTabControl";
        /// <summary>
        /// Holds the tab switcher and the action that detaches both event handlers, so a single
        /// Dispose undoes everything OnNavigatedTo set up.
        /// </summary>
        private readonly CompositeDisposable _disposables = new();

        /// <summary>
        /// Both fields are null until OnNavigatedTo receives a handler, and the event handlers
        /// assume they are set.
        /// </summary>
        private ILbxObjectHandler _lbxObjectHandler;
        private ObjectSettingTabSwitcher _tabSwitcher;

        /// <summary>
        /// Read only for the general option that allows the extended-property tab.
        /// </summary>
        private readonly OptionModel _optionModel;

        public ObjectSettingViewModel(OptionModel optionModel)
        {
            _optionModel = optionModel;
        }


        /// <summary>
        /// After this runs, the switcher is disposed and neither collection raises updates into
        /// this view model.
        /// </summary>
        public void Destroy()
        {
            _disposables.Dispose();
        }


        /// <summary>
        /// A selection can change without changing the list of types, for example when one text
        /// object is swapped for another. This reruns the visibility routine and passes TabTypes as
        /// the sender so the type check below accepts it.
        /// </summary>
        void SelectedObjectChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SelectedObjectTypeChangedHandler(_tabSwitcher.TabTypes, null);
        }

        void SelectedObjectTypeChangedHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any sender other than a PtObjectType collection ends the update with no tab touched.
            if (sender is not ObservableCollection<PtObjectType> source)
            {
                return;
            }

            // Collects the view models of the UserControls currently in the tab region, through
            // each view's DataContext.
            List<IObjectPropertyViewModel> tabs = RegionManager.Regions[_tabControlRegionName].Views
                                                .OfType<UserControl>()
                                                .Select(v => v.DataContext as IObjectPropertyViewModel)
                                                .ToList();

            // Remembers the selected tab before the reset, so that it can stay selected if it is
            // still visible afterwards.
            IObjectPropertyViewModel selectedViewModel = tabs.FirstOrDefault(vm => vm.TabItemIsSelected.Value);


            // Every tab starts hidden and unselected, and the loop below only ever turns
            // visibility on.
            foreach (var item in tabs)
            {
                item.TabItemIsVisible.Value = false;
                item.TabItemIsSelected.Value = false;
            }

            foreach (var item in tabs)
            {
                // With no types, every tab except the Unselected tab hits continue before the
                // Extended and Layout checks. The loop then stops at the Unselected tab, so that
                // tab is the only one visible.
                if (source.Count == 0)
                {
                    if (item is not UnselectedViewModel)
                    {
                        continue;
                    }
                    item.TabItemIsVisible.Value = true;

                    break;
                }

                // One type qualifies when it is _Unknown or Shape, or when exactly one object is
                // selected. For example, two selected shapes give the single entry Shape and enter
                // this branch. Two selected text objects give the single entry Text with a count
                // of 2 and skip it, so the branch shows no object tab.
                if (source.Count == 1 && (source[0] == PtObjectType._Unknown || source[0] == PtObjectType.Shape || (_lbxObjectHandler.SelectedObjects.Count == 1 && source[0] != PtObjectType._Unknown)))
                {
                    PtObjectType type = source[0];
                    bool isSelected = false;

                    // Each tab matches its own type. The Text tab also appears for DateTime and
                    // Cable objects, so those objects show two tabs.
                    switch (item)
                    {
                        case TextPropertyViewModel:
                            if (type is (PtObjectType.Text or PtObjectType.DateTime or PtObjectType.Cable))
                            {
                                isSelected = true;
                            }
                            break;
                        case FramePropertyViewModel:
                            if (type == PtObjectType.Frame)
                            {
                                isSelected = true;
                            }
                            break;
                        case ClipArtPropertyViewModel:
                            if (type == PtObjectType.ClipArt)
                            {
                                isSelected = true;
                            }
                            break;
                        case ImagePropertyViewModel:
                            if (type == PtObjectType.Image)
                            {
                                isSelected = true;
                            }
                            break;
                        case TablePropertyViewModel:
                            if (type == PtObjectType.Table)
                            {
                                isSelected = true;
                            }
                            break;

                        // Barcode and shape tabs additionally require their own
                        // SelectedObjectIsSupported check to pass.
                        case BarcodePropertyViewModel barcode:
                            if (type == PtObjectType.Barcode)
                            {
                                if (barcode!.SelectedObjectIsSupported())
                                {
                                    isSelected = true;
                                }
                            }
                            break;

                        case ShapePropertyViewModel shape:
                            if (type == PtObjectType.Shape)
                            {
                                if (shape.SelectedObjectIsSupported())
                                {
                                    isSelected = true;
                                }
                            }
                            break;
                        case DateTimePropertyViewModel:
                            if (type == PtObjectType.DateTime)
                            {
                                isSelected = true;
                            }
                            break;
                        // A cable tab shows only when its CableType equals the type computed from
                        // the first selected object, so only the matching cable variant appears.
                        case CablePropertyViewModel cable:
                            if (type == PtObjectType.Cable)
                            {
                                if (cable!.CableType == CableTypeHelper.GetCableType(_lbxObjectHandler.SelectedObjects[0] as ICableObj))
                                {
                                    isSelected = true;
                                }
                            }
                            break;
                    }

                    if (isSelected)
                    {
                        item.TabItemIsVisible.Value = true;
                    }
                }
                else if (source.Contains(PtObjectType.Cell))
                {
                    // A listed Cell means a selection inside a table. When Cable is also listed,
                    // this shows the matching cable tab, plus the Text or Shape tab if the first
                    // object in the table selection is an ITextObj or an IPolyObj.
                    if (source.Contains(PtObjectType.Cable))
                    {
                        if (item is CablePropertyViewModel cable && cable!.CableType == CableTypeHelper.GetCableType(_lbxObjectHandler.SelectedObjects[0] as ICableObj))
                        {
                            item.TabItemIsVisible.Value = true;
                        }

                        if (item is TextPropertyViewModel && _lbxObjectHandler.SelectedObjsInTable.FirstOrDefault() is ITextObj)
                        {
                            item.TabItemIsVisible.Value = true;
                        }
                        if (item is ShapePropertyViewModel && _lbxObjectHandler.SelectedObjsInTable.FirstOrDefault() is IPolyObj)
                        {
                            item.TabItemIsVisible.Value = true;
                        }
                    }
                    else
                    {
                        // For a plain cell selection, both the Table and the Cell tabs appear.
                        if (item is TablePropertyViewModel)
                        {
                            item.TabItemIsVisible.Value = true;
                        }

                        if (item is CellPropertyViewModel)
                        {
                            item.TabItemIsVisible.Value = true;
                        }
                    }
                }

                // This check runs after either branch above. The extended tab needs the option
                // flag, exactly one selected object and at most one selected cell.
                if (item is ExtendedPropertyViewModel)
                {
                    if (_optionModel.OptionData.General.IsShowExtendedPropertyTab
                        && _lbxObjectHandler.SelectedObjects.Count == 1
                        && _lbxObjectHandler.SelectedCells.Count <= 1)
                    {
                        item.TabItemIsVisible.Value = true;
                    }
                }

                // The Layout tab appears for every non-empty type list, because the empty case
                // never reaches this line.
                if (item is LayoutPropertyViewModel)
                {
                    item.TabItemIsVisible.Value = true;
                }
            }

            IObjectPropertyViewModel[] visibleTabs = tabs.Where(vm => vm.TabItemIsVisible.Value).ToArray();

            // When nothing is visible, no tab is selected, for example when the Unselected view
            // has not been added to the region yet.
            if (visibleTabs.Length == 0)
            {
                return;
            }

            // The previous selection survives if its tab is still visible. Otherwise the first
            // visible tab in the region's view order is selected.
            if (visibleTabs.Contains(selectedViewModel))
            {
                selectedViewModel.TabItemIsSelected.Value = true;
            }
            else
            {
                visibleTabs[0].TabItemIsSelected.Value = true;
            }
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Without a handler the method returns before subscribing, and the panel never
            // updates.
            if (navigationContext.Parameters["LbxObjectHandler"] is not ILbxObjectHandler handler)
            {
                return;
            }

            _lbxObjectHandler = handler;
            // AddTo ties the switcher's lifetime to this view model, so Destroy disposes it.
            _tabSwitcher = new ObjectSettingTabSwitcher(_lbxObjectHandler).AddTo(_disposables);
            _tabSwitcher.TabTypes.CollectionChanged += SelectedObjectTypeChangedHandler;
            _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectedObjectChanged;
            // Registers the detach step so that Destroy removes both handlers. Otherwise the two
            // collections would keep referencing and calling this view model.
            _disposables.Add(
                Disposable.Create(() =>
                {
                    _tabSwitcher.TabTypes.CollectionChanged -= SelectedObjectTypeChangedHandler;
                    _lbxObjectHandler.SelectedObjects.CollectionChanged -= SelectedObjectChanged;
                })
                );


            if (navigationContext.Parameters["RegionManager"] is IRegionManager hostRegionManager)
            {
                RegionManager = hostRegionManager;

                // The same parameter set, including the handler and region manager, is handed to
                // every property view.
                var param = navigationContext.Parameters;

                // Queues the navigations on the UI dispatcher to run later, instead of running
                // them inside OnNavigatedTo.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    RegionManager.RequestNavigate(_tabControlRegionName, "SelfLaminatingPropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "CableWrapPropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "CableFlagPropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "DiecutFlagPropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "HeatShrinkTubePropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "FaceplatePropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "PatchPanelPropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "PunchDownBlockPropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "BreakerBoxPropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "TerminalBlockPropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "FramePropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "ImagePropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "ClipArtPropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "ShapePropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "TablePropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "CellPropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "BarcodePropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "DateTimePropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "TextPropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "ArrangeTextPropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "LayoutPropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "ExtendedPropertyView", param);
                    RegionManager.RequestNavigate(_tabControlRegionName, "UnselectedView", param);
                });

            }
        }

        /// <summary>
        /// Returning true lets Prism reuse this instance for navigations to this view rather than
        /// create a new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;
        /// <summary>
        /// Nothing is released here, and cleanup happens only in Destroy.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext) { }
    }
}
