/*
 * Numbers the interface properties that are passed as opcodes. The tests write
 * BackgroundScanEnabled and read it and InterfaceState back as four-byte integers.
 */
namespace WlanNative
{
    /// <summary>
    /// The interface properties that WlanQueryInterface and WlanSetInterface read and write.
    /// </summary>
    public enum WlanOpcode
    {
        AutoconfEnabled = 1,
        BackgroundScanEnabled = 2,
        MediaStreamingMode = 3,
        RadioState = 4,
        BssType = 5,
        InterfaceState = 6,
        CurrentConnection = 7,
        ChannelNumber = 8,
        SupportedInfrastructureAuthCipherPairs = 9,
        SupportedAdhocAuthCipherPairs = 10,
        SupportedCountryOrRegionStringList = 11,
        CurrentOperationMode = 12,
        SupportedSafeMode = 13,
        CertifiedSafeMode = 14,
        HostedNetworkCapable = 15,
        ManagementFrameProtectionCapable = 16,
        /// <summary>
        /// Statistics and Rssi lie in a separate range from 0x10000101, away from the consecutive
        /// values 1 to 16.
        /// </summary>
        Statistics = 0x10000101,
        Rssi = 0x10000102
    }
}
