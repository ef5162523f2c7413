using System;
using System.Reactive.Disposables;
using Prism.Mvvm;
using Prism.Navigation;
using PrinoRa.Wpf.Services;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels;
public class SplashScreenViewModel : BindableBase, IDestructible
{
    public ReactiveProperty<string> VersionText { get; }

    public string CopyrightText { get; }

    private readonly CompositeDisposable _disposables = [];
    public SplashScreenViewModel(IAssemblyInfoService assemblyInfoService)
    {
        VersionText = new ReactiveProperty<string>()
            .AddTo(_disposables);

        var version = assemblyInfoService.AssemblyVersion;
        // For example, an assembly version of 6.0.1 shows as "Version 6.0.1".
        VersionText.Value = "Version " + version;
        CopyrightText = assemblyInfoService.AssemblyCopyright;
    }

    /// <summary>
    /// Releases the version property when Prism destroys the view model.
    /// </summary>
    public void Destroy()
    {
        _disposables.Dispose();
    }
}
