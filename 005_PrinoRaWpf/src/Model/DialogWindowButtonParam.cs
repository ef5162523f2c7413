/*
 * Describes one dialog button: its caption, the Prism ButtonResult it reports, and how it looks
 * and behaves. A primary button takes the primary style and is the default button. A button whose
 * name equals the localized cancel text becomes the cancel button.
 */
using PrinoRa.Wpf.Utils;
using PrinoRa.Wpf.Properties.Resx;
using Prism.Services.Dialogs;
using System.Windows;
namespace PrinoRa.Wpf.Model;

public class DialogWindowButtonParam
{
    public DialogWindowButtonParam(string name, ButtonResult result, bool primaryButton = false)
    {
        Name = name;
        Result = result;
        Style = (primaryButton ?
                    ResourceUtil.GetApplicationResource("PrimaryButtonStyle")
                    : ResourceUtil.GetApplicationResource("ButtonStyle")) as Style;
        IsDefault = primaryButton;
        IsCancel = name == Resource.MsgCancel;
    }

    public string Name { get; }

    public ButtonResult Result { get; }

    public Style Style { get; }

    public bool IsDefault { get; }

    public bool IsCancel { get; }
}
