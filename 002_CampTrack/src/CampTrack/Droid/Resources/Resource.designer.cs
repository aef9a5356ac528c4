// Generated from the resources under Resources/ (as Xamarin.Android's build generates it).
#pragma warning disable 1591

namespace CampTrack.Droid
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		public partial class Drawable
		{
			// aapt resource value: 0x7F020000
			public const int CampTrackIcon = 2130837504;
		}

		public partial class Layout
		{
			// aapt resource value: 0x7F030000
			public const int Tabbar = 2130903040;

			// aapt resource value: 0x7F030001
			public const int Toolbar = 2130903041;
		}

		public partial class Style
		{
			// aapt resource value: 0x7F040000
			public const int MainTheme = 2130968576;
		}
	}
}
#pragma warning restore 1591
