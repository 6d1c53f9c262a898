/*
 * Mirrors one entry of the list from WlanApi.WlanGetAvailableNetworkList, with sequential UTF-16
 * layout so Marshal.PtrToStructure can copy it out of the service-allocated block.
 */
using System;
using System.Runtime.InteropServices;

using System.Security.Principal;
using Microsoft.Win32;
using System.Windows.Forms;

using System.Net.NetworkInformation;

namespace WlanNetworkTypes
{
    /// <summary>
    /// Contains information about an available wireless network.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct AvailableNetwork
    {
        /// <summary>
        /// Inlined as 256 UTF-16 characters, 512 bytes, rather than a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string ProfileName;

        public ShareNameInfos.ShareNameInfo Ssid;
        public Dot11BssType BssType;

        public UInt32 NumberOfBssids;
        public bool IsConnectable;

        public UInt32 NotConnectableReason;
        public UInt32 NumberOfPhyTypes;

        /// <summary>
        /// A fixed array of 8; only the first NumberOfPhyTypes entries are meaningful.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public Dot11PhyType[] PhyTypes;

        public bool MorePhyTypes;
        public UInt32 SignalQuality;
        public bool SecurityEnabled;
        public ShareHeader DefaultAuthAlgorithm;
        public Dot11CipherAlgorithm DefaultCipherAlgorithm;
        public UInt32 Flags;
        public UInt32 Reserved;
    }
}
