/*
 * Numbers the cipher algorithms; the values skip 3 and jump to 0x100.
 */
namespace WlanNetworkTypes
{
    public enum Dot11CipherAlgorithm
    {
        None = 0,
        Wep40 = 1,
        Tkip = 2,
        Ccmp = 4,
        Wep104 = 5,
        UseGroup = 0x100,
        Wep = 0x101
    }
}
