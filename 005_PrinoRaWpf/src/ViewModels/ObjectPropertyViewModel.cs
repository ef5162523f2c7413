/*
 * Backs one property tab for the selected objects and is driven by Prism region navigation. On
 * navigation it reads an object handler and a region manager from the parameters. It also
 * subscribes to default-settings events so the set-as-default command is re-queried. The command
 * is enabled only when the subclass, plus an optional partner view model found in the same region,
 * reports values that differ from the stored defaults. Running it opens a dialog listing those
 * differences, and an OK result refreshes both commands. Reactive properties and subscriptions go
 * into one disposable set that Destroy releases.
 */
namespace PrinoRa.Wpf.ViewModels
{
    using System;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Windows;
    using LbxViewBase.Wpf.Models;
    using PrinoRa.Wpf.Model;
    using PrinoRa.Wpf.Models;
    using static PrinoRa.Wpf.Models.DefaultSettings;
    using PrinoRa.Wpf.Utils;
    using Prism.Commands;
    using Prism.Common;
    using Prism.Events;
    using Prism.Ioc;
    using Prism.Mvvm;
    using Prism.Navigation;
    using Prism.Regions;
    using Prism.Services.Dialogs;
    using Reactive.Bindings;
    using Reactive.Bindings.Extensions;

    public abstract class ObjectPropertyViewModel : BindableBase, INavigationAware, IObjectPropertyViewModel, IDestructible
    {
        /// <summary>
        /// Subclasses add their own reactive properties and subscriptions here, so a single Destroy
        /// call releases everything.
        /// </summary>
        protected readonly CompositeDisposable _disposables = new();
        protected ILbxObjectHandler _lbxObjectHandler;
        private IRegionManager _regionManager;

        public abstract string Header { get; }
        public abstract PtObjectType ObjectType { get; }

        public ReactiveProperty<bool> TabItemIsVisible { get; }
        public ReactiveProperty<bool> TabItemIsSelected { get; }
        public DelegateCommand SetAsDefaultCommand { get; }

        public ObjectPropertyViewModel(bool defaultTab = false)
        {
            // Both flags start from defaultTab, so a default tab is both shown and selected at
            // construction.
            TabItemIsVisible = new ReactiveProperty<bool>(defaultTab).AddTo(_disposables);
            TabItemIsSelected = new ReactiveProperty<bool>(defaultTab).AddTo(_disposables);

            // Can-execute recomputes the combined differences on each query, but WPF only
            // re-queries after RaiseCanExecuteChanged.
            SetAsDefaultCommand = new DelegateCommand(
                () => SetAsDefault(),
                () => GetCombinedDifferenceFromDefault().Any());
        }

        public void Destroy()
        {
            _disposables.Dispose();
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The as casts leave these fields null when a parameter is absent or of another type;
            // FocusView and FindPartnerInSameRegion allow that.
            _lbxObjectHandler = navigationContext.Parameters["LbxObjectHandler"] as ILbxObjectHandler;
            _regionManager = navigationContext.Parameters["RegionManager"] as IRegionManager;

            // Stored defaults may have changed, so any published DefaultSettings re-queries
            // can-execute; the subscription lasts until Destroy.
            ContainerLocator.Container.Resolve<IEventAggregator>()
                .GetEvent<PubSubEvent<DefaultSettings>>()
                .Subscribe(_ => SetAsDefaultCommand.RaiseCanExecuteChanged())
                .AddTo(_disposables);
        }

        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for every navigation to the view
            // instead of creating a new one.
            return true;
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void FocusView()
        {
            _lbxObjectHandler?.FocusView();
        }

        /// <summary>
        /// The empty result means no differences, which keeps the command disabled unless a partner
        /// reports some.
        /// </summary>
        protected virtual DefaultSettingItem[] GetDifferenceFromDefault()
        {
            return [];
        }

        protected virtual ObjectPropertyViewModel GetSetAsDefaultPartner()
        {
            return null;
        }

        /// <summary>
        /// Collects the DataContext of each view in each region, picks the first region whose list
        /// contains this instance, and returns the first TPartner in that list. It returns null
        /// when there is no region manager, no region holds this instance, or that region has no
        /// TPartner.
        /// </summary>
        protected virtual TPartner FindPartnerInSameRegion<TPartner>() where TPartner : ObjectPropertyViewModel
        {
            if (_regionManager == null)
            {
                return null;
            }

            foreach (var region in _regionManager.Regions)
            {
                var viewModels = region.Views
                    .OfType<FrameworkElement>()
                    .Select(v => v.DataContext)
                    .ToList();

                if (viewModels.Contains(this))
                {
                    return viewModels.OfType<TPartner>().FirstOrDefault();
                }
            }

            return null;
        }

        private DefaultSettingItem[] GetCombinedDifferenceFromDefault()
        {
            var own = GetDifferenceFromDefault();
            // A missing partner contributes nothing. Two own items plus one partner item give
            // three items, and the command becomes enabled.
            var partner = GetSetAsDefaultPartner()?.GetDifferenceFromDefault() ?? [];
            return own.Concat(partner).ToArray();
        }

        protected void RaiseSetAsDefaultCanExecuteChanged()
        {
            SetAsDefaultCommand.RaiseCanExecuteChanged();
            // The partner's button is re-evaluated too, since its enabled state may also depend on
            // these values.
            GetSetAsDefaultPartner()?.SetAsDefaultCommand.RaiseCanExecuteChanged();
        }

        protected virtual void SetAsDefault()
        {
            // The object type comes from the first selected object, which requires that
            // OnNavigatedTo has set _lbxObjectHandler.
            var dialogParameters = new DialogParameters
            {
                { "ObjectType", PtObjUtil.GetObjectType(_lbxObjectHandler.GetSelectedPtObjs().FirstOrDefault()) },
                { "SettingItems", GetCombinedDifferenceFromDefault() },
            };

            ContainerLocator.Container.Resolve<IDialogService>()
                .ShowDialog("SetAsDefaultView", dialogParameters, result =>
                {
                    // Only OK re-queries the buttons; any other result leaves them unchanged.
                    if (result.Result == ButtonResult.OK)
                    {
                        RaiseSetAsDefaultCanExecuteChanged();
                    }
                });
        }
    }
}
