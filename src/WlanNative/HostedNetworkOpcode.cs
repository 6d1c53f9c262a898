/*
 * Names the hosted network properties that the set and query calls take.
 */
namespace WlanNative
{
    public enum HostedNetworkOpcode
    {
        ConnectionSettings,
        SecuritySettings,
        StationProfile,
        Enable
    }
}
