/*
 * Dialog view model that shows object name templates grouped by object type. The constructor
 * fetches all templates from the service once. It keeps only the text, barcode and date-time
 * groups, in that fixed order, each labeled with a localized toolbar string. CloseCommand asks
 * Prism's dialog service to close the dialog by raising RequestClose with a null result.
 */
using System.Collections.Generic;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace PrinoRa.Wpf.ViewModels;

public class ObjectNameTemplateGroup
{
    public ObjectNameTemplateGroup(string typeName, IReadOnlyList<ObjectNameTemplate> templates)
    {
        TypeName = typeName;
        Templates = templates;
    }

    public string TypeName { get; }
    public IReadOnlyList<ObjectNameTemplate> Templates { get; }
}

public class ObjectNameTemplateHelpViewModel : BindableBase, IDialogAware
{
    public string Title => Resource.MBarHlp;
    public IReadOnlyList<ObjectNameTemplateGroup> Groups { get; }
    public DelegateCommand CloseCommand { get; }

    public event System.Action<IDialogResult>? RequestClose;

    public ObjectNameTemplateHelpViewModel(
        IObjectNameTemplateService objectNameTemplateService)
    {
        Groups = BuildGroups(objectNameTemplateService.GetAllTemplates());
        CloseCommand = new DelegateCommand(() => RequestClose?.Invoke(null!));
    }

    /// <summary>
    /// Types missing from the dictionary, or with an empty template list, get no group, so the
    /// dialog may show fewer than three groups, or none.
    /// </summary>
    private static IReadOnlyList<ObjectNameTemplateGroup> BuildGroups(
        IReadOnlyDictionary<PtObjectType, IReadOnlyList<ObjectNameTemplate>> allTemplates)
    {
        (PtObjectType type, string localizedName)[] targets =
        [
            (PtObjectType.Text, Resource.ELblToolBarTxt),
            (PtObjectType.Barcode, Resource.ELblToolBarBrcd),
            (PtObjectType.DateTime, Resource.ELblToolBarDT)
        ];
        var result = new List<ObjectNameTemplateGroup>();
        foreach (var (type, localizedName) in targets)
        {
            if (allTemplates.TryGetValue(type, out var templates) && templates.Count > 0)
            {
                result.Add(new ObjectNameTemplateGroup(localizedName, templates));
            }
        }
        return result;
    }

    /// <summary>
    /// Closing is never blocked, and opening or closing the dialog needs no further handling.
    /// </summary>
    public bool CanCloseDialog() => true;
    public void OnDialogClosed() { }
    public void OnDialogOpened(IDialogParameters parameters) { }
}
