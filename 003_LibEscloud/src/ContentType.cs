/*
 * Content kind; the member name goes verbatim into the contentType query value.
 */
namespace LibEscloud
{
    public enum ContentType
    {
        AirLabelPrintTemplate,
        CableLabelTemplate,
        DesignAndPrintTemplate,
        LabelCollection,
        Template,
    }
}
