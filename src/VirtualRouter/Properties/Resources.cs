using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using VirtualRouter.Properties;

namespace VirtualRouter.Properties
{
	[DebuggerNonUserCode]
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	internal partial class Resources
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Resources() => Initialize(this);

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void Initialize(object instance)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager CachedResourceManager
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new ResourceManager("VirtualRouter.Properties.Resources", GetTypeFromHandle(typeof(Resources).TypeHandle).Assembly);
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return resourceCulture;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				resourceCulture = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal static Bitmap GetTimeSpImage()
		{
			return (Bitmap)((ResourceManager)GetResourceManager()).GetObject("TimeSp", resourceCulture);
		}

		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsCacheEnabled() => true;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsCacheDisabled() => false;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
		{
			return Type.GetTypeFromHandle(handle);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetResourceManager()
		{
			return CachedResourceManager;
		}
	}
}
