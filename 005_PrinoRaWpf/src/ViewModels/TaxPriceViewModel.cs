/*
 * Backs the Prism dialog for tax price settings. OnDialogOpened reads the object handler, LBX file
 * path and job name from the dialog parameters and builds a TaxPriceProperty model from them. It
 * exposes the model's option lists, plus reactive properties kept in two-way sync with the model's
 * selections, tax rate and enable flags. The model then restores earlier settings and the view is
 * told to rebind. Create asks the model to build a custom command and closes, while any close
 * first checks the model's edited flag and may ask the user to confirm.
 */
using LbxViewBase.Wpf.Models;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using Prism.Commands;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;


namespace PrinoRa.Wpf.ViewModels;

public class TaxPriceViewModel : BindableBase, IDialogAware
{

#region Definition of local variables

    /// <summary>
    /// Both are set only in OnDialogOpened, so the commands and CanCloseDialog rely on the dialog
    /// having been opened first.
    /// </summary>
    private ILbxObjectHandler _lbxObjectHandler;
    private TaxPriceProperty _taxPriceProperty;
    /// <summary>
    /// Holds the synchronized reactive properties; disposing it in OnDialogClosed ends their link
    /// to the model.
    /// </summary>
    private readonly CompositeDisposable _disposables = [];
    private readonly ILbxFactoryService _lbxFactoryService;
    private readonly IApplicationInfoService _applicationInfoService;
    private readonly IWindowService _windowService;
    private readonly OptionModel _optionModel;

#endregion

#region Definition of application parameters

    // Application title
    public string Title => Resource.DlgTaxSettingsTitle;

    /// <summary>
    /// These bindable members stay null until OnDialogOpened. The lists are the model's own
    /// collections, and each Selected...Index value is a position in the matching list.
    /// </summary>
    public ObservableCollectionExtended<ObjectPreviewData> ReferenceObjectList { get; set; }
    public ReactiveProperty<ObjectPreviewData> SelectedReferenceObject { get; set; }
    public ObservableCollection<LocalizedEnum<CalculationMethod>> CalculationMethodList { get; set; }
    public ReactiveProperty<int> SelectedCalculationIndex { get; set; }
    public ObservableCollection<LocalizedEnum<RoundingMethod>> RoundingMethodList { get; set; }
    public ReactiveProperty<int> SelectedRoundingMethodIndex { get; set; }
    public ObservableCollection<LocalizedEnum<RoundingPrecision>> RoundingPrecisionList { get; set; }
    public ReactiveProperty<int> SelectedRoundingPrecisionIndex { get; set; }
    public ReactiveProperty<bool> IsChangeTaxRate { get; set; }
    public ReactiveProperty<bool> IsCreateEnable { get; set; }
    public ReactiveProperty<uint> TaxRate { get; set; }
    public DelegateCommand CancelCommand { get; }
    public DelegateCommand CreateCommand { get; }

#endregion    
    public TaxPriceViewModel(ILbxFactoryService lbxFactoryService,IWindowService windowService,
                        IApplicationInfoService applicationInfoService, OptionModel optionModel)
    {
        _lbxFactoryService = lbxFactoryService;
        _windowService = windowService;
        _applicationInfoService = applicationInfoService;
        _optionModel = optionModel;

        CancelCommand = new DelegateCommand(() =>
        {
            RequestClose(new DialogResult(ButtonResult.Cancel));
        });

        // IsEdited is cleared before closing so that CanCloseDialog lets the close through without
        // the discard question.
        CreateCommand = new DelegateCommand(() =>
        {
            _taxPriceProperty.CreateCustomCommand();
            _windowService.ShowCreateCustomCommandSuccessDialog();
            _taxPriceProperty.IsEdited = false;
            RequestClose(null);
        });
    }

    public bool CanCloseDialog()
    {
        // Returns true when nothing was edited; otherwise closing only goes ahead if the user
        // answers OK to the cancel question.
        return !_taxPriceProperty.IsEdited || _windowService.ShowSimpleQuestionDialog(Resource.DlgTaxSettingsCancelMessage)==ButtonResult.OK;
    }

    public void OnDialogClosed() => _disposables.Dispose();

    public void OnDialogOpened(IDialogParameters parameters)
    {
        // Start initialization
        _lbxObjectHandler = parameters.GetValue<ILbxObjectHandler>("lbxObjectHandler");
        var currentLbxFilePath=parameters.GetValue<string>("currentLbxfilePath");
        var jobName = parameters.GetValue<string>("jobName");
        _taxPriceProperty = new TaxPriceProperty(_lbxObjectHandler, _lbxFactoryService, _applicationInfoService, currentLbxFilePath, jobName);
        
        ReferenceObjectList = _taxPriceProperty.ReferenceObjectList;
        SelectedReferenceObject = _taxPriceProperty.ToReactivePropertyAsSynchronized(x => x.SelectedReferenceObject).AddTo(_disposables);
        CalculationMethodList = _taxPriceProperty.CalculationMethodList;
        SelectedCalculationIndex = _taxPriceProperty.ToReactivePropertyAsSynchronized(x=>x.SelectedCalculationIndex).AddTo(_disposables);
        RoundingMethodList = _taxPriceProperty.RoundingMethodList;
        SelectedRoundingMethodIndex = _taxPriceProperty.ToReactivePropertyAsSynchronized(x => x.SelectedRoundingMethodIndex).AddTo(_disposables);
        RoundingPrecisionList = _taxPriceProperty.RoundingPrecisionList;
        SelectedRoundingPrecisionIndex = _taxPriceProperty.ToReactivePropertyAsSynchronized(x => x.SelectedRoundingPrecisionIndex).AddTo(_disposables);
        TaxRate = _taxPriceProperty.ToReactivePropertyAsSynchronized(x => x.TaxRate).AddTo(_disposables);
        IsCreateEnable = _taxPriceProperty.ToReactivePropertyAsSynchronized(x=>x.IsCreateEnable).AddTo(_disposables);
        IsChangeTaxRate = _taxPriceProperty.ToReactivePropertyAsSynchronized(x => x.IsChangeTaxRate).AddTo(_disposables);
        
        // Runs after the synchronized properties exist, so values it changes on the model can
        // reach them.
        _taxPriceProperty.RestoreSettingsFromScript();
        
        // A null property name tells bindings that every property changed, since the bound
        // properties were all replaced after the view attached.
        RaisePropertyChanged(null);
    }
    
    /// <summary>
    /// Raised by the commands: Create passes null and Cancel passes a Cancel result.
    /// </summary>
    public event Action<IDialogResult>? RequestClose;
}
