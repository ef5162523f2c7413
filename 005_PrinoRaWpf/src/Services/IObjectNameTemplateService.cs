/*
 * Contract returning object-name templates, either for one PtObjectType or for all types in a
 * read-only dictionary.
 */
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.Services;

public interface IObjectNameTemplateService
{
    IReadOnlyList<ObjectNameTemplate> GetTemplates(PtObjectType objectType);

    IReadOnlyDictionary<PtObjectType, IReadOnlyList<ObjectNameTemplate>> GetAllTemplates();
}
