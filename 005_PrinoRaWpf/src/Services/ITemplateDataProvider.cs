/*
 * Supplies template data for binding: reactive collections for category names and category panels,
 * plus an observable template list. A void update method takes a market, a paper type and a
 * cancellation token.
 */
using LibEscloud;
using PrinoRa.Wpf.Model.DisplayModel;
using Reactive.Bindings;
using System.Collections.ObjectModel;

namespace PrinoRa.Wpf.Services;

public interface ITemplateDataProvider
{
    ReactiveCollection<CategoryDisplayModel> CategoryNameList { get; }

    ReactiveCollection<CategoryDisplayModel> CategoryPanelList { get; }

    ObservableCollection<TemplateDisplayModel> TemplateList { get; }

    void UpdateEscloudDataAsync(Market market, PaperType paperType, CancellationToken ct);
}
