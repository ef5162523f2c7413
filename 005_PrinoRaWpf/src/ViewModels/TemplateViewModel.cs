/*
 * Drives a template chooser whose category and template collections are the template provider's
 * own. Each navigation to it cancels the previous refresh token and asks the provider to reload
 * online template data for the market and a paper type derived from it. Category clicks report the
 * chosen category and the index of its first template through the CategorySelected callback. The
 * create and open actions all end by publishing a LoadFileModel event for a blank label, a file
 * the user picked, or a temp copy of a built-in or selected template.
 */
using PrinoRa.Wpf.Services;
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using PrinoRa.Wpf.Model.DisplayModel;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using PrinoRa.Wpf.Model;
using LibEscloud;
using Prism.Regions;
using System.Threading;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Utils;

namespace PrinoRa.Wpf.ViewModels;

public class TemplateViewModel : BindableBase, IDestructible, INavigationAware
{
#region Definition of public prooerty

    public DelegateCommand<object>? CategoryList_ClickCommand { get; private set; }
    public DelegateCommand<object>? CategoryPanel_ClickCommand { get; private set; }
    public DelegateCommand<object>? OpenBuiltInTemplateCommand { get; private set; }
    public DelegateCommand? OpenTemplateCommand { get; private set; }
    public DelegateCommand OpenFileCommand { get; }
    public DelegateCommand CreateCommand { get; }
    public DelegateCommand CancelCommand { get; }
    /// <summary>
    /// These are the same instances as the provider's collections, so changes the provider makes to
    /// them show up in the view directly.
    /// </summary>
    public ReactiveCollection<CategoryDisplayModel> CategoryNameList { get; }
    public ReactiveCollection<CategoryDisplayModel> CategoryPanelList { get; }
    public ObservableCollection<TemplateDisplayModel> TemplateList
    {
        get;
        private set;
    }
    public ReactiveProperty<TemplateDisplayModel?> SelectedTemplate { get; set; }
    /// <summary>
    /// Receives the category display name and the index of its first template in TemplateList, or
    /// null and -1 for the all entry and the blank-label panel entry.
    /// </summary>
    public Action<string?, int>? CategorySelected { get; set; }
    
    private readonly CompositeDisposable _disposables = [];
    
    private readonly IWindowService _windowService;
    private readonly IWin32Service _win32Service;
    private readonly IEventAggregator _eventAggregator;
    private readonly ITemplateDataProvider _templateProvider;
    private readonly IDirectoryPathService _directoryPathService;
    private readonly IApplicationInfoService _applicationInfoService;
    
    private CancellationTokenSource? _cts;
    
    public Market Market;

#endregion

    public TemplateViewModel(IDirectoryPathService directoryPathService, IWindowService windowService, IWin32Service win32Service, 
                            ITemplateDataProvider templateProvider,IEventAggregator eventAggregator, IApplicationInfoService applicationInfoService)
    {
        _directoryPathService = directoryPathService;
        _windowService = windowService;
        _win32Service = win32Service;
        _eventAggregator = eventAggregator;
        _templateProvider = templateProvider;
        _applicationInfoService = applicationInfoService;
        
        CategoryList_ClickCommand = new DelegateCommand<object>(CategoryList_Click);
        CategoryPanel_ClickCommand = new DelegateCommand<object>(CategoryPanel_Click);
        OpenTemplateCommand = new DelegateCommand(OpenTemplate);
        OpenBuiltInTemplateCommand = new DelegateCommand<object?>(OpenBuiltInTemplate);
        OpenFileCommand = new DelegateCommand(ShowFileOpen);
        CreateCommand = new DelegateCommand(ExecuteCreate);
        CancelCommand = new DelegateCommand(CancelClick);

        CategoryNameList = _templateProvider.CategoryNameList;
        CategoryPanelList = _templateProvider.CategoryPanelList;
        TemplateList = _templateProvider.TemplateList;
        SelectedTemplate = new ReactiveProperty<TemplateDisplayModel?>().AddTo(_disposables);
    }

    private void CategoryList_Click(object? parameter)
    {
        var item = parameter as CategoryDisplayModel;
        if (item == null) return;

        item.IsSelected = true;
        
        if (item.DisplayName.Equals(CategoryNameList[0].DisplayName)) //Click on the "All category"
        {
            // Choosing all clears the current template, so Create would then start a blank label.
            SelectedTemplate.Value = null;
            CategorySelected?.Invoke(null, -1);
            return;
        }
        
        var indexOfFirstTemplateInCategory = GetIndexOfFirstTemplate(item.DisplayName);
        CategorySelected?.Invoke(item.DisplayName, indexOfFirstTemplateInCategory);
    }

    private void CategoryPanel_Click(object? parameter)
    {
        var name = parameter as string;
        if (name == null) return;
        var indexOfFirstTemplateInCategory = -1;

        // The first panel entry stands for a new blank label rather than a category, so it starts
        // one and reports null with -1.
        if (name.Equals(CategoryPanelList[0].DisplayName))
        {
            name = null;
            CreateNewLabel();
        }
        else
        {
            indexOfFirstTemplateInCategory = GetIndexOfFirstTemplate(name);
        }

        CategorySelected?.Invoke(name, indexOfFirstTemplateInCategory);
    }

    private int GetIndexOfFirstTemplate(string categoryDisplayName)
    {
        // Header entries are skipped so the index points at a real template of that category;
        // OpenBuiltInTemplate treats a negative result as no match.
        return TemplateList.FindIndex(x => x is not TemplateHeaderDisplayModel && x.CategoryDisplayName.Equals(categoryDisplayName));
    }

    private void ShowFileOpen()
    {
        // The three filter parts are joined with the bar separator the file dialog filter syntax
        // expects, and the callback publishes the chosen file as an Other load.
        var filter = Resource.DlgOpenLbxFilterAll + "|" +
                         Resource.DlgOpenLbxFilter + "|" +
                         Resource.DlgOpenLbxFilter2;
            _win32Service.OpenFileDialog(Resource.DlgOpenLbxTitle, filter,
                         filename => { _eventAggregator.GetEvent<PubSubEvent<LoadFileModel>>()
                .Publish(new LoadFileModel(LoadFileType.Other, filename)); });
    }

    private void ExecuteCreate()
    {
        if (SelectedTemplate.Value == null)
        {
            CreateNewLabel();
        }
        else
        {
            OpenTemplate();
            //Should go to the Editor Window                
        }
    }

    private void CreateNewLabel()
    {
        _eventAggregator.GetEvent<PubSubEvent<LoadFileModel>>()
            .Publish(new LoadFileModel(LoadFileType.New, string.Empty));
    }
    
    private void OpenBuiltInTemplate(object? parameter)
    {
        var name = parameter as string;
        if (name == null) return;
        var indexOfFirstTemplateInCategory = -1;

        if (name.Equals(CategoryPanelList[0].DisplayName))
        {
            CreateNewLabel();
            return;
        }
        else
        {
            indexOfFirstTemplateInCategory = GetIndexOfFirstTemplate(name);
        }
        // A category with no template, like one without a built-in file below, falls back to a
        // blank label.
        if (indexOfFirstTemplateInCategory < 0)
        {
            CreateNewLabel();
            return;
        }
        // The built-in file is looked up by the CategoryName of the first template, not by the
        // display name that was clicked.
        var sourceFile = TemplateResourceUtil.GetCIVBuiltInTemplateFilePath(TemplateList[indexOfFirstTemplateInCategory].CategoryName);
        if (string.IsNullOrEmpty(sourceFile))
        {
            CreateNewLabel();
            return;
        }

        // The file is copied into the shared template temp folder and the copy's path is published
        // as a New load, so the editor opens the copy.
        var tempFile = FileUtil.CopyToFolder(sourceFile,
                       _directoryPathService.GetSharedTempDirPath(SharedDirType.Template));
        
        _eventAggregator.GetEvent<PubSubEvent<LoadFileModel>>().Publish(new LoadFileModel(LoadFileType.New, tempFile));
    }

    private void OpenTemplate()
    {
        if (SelectedTemplate.Value == null) return;
        // As with built-in templates, the LBX file is copied to the temp folder; the Template load
        // also carries the category and content IDs.
        var tempFile = FileUtil.CopyToFolder(SelectedTemplate.Value.ContentDisplayModel.LbxFilePath,
                       _directoryPathService.GetSharedTempDirPath(SharedDirType.Template));
        _eventAggregator.GetEvent<PubSubEvent<LoadFileModel>>()
                    .Publish(new LoadFileModel(LoadFileType.Template, tempFile, SelectedTemplate.Value.CategoryId,SelectedTemplate.Value.ContentDisplayModel.ContentID));
        // The selection is cleared after publishing, so a later Create starts a blank label unless
        // a template is picked again.
        SelectedTemplate.Value = null;
    }
    
    private void CancelClick()
    {
        _windowService.CloseHomeWindow();
    }

    public void Destroy()
    {
        _disposables.Dispose();
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // The previous token is cancelled and its source disposed before a new one is made, so
        // only the newest token is handed to the provider.
        _cts?.Cancel();
        _cts?.Dispose();
        _cts = new CancellationTokenSource();
        
        // An EU market uses TZe when the latest printer model is a TD or RJ model and DK
        // otherwise; for example, EU with any other printer gives DK, and every non-EU market gets
        // All.
        var paperType = Market == Market.EU ?
            (PrinterUtil.IsTDOrRJPrinter(_applicationInfoService.GetLatestPrinterModelName()) ? PaperType.TZe : PaperType.DK)
                : PaperType.All;
        _templateProvider.UpdateEscloudDataAsync(Market, paperType, _cts.Token);
    }
    /// <summary>
    /// Returning true lets the region reuse this instance on later navigations.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }
}
