/*
 * Specializes the patch panel property view model for breaker boxes by reporting the breaker box
 * cable type and giving the block count and block length fields breaker-count and breaker-spacing
 * labels, with everything else inherited.
 */
using Prism.Events;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Properties.Resx;

namespace PrinoRa.Wpf.ViewModels;
public class BreakerBoxPropertyViewModel : PatchPanelPropertyViewModel
{
    public override CableType CableType => CableType.BreakerBox;

    public override string BlockCountLabel => Resource.ELblObjPnlCableBreakerBoxNumOfBreakers;

    public override string BlockLengthLabel => Resource.ELblObjPnlCableBreakerBoxBreakerSpacing;

    public BreakerBoxPropertyViewModel(IEventAggregator eventAggregator, IDialogService dialogService)
        : base(eventAggregator, dialogService)
    {
    }
}
