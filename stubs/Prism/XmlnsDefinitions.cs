// Stand-in for Prism 8 (not served by the package registry): the XAML namespace
// http://prismlibrary.com/ over the namespaces that XAML uses.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.DryIoc")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Services.Dialogs")]
[assembly: XmlnsPrefix("http://prismlibrary.com/", "prism")]
