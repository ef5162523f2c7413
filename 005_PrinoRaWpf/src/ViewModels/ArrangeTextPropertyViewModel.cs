/*
 * Property panel view model for arrange-text objects; it reports that object type and a fixed
 * header, and passes false to its base constructor.
 */
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.ViewModels;

public class ArrangeTextPropertyViewModel : ObjectPropertyViewModel
{
    public override string Header => "ArrangeText";
    public override PtObjectType ObjectType => PtObjectType.ArrangeText;

    public ArrangeTextPropertyViewModel() : base(false)
    {
    }
}
