/*
 * Builds the text of a license dialog from every embedded resource whose name ends in ".license",
 * in any letter case. Each resource adds a title line and its contents, with a separator line
 * between entries, and the OK command closes the dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Prism.Commands;
using Prism.Mvvm;
using Reactive.Bindings;
using PrinoRa.Wpf.Properties.Resx;
using Prism.Events;
using Prism.Services.Dialogs;

namespace PrinoRa.Wpf.ViewModels
{
    public class LicenseViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// Placed before each entry except the first, so it only ever appears between two licenses.
        /// </summary>
        private const string Separator = "======================================================================";

        public string Title => Resource.DlgLicenseTitle;

        public event Action<IDialogResult> RequestClose;

        public ReactiveProperty<string> LicensesContent { get; }
        public DelegateCommand OKCommand { get; }

        public LicenseViewModel()
        {

            LicensesContent = new ReactiveProperty<string>(GetLicensesContent());
            // Closes the dialog by raising RequestClose with a null result.
            OKCommand = new DelegateCommand(() => RequestClose.Invoke(null));
        }

        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }

        private string GetLicensesContent()
        {
            var licensesContent = "";

            var assembly = Assembly.GetExecutingAssembly();
            var resourceNames = assembly.GetManifestResourceNames()
                .Where(x => Path.GetExtension(x).ToLowerInvariant() == ".license").ToList();

            for (int i = 0; i < resourceNames.Count; i++)
            {
                var stream = assembly.GetManifestResourceStream(resourceNames[i]);
                if (stream != null)
                {
                    using (var sr = new StreamReader(stream))
                    {
                        var licenseContent = sr.ReadToEnd();
                        // The title is whatever follows the last "License." in the resource name,
                        // for example "X.License.Foo.license" gives "Foo"; a name without that
                        // marker is kept whole.
                        var licenseName = Path.GetFileNameWithoutExtension(resourceNames[i])
                            .Split("License.", StringSplitOptions.None)[^1];

                        // The text is still empty only before the first entry, so this check
                        // leaves out a separator above it.
                        if (!string.IsNullOrEmpty(licensesContent))
                        {
                            licensesContent += $"{Separator}\n";
                        }

                        licensesContent += $"{licenseName}\n{licenseContent}\n\n";
                    }
                }
            }

            return licensesContent;
        }
    }
}
