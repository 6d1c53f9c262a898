/*
 * Declares the Netapi32 entry points for adding, deleting and listing shares, and for freeing the
 * buffer that the listing returns.
 */
using System;
using System.Runtime.InteropServices;
using ShareInterop;

namespace NetShareApis
{
	/// <summary>
	/// The Netapi32 share functions, with wide strings.
	/// </summary>
	public static class NetShareApi
	{
		[DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
		public static extern uint NetShareAdd(string serverName, int level, ref ShareInfoBuffer buffer, out uint parmErr);

		[DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
		public static extern uint NetShareDel(string serverName, string netName, int reserved);

		/// <summary>
		/// The buffer it hands back belongs to the caller and must be released with
		/// NetApiBufferFree.
		/// </summary>
		[DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
		public static extern uint NetShareEnum(string serverName, int level, out IntPtr buffer, int prefMaxLen, out int entriesRead, out int totalEntries, out int resumeHandle);

		[DllImport("Netapi32.dll")]
		public static extern uint NetApiBufferFree(IntPtr buffer);
	}
}
