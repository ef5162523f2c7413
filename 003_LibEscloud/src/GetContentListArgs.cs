/*
 * Immutable search condition for the contents of one category; the generator formats each value
 * into the contentList query, and AccessMode defaults to Normal, which adds no flag.
 */
namespace LibEscloud
{
    public class GetContentListArgs
    {
        /// <summary>
        /// A null id makes URI generation throw, so the service returns null.
        /// </summary>
        public string CategoryId { get; }
        public ContentType ContentType { get; }
        public LangId LangId { get; }
        public PaperType PaperType { get; }
        public Market Market { get; }
        public ServerType ServerType { get; }
        public AccessMode AccessMode { get; }

        public GetContentListArgs(string categoryId, ContentType contentType, LangId langId, PaperType paperType, Market market, ServerType serverType, AccessMode accessMode = LibEscloud.AccessMode.Normal)
        {
            CategoryId = categoryId;
            ContentType = contentType;
            LangId = langId;
            PaperType = paperType;
            Market = market;
            ServerType = serverType;
            AccessMode = accessMode;
        }
    }
}
