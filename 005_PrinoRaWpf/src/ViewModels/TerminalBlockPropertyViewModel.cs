/*
 * Reuses the patch panel view model unchanged, including its bindings, limits and ratio dialog. It
 * reports the terminal block cable type and overrides the two virtual labels so the count and
 * length fields carry terminal block wording.
 */
using System.Linq.Expressions;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels
{
    public class TerminalBlockPropertyViewModel : PatchPanelPropertyViewModel
    {
        public override CableType CableType => CableType.TerminalBlock;

        public override string BlockCountLabel => Resource.ELblObjPnlCableTerminalBlockNumOfBlocks;

        public override string BlockLengthLabel => Resource.ELblObjPnlCableTerminalBlockBlockSpacing;

        public TerminalBlockPropertyViewModel(IEventAggregator eventAggregator, IDialogService dialogService) : base(eventAggregator, dialogService)
        {
        }
    }
}
