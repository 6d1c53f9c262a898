/*
 * Runs WlanApi against the first wireless adapter. Each test gets its own instance, so the
 * constructor opens a fresh version-2 handle and reads the first interface's GUID, and Dispose
 * closes the handle. The list field is reused as the out buffer for every list and query call. The
 * reason field receives the reason that SetProfile reports, which the last test turns into text.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using HostedNetworks;
using ShareNameInfos;
using WlanCommon;
using WlanNative;
using WlanNetworkTypes;
using Xunit;

namespace VirtualRouter.Tests
{
    // One class, so these tests never run in parallel with each other on the shared adapter.
    public class WlanApiTests : IDisposable
    {
        /// <summary>
        /// list is overwritten by each query and reason by each SetProfile, so neither keeps a
        /// value from one call to the next.
        /// </summary>
        private IntPtr handle, list;
        private Guid adapter;
        private uint reason;

        public WlanApiTests()
        {
            WlanApi.WlanOpenHandle(2, IntPtr.Zero, out uint version, ref handle);
            WlanApi.WlanEnumInterfaces(handle, IntPtr.Zero, ref list);
            // Offset 8 skips the item count and index of the interface list and lands on the first
            // GUID.
            adapter = (Guid)Marshal.PtrToStructure(list + 8, typeof(Guid));
            WlanApi.WlanFreeMemory(list);
            // Sets the two networks that the available-network test expects to read back: Home and
            // Cafe, with Cafe's 35 checked as its signal quality.
            Environment.SetEnvironmentVariable("WLAN_NETWORKS", "Home:80;Cafe:35");
        }

        public void Dispose() => WlanApi.WlanCloseHandle(handle, IntPtr.Zero);

        /// <summary>
        /// Builds a minimal profile holding only the profile name and one SSID name; true
        /// overwrites a profile of the same name, and any reason for refusal lands in reason.
        /// </summary>
        private uint SetProfile(string name, string ssid) =>
            WlanApi.WlanSetProfile(handle, ref adapter, 0, $"<WLANProfile><name>{name}</name><SSID><name>{ssid}</name></SSID></WLANProfile>", null, true, IntPtr.Zero, ref reason);

        private static string Text(ShareNameInfo ssid) => Encoding.UTF8.GetString(ssid.Ssid, 0, (int)ssid.SsidLength);

        [Fact]
        public void AClosedHandleIsRefused()
        {
            IntPtr other = IntPtr.Zero;
            // Opening reports status 0 and the negotiated version 2. Closing once gives 0, and
            // closing the same handle again gives 6, the invalid-handle code.
            Assert.Equal(0u, WlanApi.WlanOpenHandle(2, IntPtr.Zero, out uint version, ref other));
            Assert.Equal(2u, version);
            Assert.Equal(0u, WlanApi.WlanCloseHandle(other, IntPtr.Zero));
            Assert.Equal(6u, WlanApi.WlanCloseHandle(other, IntPtr.Zero));
        }

        [Fact]
        public void TheHostedNetworkKeepsItsSettingsAndKeyAndStartsAndStops()
        {
            // PadRight fills "TestAP" to 32 zero-padded ASCII bytes to match the fixed 32-byte
            // array, and SsidLength 6 limits what Text decodes.
            var settings = new CountedKey { Key = new ShareNameInfo { SsidLength = 6, Ssid = Encoding.UTF8.GetBytes("TestAP".PadRight(32, '\0')) }, Count = 5 };
            // 40 bytes is the 36-byte ShareNameInfo plus the four-byte count.
            IntPtr data = Marshal.AllocHGlobal(40);
            Marshal.StructureToPtr(settings, data, false);
            WlanApi.WlanHostedNetworkInitSettings(handle, out HostedNetworkReason why, IntPtr.Zero);
            WlanApi.WlanHostedNetworkSetProperty(handle, HostedNetworkOpcode.ConnectionSettings, 40, data, out why, IntPtr.Zero);
            // 12 is the 11 characters of "password123" plus the terminator; true marks it a
            // passphrase and false leaves it not persistent.
            WlanApi.WlanHostedNetworkSetSecondaryKey(handle, 12, "password123", true, false, out why, IntPtr.Zero);

            // data is reassigned to an API-allocated buffer, so the settings are copied out before
            // being checked.
            WlanApi.WlanHostedNetworkQueryProperty(handle, HostedNetworkOpcode.ConnectionSettings, out uint size, out data, out HostedNetworkData source, IntPtr.Zero);
            settings = (CountedKey)Marshal.PtrToStructure(data, typeof(CountedKey));
            Assert.Equal("TestAP", Text(settings.Key));
            Assert.Equal(5u, settings.Count);
            WlanApi.WlanHostedNetworkQuerySecondaryKey(handle, out uint length, out string key, out bool passphrase, out bool persistent, out why, IntPtr.Zero);
            Assert.Equal("password123", key);

            WlanApi.WlanHostedNetworkStartUsing(handle, out why, IntPtr.Zero);
            WlanApi.WlanHostedNetworkQueryStatus(handle, out data, IntPtr.Zero);
            // The status begins with the state: 2 (active) after starting and 1 (idle) after
            // stopping, the same table Program.State uses.
            Assert.Equal(2, Marshal.ReadInt32(data));
            WlanApi.WlanHostedNetworkStopUsing(handle, out why, IntPtr.Zero);
            WlanApi.WlanHostedNetworkQueryStatus(handle, out data, IntPtr.Zero);
            Assert.Equal(1, Marshal.ReadInt32(data));
        }

        [Fact]
        public void TheNetworksInRangeAndTheInterfaceSettingsAreRead()
        {
            WlanApi.WlanGetAvailableNetworkList(handle, ref adapter, 0, IntPtr.Zero, ref list);
            Assert.Equal(2, Marshal.ReadInt32(list));
            // Reads the second entry: the 8-byte header plus one entry size.
            var cafe = (AvailableNetwork)Marshal.PtrToStructure(list + 8 + Marshal.SizeOf(typeof(AvailableNetwork)), typeof(AvailableNetwork));
            Assert.Equal("Cafe", Text(cafe.Ssid));
            Assert.Equal(35u, cafe.SignalQuality);

            // A four-byte zero written and then read back through QueryInterface turns background
            // scanning off.
            IntPtr off = Marshal.AllocHGlobal(4);
            Marshal.WriteInt32(off, 0);
            WlanApi.WlanSetInterface(handle, ref adapter, WlanOpcode.BackgroundScanEnabled, 4, off, IntPtr.Zero);
            Assert.Equal(0, QueryInterface(WlanOpcode.BackgroundScanEnabled));
        }

        private int QueryInterface(WlanOpcode opcode)
        {
            // Returns the first four bytes of the buffer the query fills, which suits the
            // four-byte properties these tests read.
            WlanApi.WlanQueryInterface(handle, ref adapter, opcode, IntPtr.Zero, out uint size, ref list, IntPtr.Zero);
            return Marshal.ReadInt32(list);
        }

        [Fact]
        public void ProfilesAreStoredReadOrderedAndDeleted()
        {
            SetProfile("first", "Home");
            SetProfile("second", "Cafe");
            string xml = null;
            uint flags = 0, access = 0;
            WlanApi.WlanGetProfile(handle, ref adapter, "second", IntPtr.Zero, ref xml, ref flags, ref access);
            Assert.Contains("<name>Cafe</name>", xml);

            // Moving "second" to position 0 puts it first. SetProfileList then imposes the array's
            // order, with 2 as its length.
            WlanApi.WlanSetProfilePosition(handle, ref adapter, "second", 0, IntPtr.Zero);
            Assert.Equal("second,first", ProfileNames());
            WlanApi.WlanSetProfileList(handle, ref adapter, 2, new[] { "first", "second" }, IntPtr.Zero);
            Assert.Equal("first,second", ProfileNames());

            WlanApi.WlanDeleteProfile(handle, ref adapter, "first", IntPtr.Zero);
            WlanApi.WlanDeleteProfile(handle, ref adapter, "second", IntPtr.Zero);
            // With a count of 0 the array is empty and Join returns "".
            Assert.Equal("", ProfileNames());
        }

        private string ProfileNames()
        {
            WlanApi.WlanGetProfileList(handle, ref adapter, IntPtr.Zero, ref list);
            var names = new string[Marshal.ReadInt32(list)];
            for (int i = 0; i < names.Length; i++)
            {
                // Each profile entry is 516 bytes: a 256-character wide name (512 bytes) and a
                // four-byte flags field. Entry 1 starts at list + 8 + 516 and is read up to its
                // null.
                names[i] = Marshal.PtrToStringUni(list + 8 + i * 516);
            }
            return string.Join(",", names);
        }

        [Fact]
        public void ConnectAndDisconnectChangeTheInterfaceState()
        {
            SetProfile("home", "Home");
            // ConnectionMode is left at 0, so the profile named "home" is used.
            var parameters = new ConnectionParameters { Profile = "home", BssType = Dot11BssType.Infrastructure };

            Assert.Equal(0u, WlanApi.WlanConnect(handle, ref adapter, ref parameters, IntPtr.Zero));
            // InterfaceState is 1 (connected) after connecting and 4 (disconnected) after
            // disconnecting.
            Assert.Equal(1, QueryInterface(WlanOpcode.InterfaceState));
            WlanApi.WlanDisconnect(handle, ref adapter, IntPtr.Zero);
            Assert.Equal(4, QueryInterface(WlanOpcode.InterfaceState));
            WlanApi.WlanDeleteProfile(handle, ref adapter, "home", IntPtr.Zero);
        }

        [Fact]
        public void TheCallbackIsToldOfAScan()
        {
            NotificationData received = default(NotificationData);
            // The delegate is held in a local, and GC.KeepAlive at the end keeps it from being
            // collected while native code may still call it.
            WlanApi.NotificationCallback callback = (ref NotificationData data, IntPtr context) => received = data;
            WlanApi.WlanRegisterNotification(handle, NotificationSource.Acm, true, callback, IntPtr.Zero, IntPtr.Zero, out NotificationSource previous);

            WlanApi.WlanScan(handle, ref adapter, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);

            Assert.Equal(NotificationSource.Acm, received.NotificationSource);
            // Code 7 is the ACM scan-complete notification, for the same adapter that was scanned.
            Assert.Equal(7, received.NotificationCode);
            Assert.Equal(adapter, received.InterfaceGuid);
            GC.KeepAlive(callback);
        }

        [Fact]
        public void AReasonCodeIsPutIntoWords()
        {
            // An empty profile name makes SetProfile fail and leave a reason code in reason; 256
            // matches the StringBuilder's capacity.
            SetProfile("", "Home");
            var text = new StringBuilder(256);

            WlanApi.WlanReasonCodeToString(reason, 256, text, IntPtr.Zero);

            Assert.Equal("The profile is not valid against the profile schema.", text.ToString());
        }
    }
}
