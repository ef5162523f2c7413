/*
 * Code-behind for a user control that only loads its markup-defined layout.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views;
public partial class ObjectNameTemplateHelpView : UserControl {
	public ObjectNameTemplateHelpView() {
		InitializeComponent();
	}
}
