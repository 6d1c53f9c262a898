using System.Runtime.InteropServices;

namespace ShareNameInfos
{
    /// <summary>
    /// An SSID: its length in bytes and up to 32 bytes of it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ShareNameInfo
    {
        public uint SsidLength;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] Ssid;
    }
}
