/*
 * Backs a dialog that lists default-setting items for one object type and, on OK, writes them into
 * the saved option defaults. OnDialogOpened takes the object type and the items to show. OK
 * applies the items to the default set or sets matching that type, saves the option model,
 * publishes the updated DefaultSettings through the event aggregator and closes with OK. Cancel
 * closes without changing or saving anything.
 */
using System;
using System.Windows;
using LibLbx;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Models;
using static PrinoRa.Wpf.Models.DefaultSettings;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace PrinoRa.Wpf.ViewModels;

public class SetAsDefaultViewModel : BindableBase, IDialogAware
{
    /// <summary>
    /// Stays at the enum's default until an "ObjectType" parameter arrives. OK depends on it to
    /// pick the targets.
    /// </summary>
    private ObjectType _objectType;

    private DefaultSettingItem[]? _settingItems;
    public DefaultSettingItem[]? SettingItems 
    {
        get => _settingItems;
        private set => SetProperty(ref _settingItems, value);
    }
    
    public event Action<IDialogResult>? RequestClose;
    
    public DelegateCommand OkCommand { get; }
    public DelegateCommand CancelCommand { get; }

    public string Title => "";
    
    public Visibility AsteriskNoteVisibility 
    { 
        get
        {
            // The asterisk note appears only for text objects whose items include a free-position
            // item. It is recomputed when the dialog opens, because the getter has no backing
            // change notification of its own.
            if (_objectType == ObjectType.Text && TextObjectDefaultSetting.ContainsFreePositionItem(SettingItems))
                return Visibility.Visible;
            return Visibility.Collapsed;
        }
    }
    
    public SetAsDefaultViewModel(
        OptionModel optionModel,
        IApplicationInfoService applicationInfoService,
        IEventAggregator eventAggregator)
    {
        OkCommand = new DelegateCommand(() =>
        {
            var settings = optionModel.OptionData.DefaultSettings;
            // A date-time object updates two default sets; rectangles and rectangle polygons (the
            // shape tab's objects) share the shape defaults.
            DefaultSettingBase[] applyTargets = _objectType switch
            {
                ObjectType.Rect or ObjectType.Poly =>
                    [settings.ShapeObject],
                ObjectType.DateTime =>
                    [settings.DateTimeObject, settings.DateTimeTextObject],
                ObjectType.Text =>
                    [settings.TextObject],
                _ => throw new InvalidOperationException()
            };

            // Each target receives the same item array. An object type outside the four listed
            // throws before anything is applied or saved.
            foreach (var target in applyTargets)
                target.Apply(SettingItems!);

            // Saving comes before publishing, so listeners receive settings that have already been
            // saved.
            OptionOperator.SaveOptionModel(optionModel, applicationInfoService);
            eventAggregator.GetEvent<PubSubEvent<DefaultSettings>>().Publish(settings);
            // The dialog closes only after the apply, save and publish steps have all completed.
            RequestClose.Invoke(new DialogResult(ButtonResult.OK));
        });
        CancelCommand = new DelegateCommand(() =>
        {
            RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
        });
    }

    public bool CanCloseDialog() => true;
    
    public void OnDialogClosed()
    {
        // Clears the items through the field, so no change notification is raised.
        _settingItems = null;
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        if (parameters.ContainsKey("ObjectType"))
            _objectType = parameters.GetValue<ObjectType>("ObjectType");

        if (parameters.ContainsKey("SettingItems"))
            SettingItems = parameters.GetValue<DefaultSettingItem[]>("SettingItems");
                
        // Raised after both parameters are read, because the note's visibility depends on both the
        // object type and the items.
        RaisePropertyChanged(nameof(AsteriskNoteVisibility));
    }
}
