/*
 * Contract for an object-property tab view model: header text, reactive visibility and selection
 * flags, and Prism teardown through IDestructible.
 */
using Prism.Navigation;
using Reactive.Bindings;

namespace PrinoRa.Wpf.ViewModels;

/// <summary>
/// 選択したオブジェクトによって開くオブジェクトのプロパティ画面のVMを実装する
/// </summary>
public interface IObjectPropertyViewModel : IDestructible
{
    string Header { get; }

    ReactiveProperty<bool> TabItemIsVisible { get; }

    ReactiveProperty<bool> TabItemIsSelected { get; }
}
