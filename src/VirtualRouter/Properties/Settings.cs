using System.CodeDom.Compiler;
using System.Configuration;
using System.Runtime.CompilerServices;
using VirtualRouter.Properties;

namespace VirtualRouter.Properties
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.7.0.0")]
	internal sealed class Settings : ApplicationSettingsBase
	{
		public static Settings Default
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return defaultInstance;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Settings()
		{
		}

		private static Settings defaultInstance = (Settings)Synchronize(new Settings());

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsPersistenceEnabled() => true;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsPersistenceDisabled() => false;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object Synchronize(object settings)
		{
			return SettingsBase.Synchronized((SettingsBase)settings);
		}
	}
}
