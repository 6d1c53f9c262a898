/*
 * Bit flags that can be combined; All sets every one of the low sixteen bits.
 */
using System;

namespace WlanNative
{
    [Flags]
    public enum NotificationSource : uint
    {
        None = 0,
        OneX = 0x4,
        Acm = 0x8,
        Msm = 0x10,
        Security = 0x20,
        Ihv = 0x40,
        HostedNetwork = 0x80,
        All = 0xFFFF
    }
}
