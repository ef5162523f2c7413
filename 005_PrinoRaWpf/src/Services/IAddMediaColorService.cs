/*
 * Contract for storing and reading label color combinations for each printer model name and media
 * ID.
 */
using PrinoRa.Wpf.Model.DisplayModel;

namespace PrinoRa.Wpf.Services;

public interface IAddMediaColorService
{
    bool AddOrChangeMediaColorInfo(string modelName, int newMediaId, AddMediaColorCombination info);

    List<LabelColorCombination> GetMediaColorFromFile(string modelName, int mediaId);
}
