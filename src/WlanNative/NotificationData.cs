using System;
using System.Runtime.InteropServices;

namespace WlanNative
{
    /// <summary>
    /// One notification: its source, its code, the interface it concerns and its data.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NotificationData
    {
        public NotificationSource NotificationSource;
        public int NotificationCode;
        public Guid InterfaceGuid;
        public int DataSize;
        public IntPtr Data;
    }
}
