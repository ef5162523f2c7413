/*
 * Immutable search condition for the category list; each enum is sent by its member name, and
 * DefaultLangId fills the defaultLangId query value beside LangId.
 */
namespace LibEscloud
{
    public class GetCategoryListArgs
    {
        public ContentType ContentType { get; }
        public LangId LangId { get; }
        public LangId DefaultLangId { get; }
        public PaperType PaperType { get; }
        /// <summary>
        /// Sent with "PT_" turned into "PT-", so PT_CIV goes out as market=PT-CIV.
        /// </summary>
        public Market Market { get; }
        public ServerType ServerType { get; }
        public AccessMode AccessMode { get; }

        public GetCategoryListArgs(ContentType contentType, LangId langId, LangId defaultLangId, PaperType paperType, Market market, ServerType serverType, AccessMode accessMode = LibEscloud.AccessMode.Normal)
        {
            ContentType = contentType;
            LangId = langId;
            DefaultLangId = defaultLangId;
            PaperType = paperType;
            Market = market;
            ServerType = serverType;
            AccessMode = accessMode;
        }
    }
}
