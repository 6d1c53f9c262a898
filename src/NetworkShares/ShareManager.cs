/*
 * Creates, deletes and lists Windows network shares by calling NetShareAdd, NetShareDel and
 * NetShareEnum at info level 502. Data passes through the ShareInfoBuffer struct. The only shared
 * state is the shared event delegate. The constructor seeds it with an empty delegate so that
 * CreateShare and DeleteShare can invoke it directly after each successful change. CreateShare
 * calls ValidatePath, which calls GetShares, to refuse a path that is already shared.
 */
using NetworkShares;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using ShareInterop;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using NetErrors;
using NetShareApis;

namespace NetworkShares
{
	public class ShareManager
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private EventHandler shared;

		[SpecialName]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddShared(EventHandler handler)
		{
			// Lock-free subscribe: the swap happens only if the field still holds the value that
			// was read, and otherwise the loop retries with the newer value.
			EventHandler eventHandler = shared;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref shared, value, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

		[SpecialName]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveShared(EventHandler handler)
		{
			EventHandler eventHandler = shared;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref shared, value, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string CreateShare(string path)
		{
			// The error messages are Chinese text: "directory does not exist" here and "path
			// already shared" below.
			if (!Directory.Exists(path))
			{
				throw new Exception("目录不存在");
			}
			if (ValidatePath(path))
			{
				throw new Exception("路径已被共享");
			}
			ShareInfoBuffer shareInfo = default(ShareInfoBuffer);
			// The share name is the last path segment without its extension, so D:\Music\Album.v2
			// becomes Album.
			shareInfo.NetName = Path.GetFileNameWithoutExtension(path);
			shareInfo.ShareType = 0u;
			shareInfo.Remark = "";
			shareInfo.Permissions = 127;
			shareInfo.MaxUses = -1;
			shareInfo.CurrentUses = 0;
			shareInfo.LocalPath = path;
			shareInfo.Password = IntPtr.Zero;
			shareInfo.Reserved = 0;
			shareInfo.SecurityDescriptor = IntPtr.Zero;
			uint parameterError;
			// A null server name targets the local machine. parameterError reports which field the
			// API rejected.
			uint error = NetShareApi.NetShareAdd(null, 502, ref shareInfo, out parameterError);
			if (error != (uint)NetError.Success)
			{
				string description = null;
				// The enum name is appended only for codes that NetError defines, so unknown codes
				// show just the number.
				if (Enum.IsDefined(typeof(NetError), error))
				{
					description = "。描述：" + ((NetError)error).ToString();
				}
				throw new Exception(string.Format("共享失败，错误码：{0},{1}{2}", error, parameterError, description));
			}
			shared(this, EventArgs.Empty);
			return shareInfo.NetName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteShare(string shareName)
		{
			uint error = NetShareApi.NetShareDel(null, shareName, 0);
			if (error != (uint)NetError.Success)
			{
				throw new Exception(((NetError)error).ToString());
			}
			shared(this, EventArgs.Empty);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteShares(IEnumerable<string> shareNames)
		{
			// Stops at the first failure. Shares deleted before it stay deleted, and each of those
			// has already raised the event.
			foreach (string item in shareNames)
			{
				DeleteShare(item);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ValidatePath(string path)
		{
			foreach (ShareInfoBuffer share in GetShares())
			{
				// This is an exact, case-insensitive string match: C:\Data matches c:\data, but
				// C:\Data\ does not.
				if (string.Equals(share.Path, path, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<ShareInfoBuffer> GetShares()
		{
			IntPtr qbuff = IntPtr.Zero;
			int item_count;
			int total_count;
			int resume_handle;
			// A max length of -1 asks the API to return all entries in one buffer.
			NetShareApi.NetShareEnum(null, 502, out qbuff, -1, out item_count, out total_count, out resume_handle);
			List<ShareInfoBuffer> shares = new List<ShareInfoBuffer>();
			for (int i = 0; i < item_count; i++)
			{
				// Entry i starts at qbuff plus i times the struct size. Each entry is copied into
				// managed memory before the buffer is freed.
				shares.Add((ShareInfoBuffer)Marshal.PtrToStructure(qbuff + i * Marshal.SizeOf(typeof(ShareInfoBuffer)), typeof(ShareInfoBuffer)));
			}
			NetShareApi.NetApiBufferFree(qbuff);
			return shares;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ShareManager()
		{
			shared = delegate
			{
			};
		}
	}
}
namespace ShareInterop
{
	/// <summary>
	/// The field order follows the level-502 share record, because entries are marshalled to and
	/// from native memory in this order.
	/// </summary>
	public struct ShareInfoBuffer
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string NetName;

		public uint ShareType;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string Remark;

		public int Permissions;

		public int MaxUses;

		public int CurrentUses;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string LocalPath;

		public nint Password;

		public int Reserved;

		public nint SecurityDescriptor;

		/// <summary>
		/// Read-only alias for NetName.
		/// </summary>
		public string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]

			get
			{
				return NetName;
			}
		}

		public string Path
		{
			[MethodImpl(MethodImplOptions.NoInlining)]

			get
			{
				return LocalPath;
			}
		}
	}
}
