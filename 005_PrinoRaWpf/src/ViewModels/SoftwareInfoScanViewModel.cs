/*
 * Gathers software, system, printer driver and printer status information from the scan service,
 * shows it as a tree, and saves it to a file. RetrieveInformation fills SoftwareScanInfo, and
 * GetTreeNodes turns it into root nodes, adding each only when its data exists. Selecting a node
 * makes TreeViewCurrentItemChanged show that node's details in the grid or as status text, read
 * from the same SoftwareScanInfo. ExportSoftwareInfo passes that object to the service after a
 * save dialog. Both the scan and the save send a log entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using LbxViewBase.Wpf.Models;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.Enums;
using Resx = PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels;

public class SoftwareInfoScanViewModel : BindableBase, IDialogAware
{
    private readonly ISoftwareScanService _softwareScanService;
    private readonly IWin32Service _win32Service;
    private readonly ILogManager _logManager;

    public ReactiveProperty<bool> IsEnabledControl { get; }
    public ReactiveProperty<string> TextBlockText { get; }

    public ObservableCollectionExtended<ItemValueInformation> ItemValueDataGridSource { get; }
    public ObservableCollectionExtended<SoftwareScanInfoTreeNode> TreeViewSource { get; }

    public string Title => Resx.Resource.DlgPtCollectTitle;

    /// <summary>
    /// Shared by the scan, the tree, the detail views and the export; starts as an empty object.
    /// </summary>
    private SoftwareScanInformation SoftwareScanInfo { get; set; }

    /// <summary>
    /// The dialog never asks to close itself; it is closed by its window.
    /// </summary>
    public event Action<IDialogResult> RequestClose;

    public DelegateCommand SaveCommand { get; }
    public DelegateCommand RetrieveInfoCommand { get; }
    public DelegateCommand<RoutedPropertyChangedEventArgs<object>> TreeViewCurrentItemChangedCommand { get; }

    private readonly CompositeDisposable _disposables = [];

    public SoftwareInfoScanViewModel(ISoftwareScanService softwareScanService, IWin32Service win32Service, ILogManager logManager)
    {
        // Starts false, so the bound controls stay disabled until a scan produces at least one
        // tree node.
        IsEnabledControl = new ReactiveProperty<bool>(false).AddTo(_disposables);
        TextBlockText = new ReactiveProperty<string>("").AddTo(_disposables);
        TreeViewSource = new ObservableCollectionExtended<SoftwareScanInfoTreeNode>();
        ItemValueDataGridSource = new ObservableCollectionExtended<ItemValueInformation>();
        SaveCommand = new DelegateCommand(ExportSoftwareInfo);
        RetrieveInfoCommand = new DelegateCommand(RetrieveInformation);
        TreeViewCurrentItemChangedCommand = new DelegateCommand<RoutedPropertyChangedEventArgs<object>>(TreeViewCurrentItemChanged);
        SoftwareScanInfo = new SoftwareScanInformation();
        _softwareScanService = softwareScanService;
        _win32Service = win32Service;
        _logManager = logManager;
    }

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
    }

    public void RetrieveInformation()
    {
        // Each scan replaces all four parts before the tree is rebuilt from them.
        SoftwareScanInfo.SoftwareInfo = _softwareScanService.GetSoftwareInformation();
        SoftwareScanInfo.SystemInfo = _softwareScanService.GetSystemInformation();
        SoftwareScanInfo.PrinterDriverInfoList = _softwareScanService.GetSupportPrinterInformation();
        SoftwareScanInfo.PrinterStatusInfoList = _softwareScanService.GetPrinterStatusInformation();
        TreeViewSource.ClearAndAddRange(GetTreeNodes());
        IsEnabledControl.Value = TreeViewSource.Any();
        _logManager.SendMiscLog(MiscLogType.PtCollectScan);
    }

    public void TreeViewCurrentItemChanged(RoutedPropertyChangedEventArgs<object> e)
    {
        // Ignores selections that are not tree nodes, including a cleared selection.
        if (e.NewValue is not SoftwareScanInfoTreeNode node)
        {
            return;
        }

        switch (node.Type)
        {
            // The system, application and printer nodes fill the grid and set the status text to
            // null. A status node only sets the text and leaves the grid as it was.
            case TreeNodeType.SYSTEMINFO_ROOT:
                ItemValueDataGridSource.ClearAndAddRange(SoftwareScanInfo.SystemInfo.GetItemValueList());
                TextBlockText.Value = null;
                break;
            case TreeNodeType.SOFTWAREINFO_ROOT:
                ItemValueDataGridSource.ClearAndAddRange(SoftwareScanInfo.SoftwareInfo.GetItemValueList());
                TextBlockText.Value = null;
                break;
            case TreeNodeType.PRINTERDRIVERINFO_PRINTER:
                ItemValueDataGridSource.ClearAndAddRange(GetPrinterInfo(node.Name));
                TextBlockText.Value = null;
                break;
            case TreeNodeType.PRINTERSTATUS_INFO:
                TextBlockText.Value = GetPrinterStatus(node.Name);
                break;
            // Both printer root nodes set empty text and leave the grid unchanged; other node
            // types change nothing.
            case TreeNodeType.PRINTERDRIVERINFO_ROOT:
            case TreeNodeType.PRINTERSTATUS_ROOT:
                TextBlockText.Value = string.Empty;
                break;
        }
    }

    public List<SoftwareScanInfoTreeNode> GetTreeNodes()
    {
        var nodes = new List<SoftwareScanInfoTreeNode>();
        // When present, the system node comes first and is marked selected. The printer roots get
        // one child per driver or status entry.
        if (SoftwareScanInfo.SystemInfo != null)
        {
            nodes.Add(new SoftwareScanInfoTreeNode("System information", TreeNodeType.SYSTEMINFO_ROOT) { IsSelected = true });
        }
        if (SoftwareScanInfo.SoftwareInfo != null)
        {
            nodes.Add(new SoftwareScanInfoTreeNode("Application information", TreeNodeType.SOFTWAREINFO_ROOT));
        }
        // The printer lists are tested with Any, so they must be non-null after a scan.
        if (SoftwareScanInfo.PrinterDriverInfoList.Any())
        {
            nodes.Add(new SoftwareScanInfoTreeNode("Printer driver information", TreeNodeType.PRINTERDRIVERINFO_ROOT,
                SoftwareScanInfo.PrinterDriverInfoList.Select(printer => new SoftwareScanInfoTreeNode(printer.PrinterName, TreeNodeType.PRINTERDRIVERINFO_PRINTER))));
        }
        if (SoftwareScanInfo.PrinterStatusInfoList.Any())
        {
            nodes.Add(new SoftwareScanInfoTreeNode("Printer status", TreeNodeType.PRINTERSTATUS_ROOT,
                SoftwareScanInfo.PrinterStatusInfoList.Select(status => new SoftwareScanInfoTreeNode(status.Name, TreeNodeType.PRINTERSTATUS_INFO))));
        }
        return nodes;
    }

    /// <summary>
    /// Matches by name and takes the first hit; with no match the result is null instead of a list.
    /// </summary>
    public List<ItemValueInformation> GetPrinterInfo(string printerName)
    {
        return SoftwareScanInfo.PrinterDriverInfoList
            .FirstOrDefault(printer => printer.PrinterName == printerName)?
            .GetItemValueList();
    }

    public string GetPrinterStatus(string printerName)
    {
        return SoftwareScanInfo.PrinterStatusInfoList
            .FirstOrDefault(printer => printer.Name == printerName)?
            .Status;
    }

    /// <summary>
    /// Offers a default file name built from the current date and starts in the user's Documents
    /// folder; the chosen filter index is ignored.
    /// </summary>
    public void ExportSoftwareInfo()
    {
        var title = Resx.Resource.DlgSaveAsTitle;
        var filter = "P-touch Collection File (*.ptc)|*.ptc";
        var fileName = string.Format("BPTC_{0:yyyyMMdd}.ptc", DateTime.Now);
        var initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        _win32Service.SaveFileDialog(title, filter, fileName, (filePath, filterIndex) =>
        {
            // Runs only in the dialog callback, with the chosen path, and logs after the save
            // returns.
            _softwareScanService.SaveInfoDataToPTCFile(SoftwareScanInfo, filePath);
            _logManager.SendMiscLog(MiscLogType.PtCollectSave);
        }, initialDirectory);
    }
}
