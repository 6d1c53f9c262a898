/*
 * Shares each folder argument and prints the share list and which folders are shared. It then
 * drives the WLAN API through one handle: it sets the hosted network's SSID and key, starts the
 * network, reads the settings back, lists networks in range on the first adapter, stops the
 * network and closes the handle. Finally it unshares what was shared. Status codes and reasons are
 * printed, not acted on.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using HostedNetworks;
using NetworkShares;
using ShareNameInfos;
using WlanCommon;
using WlanNative;
using WlanNetworkTypes;

// Shares the folders given and runs the hosted network with the SSID and key given, then undoes both.
internal static class Program
{
    private static int Main(string[] args)
    {
        // Needs an SSID, a key and at least one folder; otherwise it prints usage and exits with
        // 1.
        if (args.Length < 3)
        {
            Console.WriteLine("usage: Example.exe SSID KEY FOLDER...");
            return 1;
        }
        var manager = new ShareManager();
        var shared = new List<string>();
        // Folders start at index 2. A folder that throws is reported and skipped, so shared holds
        // only the names CreateShare returned, and those are what DeleteShares undoes later.
        for (int i = 2; i < args.Length; i++)
        {
            try
            {
                shared.Add(manager.CreateShare(args[i]));
                Console.WriteLine($"shared {args[i]} as {shared[shared.Count - 1]}");
            }
            catch (Exception e)
            {
                Console.WriteLine($"not shared {args[i]}: {e.Message}");
            }
        }
        ListShares(manager);
        for (int i = 2; i < args.Length; i++)
        {
            Console.WriteLine($"{args[i]} is shared: {manager.ValidatePath(args[i])}");
        }

        IntPtr handle = IntPtr.Zero, list = IntPtr.Zero;
        Console.WriteLine($"open handle: {WlanApi.WlanOpenHandle(2, IntPtr.Zero, out uint version, ref handle)}");
        var settings = new CountedKey { Key = new ShareNameInfo { Ssid = new byte[32] }, Count = 8 };
        // GetBytes returns the number of bytes written, which becomes SsidLength, and the rest of
        // the 32-byte array stays zero; an SSID over 32 UTF-8 bytes does not fit and GetBytes
        // throws.
        settings.Key.SsidLength = (uint)Encoding.UTF8.GetBytes(args[0], 0, args[0].Length, settings.Key.Ssid, 0);
        // 40 bytes is the 36-byte ShareNameInfo (a four-byte length plus 32 bytes) and the
        // four-byte count.
        IntPtr data = Marshal.AllocHGlobal(40);
        Marshal.StructureToPtr(settings, data, false);
        Console.WriteLine($"set SSID: {WlanApi.WlanHostedNetworkSetProperty(handle, HostedNetworkOpcode.ConnectionSettings, 40, data, out HostedNetworkReason reason, IntPtr.Zero)} {reason}");
        // The length is the key's character count plus one for the terminator: "password123" gives
        // 12.
        Console.WriteLine($"set key: {WlanApi.WlanHostedNetworkSetSecondaryKey(handle, (uint)args[1].Length + 1, args[1], true, false, out reason, IntPtr.Zero)} {reason}");
        Console.WriteLine($"start: {WlanApi.WlanHostedNetworkStartUsing(handle, out reason, IntPtr.Zero)} {reason}");
        Console.WriteLine($"state: {State(handle)}");
        // data now points at a buffer the API allocated, so the struct is copied out before
        // WlanFreeMemory releases it.
        WlanApi.WlanHostedNetworkQueryProperty(handle, HostedNetworkOpcode.ConnectionSettings, out uint size, out data, out HostedNetworkData source, IntPtr.Zero);
        settings = (CountedKey)Marshal.PtrToStructure(data, typeof(CountedKey));
        WlanApi.WlanFreeMemory(data);
        Console.WriteLine($"SSID: {Text(settings.Key)}, at most {settings.Count} peers");

        WlanApi.WlanEnumInterfaces(handle, IntPtr.Zero, ref list);
        // Offset 8 skips the list's four-byte item count and four-byte index and lands on the
        // first interface's GUID, so only the first adapter is used.
        Guid adapter = (Guid)Marshal.PtrToStructure(list + 8, typeof(Guid));
        WlanApi.WlanFreeMemory(list);
        WlanApi.WlanGetAvailableNetworkList(handle, ref adapter, 0, IntPtr.Zero, ref list);
        // The entry count is the list's first four bytes; entry i sits at list + 8 + i × entry
        // size.
        for (int i = 0; i < Marshal.ReadInt32(list); i++)
        {
            var network = (AvailableNetwork)Marshal.PtrToStructure(list + 8 + i * Marshal.SizeOf(typeof(AvailableNetwork)), typeof(AvailableNetwork));
            Console.WriteLine($"in range: {Text(network.Ssid)}, signal {network.SignalQuality}");
        }
        WlanApi.WlanFreeMemory(list);
        Console.WriteLine($"stop: {WlanApi.WlanHostedNetworkStopUsing(handle, out reason, IntPtr.Zero)} {reason}");
        Console.WriteLine($"state: {State(handle)}");
        Console.WriteLine($"close handle: {WlanApi.WlanCloseHandle(handle, IntPtr.Zero)}");

        manager.DeleteShares(shared);
        Console.WriteLine($"unshared {string.Join(", ", shared)}");
        ListShares(manager);
        return 0;
    }

    private static void ListShares(ShareManager manager)
    {
        Console.WriteLine("shares:");
        foreach (var share in manager.GetShares())
        {
            Console.WriteLine($"  {share.Name} -> {share.Path}");
        }
    }

    /// <summary>
    /// Decodes only SsidLength bytes, which leaves out the zero padding.
    /// </summary>
    private static string Text(ShareNameInfo ssid) => Encoding.UTF8.GetString(ssid.Ssid, 0, (int)ssid.SsidLength);

    private static string State(IntPtr handle)
    {
        WlanApi.WlanHostedNetworkQueryStatus(handle, out IntPtr status, IntPtr.Zero);
        // The status buffer begins with the state as a four-byte integer, which the array maps by
        // position: 0 unavailable, 1 idle, 2 active.
        int state = Marshal.ReadInt32(status);
        WlanApi.WlanFreeMemory(status);
        return new[] { "unavailable", "idle", "active" }[state];
    }
}
