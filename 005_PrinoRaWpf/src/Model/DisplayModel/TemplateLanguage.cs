/*
 * Immutable pairing of a language's display name with its LangId value.
 */
namespace PrinoRa.Wpf.Model.DisplayModel
{
    public class TemplateLanguage
    {
        public string Name { get; }
        public LibEscloud.LangId LangId { get; }

        public TemplateLanguage(string name, LibEscloud.LangId langId)
        {
            Name = name;
            LangId = langId;
        }
    }
}
