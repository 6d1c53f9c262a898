/*
 * Numbers the BSS types from 1 to 3; ConnectionParameters carries one.
 */
namespace WlanNetworkTypes
{
    public enum Dot11BssType
    {
        Infrastructure = 1,
        Independent = 2,
        Any = 3
    }
}
