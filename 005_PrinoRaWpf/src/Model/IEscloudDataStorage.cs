/*
 * Contract for storing downloaded data keyed by language, content type, paper type and market.
 * Load also takes a default language and reports in loadedLangId which language it read.
 */
using LibEscloud;

namespace PrinoRa.Wpf.Model;

public interface IEscloudDataStorage
{
    bool Save(EscloudData escloudData, LangId langId, ContentType contentType, PaperType paperType, Market market);

    EscloudData Load(LangId langId, LangId defaultLangId, ContentType contentType, PaperType paperType, Market market, out LangId loadedLangId);

    string GetStorageDirPath(LangId langId, ContentType contentType, PaperType paperType, Market market);
}
