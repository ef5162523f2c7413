/*
 * Paper filter; the member name goes verbatim into the paperType query value.
 */
namespace LibEscloud
{
    public enum PaperType
    {
        Label,
        Paper,
        RdRoll,
        Roll,
        Stamp,
        All,
        DK,
        TZe,
        Lam,
        TD,
        Ttp,
    }
}
