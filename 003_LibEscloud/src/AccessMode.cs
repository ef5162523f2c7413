/*
 * Chooses which flag, if any, request addresses carry: none, limited or test.
 */
namespace LibEscloud
{
    public enum AccessMode
    {
        Normal,
        Limited,
        Test
    }
}
