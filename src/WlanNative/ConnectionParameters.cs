using System;
using System.Runtime.InteropServices;
using WlanNetworkTypes;

namespace WlanNative
{
    /// <summary>
    /// What WlanConnect connects to; ConnectionMode 0 connects with the profile that Profile names.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ConnectionParameters
    {
        public uint ConnectionMode;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string Profile;

        public IntPtr Ssid;
        public IntPtr DesiredBssidList;
        public Dot11BssType BssType;
        public uint Flags;
    }
}
