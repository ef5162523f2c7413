/*
 * Drives the license agreement dialog. It starts from two stored values: whether the agreed
 * version equals the current app version, and the usage-info consent. Agree, Disagree and OK all
 * close the dialog through RequestClose. In a zh-Hans UI, Agree is enabled only when both the
 * privacy policy and cross-border data boxes are checked, and each change to those boxes
 * re-queries its CanExecute. On close, a not-agreed state shuts the application down; otherwise
 * the agreed version and the usage-info choice are saved.
 */
using System;
using System.Globalization;
using System.Reactive.Disposables;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels;

public class EndUserLicenseAgreementViewModel : BindableBase, IDialogAware
{
    public string Title { get { return Resource.DlgEulaTitle; } }

    /// <summary>
    /// The EULA text is wrapped with one newline before it and one after it.
    /// </summary>
    public string Content { get { return "\n" + Resource.DlgEulaStr + "\n"; } }

    /// <summary>
    /// In a zh-Hans UI the buttons show the plain OK and Cancel texts instead of the agree and
    /// disagree texts.
    /// </summary>
    public string AgreeButtonContent { get { return IsUILanguageChinese ? Resource.MsgOK : Resource.DlgEulaIAgree; } }

    public string DisagreeButtonContent { get { return IsUILanguageChinese ? Resource.MsgCancel : Resource.DlgEulaIDisagree; } }

    private readonly IInstallationInfoService _installationInfoService;
    private readonly IApplicationInfoService _applicationInfoService;
    private const int CANADA_GEOID = 39;
    private readonly CompositeDisposable _disposables = [];

    public ReactiveProperty<bool> AllowSendUsageInfomation { get; }
    public event Action<IDialogResult>? RequestClose;
    public DelegateCommand AgreeCommand { get; }
    public DelegateCommand DisagreeCommand { get; }
    public DelegateCommand OKCommand { get; }
    public ReactiveProperty<bool> EndUserLicenseAgreed { get; }
    public ReactiveProperty<bool> IsCheckedPrivacyPolicy { get; }
    public ReactiveProperty<bool> IsCheckedCrossBorderData { get; }
    public DelegateCommand OpenPrivacyPolicyDialogCommand { get; }
    public DelegateCommand OpenCrossBorderDataDialogCommand { get; }
    public string PrivacyPolicyText { get; }
    public string CrossBorderDataText { get; }
    public bool IsUILanguageChinese { get; }

    public EndUserLicenseAgreementViewModel(IInstallationInfoService installationInfoService, IApplicationInfoService applicationInfoService, IDialogService dialogService)
    {
        _installationInfoService = installationInfoService;
        _applicationInfoService = applicationInfoService;
        AllowSendUsageInfomation = new ReactiveProperty<bool>(_applicationInfoService.GetAllowSendUsageInfomation()).AddTo(_disposables);
        // This starts true only when the stored agreed version matches the current app version, so
        // a user who already agreed sees the dialog in the agreed state.
        EndUserLicenseAgreed = new ReactiveProperty<bool>(_installationInfoService.EulaAgreedAppVersionSameWithCurrentAppVersion()).AddTo(_disposables);
        IsCheckedPrivacyPolicy = new ReactiveProperty<bool>().AddTo(_disposables);
        IsCheckedCrossBorderData = new ReactiveProperty<bool>().AddTo(_disposables);

        // Both texts are chosen once from the starting agreement state, and later changes to
        // EndUserLicenseAgreed do not update them.
        PrivacyPolicyText = EndUserLicenseAgreed.Value ? Resource.DlgEulaPrivacyPolicyChs : Resource.DlgEulaAgreePrivacyPolicyChs;
        CrossBorderDataText = EndUserLicenseAgreed.Value ? Resource.DlgEulaDataAcrossBordersChs : Resource.DlgEulaAgreeDataAcrossBordersChs;
        IsUILanguageChinese = Resource.Culture.Name == "zh-Hans";

        // This and the next command show the same TextDisplayView dialog and differ only in the
        // Title and Content parameters.
        OpenPrivacyPolicyDialogCommand = new DelegateCommand(() =>
        {
            var param = new DialogParameters
            {
                { "Title", Resource.DlgPrivacyPolicyTitleChs },
                { "Content", Resource.DlgPrivacyPolicyContentChs }
            };
            dialogService.ShowDialog("TextDisplayView", param, null);
        });

        OpenCrossBorderDataDialogCommand = new DelegateCommand(() =>
        {
            var param = new DialogParameters
            {
                { "Title", Resource.DlgDataAcrossBordersTitleChs },
                { "Content", Resource.DlgDataAcrossBordersContentChs }
            };
            dialogService.ShowDialog("TextDisplayView", param, null);
        });

        // CanExecute is always true outside a zh-Hans UI. In a zh-Hans UI it needs both checkboxes
        // ticked.
        AgreeCommand = new DelegateCommand(() =>
        {
            EndUserLicenseAgreed.Value = true;
            // Agreeing turns usage info on unless the current region's GeoId equals CANADA_GEOID.
            // In that case the loaded value is kept.
            if (RegionInfo.CurrentRegion.GeoId != CANADA_GEOID)
            {
                AllowSendUsageInfomation.Value = true;
            }
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
        }, () => !IsUILanguageChinese || (IsCheckedPrivacyPolicy.Value && IsCheckedCrossBorderData.Value));

        DisagreeCommand = new DelegateCommand(() =>
        {
            EndUserLicenseAgreed.Value = false;
            // Closes with a null result. OnDialogClosed then sees false and shuts the application
            // down.
            RequestClose?.Invoke(null);
        });

        OKCommand = new DelegateCommand(() =>
        {
            // OK leaves the agreement state as loaded, so closing either shuts down or saves
            // depending on that stored value.
            RequestClose?.Invoke(null);
        });

        // Without these subscriptions the Agree button would not re-enable once both boxes are
        // checked.
        IsCheckedPrivacyPolicy.Subscribe(_ => AgreeCommand.RaiseCanExecuteChanged()).AddTo(_disposables);
        IsCheckedCrossBorderData.Subscribe(_ => AgreeCommand.RaiseCanExecuteChanged()).AddTo(_disposables);
    }

    public void Destroy()
    {
        // Disposes the reactive properties and both checkbox subscriptions together.
        _disposables.Dispose();
    }

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
        if (!EndUserLicenseAgreed.Value)
        {
            System.Windows.Application.Current.Shutdown();
            // Returning here skips saving, so a declined agreement is never recorded.
            return;
        }
        // Saving happens only after agreement, and it stores the version together with the
        // usage-info choice.
        _installationInfoService.UpdateEulaAgreedAppVersion();
        _applicationInfoService.UpdateAllowSendUsageInfomation(AllowSendUsageInfomation.Value);
    }

    public void OnDialogOpened(IDialogParameters parameters) { }
}
