/*
 * Declares P/Invoke signatures for the Native Wifi API in Wlanapi.dll, covering client sessions,
 * interface queries, scans, profiles, connections, notifications and the hosted network. The order
 * is WlanOpenHandle first, then calls taking its clientHandle, then WlanCloseHandle. Buffers the
 * service hands back through pointer parameters are released with WlanFreeMemory, while buffers
 * passed in stay the caller's. Every function except WlanFreeMemory returns a Win32 error code,
 * zero meaning success.
 */
using System;
using System.Runtime.InteropServices;

using System.Security.Principal;
using Microsoft.Win32;
using System.Windows.Forms;

using System.Security.Cryptography;
using System.Security.AccessControl;


namespace WlanNative
{
    /// <summary>
    /// Library names appear as "Wlanapi" and "Wlanapi.dll"; the runtime appends the missing
    /// extension, so both bind to the same library.
    /// </summary>
    public static class WlanApi
    {
        /// <summary>
        /// Success only means the request was accepted; the connection outcome arrives later
        /// through the callback registered with WlanRegisterNotification.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = true)]
        public static extern UInt32 WlanConnect
          ([In] IntPtr clientHandle,
          [In] ref Guid interfaceGuid,
          [In] ref ConnectionParameters connectionParameters,
          [In] IntPtr reserved);

        //WlanCloseHandle
        //reserved must be NULL
        [DllImport("Wlanapi", SetLastError = false)]
        public static extern UInt32 WlanCloseHandle
          ([In] IntPtr clientHandle,
           IntPtr reserved);

        /// <summary>
        /// Profile names are case-sensitive and are marshalled as UTF-16 because of
        /// CharSet.Unicode.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern UInt32 WlanDeleteProfile
                      (IntPtr clientHandle,
                       ref Guid interfaceGuid,
                       string profileName,
                       IntPtr reserved);

        /// <summary>
        /// interfaceGuid names the adapter, as listed by WlanEnumInterfaces, whose connection is
        /// dropped.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = true)]
        public static extern uint WlanDisconnect
                      (IntPtr clientHandle,
                      ref Guid interfaceGuid,
                      IntPtr reserved);

        //WlanEnumInterfaces
        //pReserved must be NULL
        [DllImport("Wlanapi", SetLastError = false)]
        public static extern UInt32 WlanEnumInterfaces
                      ([In] IntPtr clientHandle,
                       IntPtr pReserved,
                       ref IntPtr ppInterfaceList);

        //WlanFreeMemory
        //pMemory must be non-NULL
        [DllImport("Wlanapi", SetLastError = false)]
        public static extern void WlanFreeMemory
                      ([In] IntPtr pMemory);

        /// <summary>
        /// availableNetworkList receives a service-allocated block of a two-DWORD header followed
        /// by AvailableNetwork entries, so entry n starts at offset 8 + n *
        /// Marshal.SizeOf(typeof(AvailableNetwork)); free it with WlanFreeMemory.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = true)]
        public static extern UInt32 WlanGetAvailableNetworkList
                      (IntPtr clientHandle,
                       ref Guid interfaceGuid,
                       uint flags,
                       IntPtr reserved,
                       ref IntPtr availableNetworkList);

        /// <summary>
        /// flags is both input and output, and grantedAccess reports the caller's rights to the
        /// profile.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern UInt32 WlanGetProfile
                      (IntPtr clientHandle,
                       ref Guid interfaceGuid,
                       string profileName,
                       IntPtr reserved,
                       ref string profileXml,
                       ref UInt32 flags,
                       ref UInt32 grantedAccess);

        /// <summary>
        /// profileList receives a count header plus entries in preference order, freed with
        /// WlanFreeMemory.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = true)]
        public static extern UInt32 WlanGetProfileList
                      (IntPtr clientHandle,
                       ref Guid interfaceGuid,
                       IntPtr reserved,
                       ref IntPtr profileList);

        /// <summary>
        /// Starts the hosted network without tying it to this handle, so it keeps running after the
        /// handle closes until WlanHostedNetworkForceStop; reason explains a failure.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = false)]
        public static extern UInt32 WlanHostedNetworkForceStart
              (IntPtr clientHandle,
              out HostedNetworks.HostedNetworkReason reason, IntPtr reserved);

        /// <summary>
        /// Stops the hosted network regardless of which handles started it.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = false)]
        public static extern UInt32 WlanHostedNetworkForceStop
              (IntPtr clientHandle,
              out HostedNetworks.HostedNetworkReason reason, IntPtr reserved);

        /// <summary>
        /// Creates hosted-network settings if none exist yet, before properties are set or the
        /// network started.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = false)]
        public static extern UInt32 WlanHostedNetworkInitSettings
              (IntPtr clientHandle,
              out HostedNetworks.HostedNetworkReason reason, IntPtr reserved);

        /// <summary>
        /// data points to native memory of dataSize bytes laid out as the opcode says; it is not
        /// owned by the managed side.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = false)]
        public static extern UInt32 WlanHostedNetworkQueryProperty
              (IntPtr clientHandle,
              HostedNetworkOpcode opCode, out uint dataSize, out IntPtr data,
              out HostedNetworkData valueType, IntPtr reserved);

        /// <summary>
        /// keyLength counts the key including its terminating null, and isPassphrase tells a
        /// passphrase from a raw key.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = false)]
        public static extern UInt32 WlanHostedNetworkQuerySecondaryKey
              (IntPtr clientHandle,
              out uint keyLength,
              [MarshalAs(UnmanagedType.LPStr)]
              out string key, out bool isPassphrase, out bool persistent,
              out HostedNetworks.HostedNetworkReason reason, IntPtr reserved);

        /// <summary>
        /// status receives a native pointer to the status data.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = false)]
        public static extern UInt32 WlanHostedNetworkQueryStatus
                      (IntPtr clientHandle,
                       out IntPtr status,
                       IntPtr reserved);

        [DllImport("Wlanapi.dll", SetLastError = false)]
        public static extern UInt32 WlanHostedNetworkRefreshSecuritySettings
              (IntPtr clientHandle,
              out HostedNetworks.HostedNetworkReason reason, IntPtr reserved);

        /// <summary>
        /// data must point to dataSize bytes laid out as the chosen opcode expects.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = false)]
        public static extern UInt32 WlanHostedNetworkSetProperty
              (IntPtr clientHandle,
              HostedNetworkOpcode opCode,
              uint dataSize, IntPtr data,
              out HostedNetworks.HostedNetworkReason reason, IntPtr reserved);

        /// <summary>
        /// The key is passed as an ANSI string; isPassphrase and persistent are marshalled as
        /// four-byte Win32 BOOL values.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = false)]
        public static extern UInt32 WlanHostedNetworkSetSecondaryKey
              (IntPtr clientHandle,
              uint keyLength,
              [In]
              [MarshalAs(UnmanagedType.LPStr)]
              string key,
              bool isPassphrase, bool persistent,
              out HostedNetworks.HostedNetworkReason reason, IntPtr reserved);

        /// <summary>
        /// Starts the hosted network for this handle; it runs while any handle still uses it, so
        /// each successful call is matched by WlanHostedNetworkStopUsing or closing the handle.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = false)]
        public static extern UInt32 WlanHostedNetworkStartUsing
              (IntPtr clientHandle,
              out HostedNetworks.HostedNetworkReason reason, IntPtr reserved);

        /// <summary>
        /// Drops this handle's use; the network stops only when no handle still uses it.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = false)]
        public static extern UInt32 WlanHostedNetworkStopUsing
              (IntPtr clientHandle,
              out HostedNetworks.HostedNetworkReason reason, IntPtr reserved);

        /// <summary>
        /// negotiatedVersion reports the version the service grants, and clientHandle receives the
        /// handle every other method here takes.
        /// </summary>
        [DllImport("Wlanapi", SetLastError = false)]
        public static extern UInt32 WlanOpenHandle
                      (UInt32 clientVersion,
                       IntPtr pReserved,
                       out UInt32 negotiatedVersion,
                       ref IntPtr clientHandle);

        /// <summary>
        /// dataAddress receives a service-allocated buffer of dataSize bytes laid out per opCode,
        /// freed with WlanFreeMemory; valueType may be IntPtr.Zero. WlanSetInterface takes the same
        /// opcodes, with dataBuf holding dataSize bytes, for instance four for a BOOL setting.
        /// </summary>
        [DllImport("Wlanapi", SetLastError = false)]
        public static extern UInt32 WlanQueryInterface
                      ([In] IntPtr clientHandle,
                       [In] ref Guid interfaceGuid,
                       WlanOpcode opCode,
                       IntPtr pReserved,
                       out UInt32 dataSize,
                       ref IntPtr dataAddress,
                       IntPtr valueType);

        /// <summary>
        /// reasonStringSizeInChars must not exceed the StringBuilder capacity, so a
        /// StringBuilder(1024) is passed with 1024.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern UInt32 WlanReasonCodeToString
                      (UInt32 reasonCode,
                       UInt32 reasonStringSizeInChars,
                       System.Text.StringBuilder pReasonStringBuffer,
                       IntPtr pReserved);

        /// <summary>
        /// The delegate must stay referenced while registered; if the garbage collector reclaims
        /// it, native code calls freed memory. Callbacks run on a service thread, not the caller's.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = false)]
        public static extern UInt32 WlanRegisterNotification
                      (IntPtr clientHandle,
                       NotificationSource
                       notifSource,
                       bool ignoreDuplicate,
                       WlanApi.NotificationCallback funcCallback,
                       IntPtr callbackContext,
                       IntPtr reserved,
                       out NotificationSource prevNotifSource);
        /// <summary>
        /// context is the callbackContext given at registration, returned unchanged.
        /// </summary>
        public delegate void NotificationCallback
                      (ref NotificationData notificationData,
                       IntPtr context);

        /// <summary>
        /// IntPtr.Zero for ssid and ieData scans all networks; the call returns before the scan
        /// finishes, so results are read after the scan-complete notification.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = true)]
        public static extern UInt32 WlanScan
                      (IntPtr clientHandle,
                       ref Guid interfaceGuid,
                       IntPtr ssid,
                       IntPtr ieData,
                       IntPtr reserved);

        //WlanSetInterface
        //clientHandle is mandatory
        //interfaceGuid is mandatory
        //dataSize is mandatory and must be non-zero
        //pReserved must be NULL
        [DllImport("Wlanapi.dll", SetLastError = false)]
        public static extern UInt32 WlanSetInterface
                      (IntPtr clientHandle,
                       ref Guid interfaceGuid,
                       WlanOpcode opCode,
                       UInt32 dataSize,
                       IntPtr dataBuf,
                       IntPtr pReserved);

        /// <summary>
        /// allUserProfileSecurity may be null for default security, and reasonCode receives a code
        /// WlanReasonCodeToString can describe when the XML is rejected.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern UInt32 WlanSetProfile
                      (IntPtr clientHandle,
                       ref Guid interfaceGuid,
                       UInt32 flags,
                       string profileXml,
                       string allUserProfileSecurity,
                       bool overwrite,
                       IntPtr reserved,
                       ref UInt32 reasonCode);

        /// <summary>
        /// plistStrings is marshalled as UTF-16 string pointers; itemCount equals its length, for
        /// example 3 for three names.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern UInt32 WlanSetProfileList
                      (IntPtr clientHandle,
                       ref Guid interfaceGuid,
                       UInt32 itemCount,
                       string[] plistStrings,
                       IntPtr pReserved);

        /// <summary>
        /// Position 0 makes the profile the first one tried.
        /// </summary>
        [DllImport("Wlanapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern UInt32 WlanSetProfilePosition
                      (IntPtr clientHandle,
                       ref Guid interfaceGuid,
                       string profileName,
                       UInt32 position,
                       IntPtr reserved);
    }
}
