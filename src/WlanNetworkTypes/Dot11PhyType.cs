/*
 * Numbers the physical layer types one after another, from Unknown at 0 to Vht at 8.
 */
namespace WlanNetworkTypes
{
    public enum Dot11PhyType
    {
        Unknown = 0,
        Fhss = 1,
        Dsss = 2,
        IrBaseband = 3,
        Ofdm = 4,
        HrDsss = 5,
        Erp = 6,
        Ht = 7,
        Vht = 8
    }
}
