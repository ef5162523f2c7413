/*
 * Placeholder tab for an empty selection, which ObjectSettingViewModel shows only when the type
 * list is empty. Its header comes from a resource string and its object type is _Unknown.
 */
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Drawing.Printing;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Media.Media3D;

namespace PrinoRa.Wpf.ViewModels
{
    public class UnselectedViewModel : ObjectPropertyViewModel
    {
        public override string Header => Resource.ELblObjPnlUnsltedNoneSelected;

        public override PtObjectType ObjectType => PtObjectType._Unknown;

        public UnselectedViewModel()
            : base(true)
        {
        }
    }
}
