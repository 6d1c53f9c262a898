/*
 * PageCache offers static helpers that return fixed values: two constant strings, a new three-slot
 * object array, and constant true and false flags. Its constructor passes the new instance to an
 * empty initializer, so building one sets no state beyond defaults.
 */
namespace VirtualRouter.Caching
{
	internal partial class PageCache
	{
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public static string GetTimeKey()
		{
			// Returns the same literal on every call, independent of time or instance state.
			return "54696D655370";
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public static string GetShortCode()
		{
			return "414370";
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static object CreateEntryBuffer()
		{
			// Each call allocates a separate array whose three slots start null, so callers never
			// share one buffer.
			return new object[3];
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public PageCache() => Initialize(this);

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void Initialize(object instance)
		{
		}

		private int _reserved1;

		private int _reserved2;

		private int _reserved3;

		private int _reserved4;

		private int _reserved5;

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsEnabled() => true;

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsDisabled() => false;
	}
}
