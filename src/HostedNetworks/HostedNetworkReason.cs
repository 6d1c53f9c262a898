/*
 * Names the reason codes that the hosted network calls return through their out parameter, so
 * Program can print a reason by name.
 */
namespace HostedNetworks
{
    /// <summary>
    /// Why a hosted network call failed or its state changed.
    /// </summary>
    public enum HostedNetworkReason
    {
        /// <summary>
        /// No values are given, so each member's number is its position: Success is 0 and
        /// ElevationRequired is 5. Reordering or inserting members changes what every code read
        /// back means.
        /// </summary>
        Success,
        Unspecified,
        BadParameters,
        ServiceShuttingDown,
        InsufficientResources,
        ElevationRequired,
        ReadOnly,
        PersistenceFailed,
        CryptError,
        Impersonation,
        StopBeforeStart,
        InterfaceAvailable,
        InterfaceUnavailable,
        MiniportStopped,
        MiniportStarted,
        IncompatibleConnectionStarted,
        IncompatibleConnectionStopped,
        UserAction,
        ClientAbort,
        ApStartFailed,
        PeerArrived,
        PeerDeparted,
        PeerTimeout,
        GpDenied,
        ServiceUnavailable,
        DeviceChange,
        PropertiesChange,
        VirtualStationBlockingUse,
        ServiceAvailableOnVirtualStation
    }
}
