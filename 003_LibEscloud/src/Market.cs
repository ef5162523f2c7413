/*
 * Market filter, sent by member name as the market value with "PT_" written as "PT-".
 */
namespace LibEscloud
{
    public enum Market
    {
        PT_HomeOffice,
        PT_CIV,
        Solution,
        EU,
    }
}
