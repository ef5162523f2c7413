/*
 * Drives the extended-property panel of the selected object: locks, name, out-of-bounds transfer,
 * thousand separator and name templates. The constructor creates and owns a
 * PtObjectExtendedProperty and listens for printer messages. OnNavigatedTo then connects that
 * model to the object handler and undo manager and creates the two-way bindings. A change of the
 * selected object reloads the name templates for its type. Printer messages for this view model's
 * handler update whether custom commands are supported.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using LbxViewBase.Wpf.Models;
using LibLbx;
using Prism.Commands;
using Prism.Events;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels;

public class ExtendedPropertyViewModel : ObjectPropertyViewModel
{
  private readonly PtObjectExtendedProperty _extendedProperty;
  private readonly IObjectNameTemplateService _objectNameTemplateService;
  private readonly IWindowService _windowService;
  private MergeFieldProperty? _mergeFieldProperty;
  public override string Header => Resource.ELblObjPnlExtendedProperty;
  public override PtObjectType ObjectType => PtObjectType._Unknown;
  public ReactiveProperty<bool> IsLockEditEnabled { get; private set; }
  public ReactiveProperty<bool> IsLockEditChecked { get; private set; }
  public ReactiveProperty<bool> IsLockMoveChecked { get; private set; }
  public ReactiveProperty<string> ObjectName { get; set; }
  public ReactiveProperty<bool> IsAllowOutOfBoundsTransfer { get; private set; }
  public ReactiveProperty<bool> IsCustomCommandSupported { get; }
  public ReactiveProperty<bool> IsThousandSeparatorEnabled { get; private set; }
  public ReactiveProperty<bool> IsThousandSeparatorChecked { get; private set; }
  public ObservableCollection<LocalizedEnum<SeparatorCharactersId>> SeparatorCharactersList { get; private set; }
  public ReactiveProperty<LocalizedEnum<SeparatorCharactersId>> SelectedSeparatorCharacters { get; private set; }
  public ObservableCollectionExtended<ObjectNameTemplate> ObjectNameTemplates { get; } = new();
  public ReactiveProperty<bool> IsObjectNameTemplateAvailable { get; }
  public ReactiveProperty<string> ObjectNameTemplateDescription { get; }
  public ReadOnlyReactiveProperty<bool> HasObjectNameTemplateDescription { get; }
  public DelegateCommand ShowHelpCommand { get; }

  public ExtendedPropertyViewModel(IEventAggregator eventAggregator, IObjectNameTemplateService objectNameTemplateService, IWindowService windowService) : base(false)
  {
    _objectNameTemplateService = objectNameTemplateService;
    _windowService = windowService;

    // Added to _disposables, so it is disposed together with this view model.
    _extendedProperty = new PtObjectExtendedProperty().AddTo(_disposables);
    IsCustomCommandSupported = new ReactiveProperty<bool>().AddTo(_disposables);
    IsObjectNameTemplateAvailable = new ReactiveProperty<bool>(false, mode: ReactivePropertyMode.Default).AddTo(_disposables);
    ObjectNameTemplateDescription = new ReactiveProperty<string>(string.Empty, mode: ReactivePropertyMode.Default).AddTo(_disposables);
    // True only while the description is non-empty.
    HasObjectNameTemplateDescription = ObjectNameTemplateDescription.Select(static description => !string.IsNullOrEmpty(description)).ToReadOnlyReactiveProperty(false, mode: ReactivePropertyMode.Default).AddTo(_disposables);
    ShowHelpCommand = new DelegateCommand(() => _windowService.ShowObjectNameTemplateHelpDialog());

    eventAggregator.GetEvent<PubSubEvent<(PrinterInfo printerInfo, ILbxObjectHandler? objectHandler)>>()
      .Subscribe(args =>
      {
        var (printerInfo, objectHandler) = args;
        // A message for a different handler returns early. A null handler makes the expression
        // false, so such a message still applies here.
        if (!objectHandler?.Equals(_lbxObjectHandler) ?? false)
          return;
        IsCustomCommandSupported.Value =
          PrinterUtil.IsCustomCommandSupportedPrinter(printerInfo.Model);
      }).AddTo(_disposables);
  }

  public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
  {
    base.OnNavigatedTo(navigationContext);
    _mergeFieldProperty = navigationContext.Parameters["MergeFieldProperty"] as MergeFieldProperty;
    // Connects the model to selection changes of this panel's object handler.
    _extendedProperty.SubscribeSelectedObjectChanged(_lbxObjectHandler);
    if (navigationContext.Parameters["UndoManager"] is IUndoManager undoManager)
      _extendedProperty.SetUndoManager(undoManager);
    _extendedProperty.SelectedObjectActuallyChanged += OnSelectedObjectActuallyChanged;
    // The disposable detaches the handler when _disposables is disposed.
    _disposables.Add(System.Reactive.Disposables.Disposable.Create(UnsubscribeSelectedObjectActuallyChanged));

    // One-way: the enabled states come only from the model.
    IsLockEditEnabled = _extendedProperty.ObserveProperty(x => x.IsLockEditEnabled).ToReactiveProperty().AddTo(_disposables);
    IsLockEditChecked = _extendedProperty.ToReactivePropertyAsSynchronized(x => x.IsLockEditChecked).AddTo(_disposables);
    IsLockMoveChecked = _extendedProperty.ToReactivePropertyAsSynchronized(x => x.IsLockMoveChecked).AddTo(_disposables);
    ObjectName = _extendedProperty.ToReactivePropertyAsSynchronized(x => x.ObjectName).AddTo(_disposables);
    IsAllowOutOfBoundsTransfer = _extendedProperty.ToReactivePropertyAsSynchronized(x => x.IsAllowOutOfBoundsTransfer).AddTo(_disposables);
    IsThousandSeparatorEnabled = _extendedProperty.ObserveProperty(x => x.IsThousandSeparatorEnabled).ToReactiveProperty().AddTo(_disposables);
    IsThousandSeparatorChecked = _extendedProperty.ToReactivePropertyAsSynchronized(x => x.IsThousandSeparatorChecked).AddTo(_disposables);
    SeparatorCharactersList = _extendedProperty.SeparatorCharactersList;
    SelectedSeparatorCharacters = _extendedProperty.ToReactivePropertyAsSynchronized(x => x.SelectedSeparatorCharacters).AddTo(_disposables);
    // Each toggle returns focus to the label; a lock change also changes whether merge fields can be edited.
    IsLockEditChecked.Skip(1).Subscribe(FocusViewOnChanged).AddTo(_disposables);
    // A lock change asks the merge-field panel to update, so it requires the "MergeFieldProperty"
    // parameter.
    IsLockEditChecked.Skip(1).Subscribe(UpdateMergeFieldProperties).AddTo(_disposables);
    IsLockMoveChecked.Skip(1).Subscribe(FocusViewOnChanged).AddTo(_disposables);
    IsAllowOutOfBoundsTransfer.Skip(1).Subscribe(FocusViewOnChanged).AddTo(_disposables);
    IsThousandSeparatorChecked.Skip(1).Subscribe(FocusViewOnChanged).AddTo(_disposables);
    // Sets the initial state from the current model name; later printer messages can overwrite it.
    IsCustomCommandSupported.Value = PrinterUtil.IsCustomCommandSupportedPrinter(_lbxObjectHandler.Lbx.CurrentModelName);
    // A null name notifies every property, so the view binds to the properties created above.
    RaisePropertyChanged(null);
  }

  /// <summary>
  /// A null template does nothing. Otherwise the template's description is shown and its object
  /// name is written through the synchronized ObjectName.
  /// </summary>
  public void ApplyObjectNameTemplate(ObjectNameTemplate? template)
  {
    if (template is null)
      return;

    ObjectNameTemplateDescription.Value = template.Description ?? string.Empty;
    ObjectName.Value = template.ObjectName;
  }

  private void OnSelectedObjectActuallyChanged(object? sender, EventArgs e)
  {
    RefreshObjectNameTemplates();
  }

  /// <summary>
  /// Replaces the templates with those for the current object type and sets availability from their
  /// count. The description is cleared because it belonged to a template for the previous object.
  /// </summary>
  private void RefreshObjectNameTemplates()
  {
    var templates = _objectNameTemplateService.GetTemplates(_extendedProperty.CurrentObjectType);

    ObjectNameTemplates.ClearAndAddRange(templates);
    IsObjectNameTemplateAvailable.Value = templates.Count > 0;
    ObjectNameTemplateDescription.Value = string.Empty;
  }

  private void FocusViewOnChanged(bool value) => FocusView();
  private void UpdateMergeFieldProperties(bool value) => _mergeFieldProperty!.UpdateProperties();
  private void UnsubscribeSelectedObjectActuallyChanged() => _extendedProperty.SelectedObjectActuallyChanged -= OnSelectedObjectActuallyChanged;
}
