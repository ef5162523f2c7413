/*
 * Drives a dialog that sets a length multiplier for each patch panel block. When opened with a
 * "PtCableObjectProperty" parameter, it wraps that property's multiplier values as BlockRatio
 * entries and builds one row per block, numbered from 1. Each row is preselected with the entry
 * equal to that block's current multiplier. OK writes every row's selected multiplier back in
 * block order and closes the dialog; Cancel closes without writing.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PrinoRa.Wpf.ViewModels;
public class ChangeRatioViewModel : BindableBase, IDialogAware
{
    protected PtCableObjectProperty? _ptCableObjectProperty;

    public string Title => Resource.DlgChangeRatioTitle;

    public ObservableCollection<BlockLengthRatio> BlockRatioList { get; set; }

    public DelegateCommand OKCommand { get; }

    public DelegateCommand CancelCommand { get; }

    public List<BlockRatio>? MultipliersList { get; set; }

    public event Action<IDialogResult>? RequestClose;

    public ChangeRatioViewModel()
    {
        BlockRatioList = [];
        OKCommand = new DelegateCommand(ChangeRatio);
        CancelCommand = new DelegateCommand(() => RequestClose!(null!));
    }

    public bool CanCloseDialog() => true;

    public void OnDialogClosed()
    {
    }

    private void ChangeRatio()
    {
        // Rows are built in block order, so the list index matches the block index originally read
        // through GetPatchPanelBlockMultiplier.
        _ptCableObjectProperty!.SetPatchPanelBlockMultipliers([.. BlockRatioList.Select(x => (int)x.SelectedMultiplier!)]);
        RequestClose!(null!);
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        if (parameters.ContainsKey("PtCableObjectProperty") &&
            parameters.GetValue<PtCableObjectProperty>("PtCableObjectProperty") is
            PtCableObjectProperty ptCableObjectProperty)
        {
            _ptCableObjectProperty = ptCableObjectProperty;
            // One list of BlockRatio objects is shared by every row, so the selection setter's
            // reference comparison works on the same instances.
            MultipliersList = [.. _ptCableObjectProperty.MultipliersList.Select(m => new BlockRatio(m))];

            BlockRatioList.AddRange(Enumerable.Range(0, _ptCableObjectProperty!.PatchPanelBlockCount)
                .Select(i => new BlockLengthRatio(i + 1, MultipliersList, _ptCableObjectProperty.GetPatchPanelBlockMultiplier(i))));
        }
    }
}

public class BlockRatio(int ratio)
{
    private readonly int _ratio = ratio;

    /// <summary>
    /// Multipliers are stored in tenths: 15 shows as "1.5" and 10 as "1.0".
    /// </summary>
    public override string ToString() => (_ratio / 10.0).ToString("0.0");

    public static implicit operator int(BlockRatio ratio) => ratio._ratio;

    public static implicit operator BlockRatio(int ratio) => new(ratio);
}

public class BlockLengthRatio
{
    private BlockRatio? _selectedMultiplier;
    public int Block { get; set; }

    public List<BlockRatio> MultipliersList { get; set; }

    public BlockRatio? SelectedMultiplier
    {
        get => _selectedMultiplier;
        set
        {
            if (ReferenceEquals(_selectedMultiplier, value))
            {
                return;
            }
            _selectedMultiplier = value;
        }
    }

    public BlockLengthRatio(int block, List<BlockRatio> multipliersList, int selectedMultiplier)
    {
        Block = block;
        MultipliersList = multipliersList;
        // If no entry equals the current multiplier, the row starts with no selection.
        _selectedMultiplier = MultipliersList.FirstOrDefault(m => m == selectedMultiplier);
    }
}
