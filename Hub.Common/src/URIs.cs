/*
 * Builds resource locations: pack URIs into the Hub.Common assembly for icons and fonts, and
 * update endpoints formed by appending a folder name to one base.
 */
namespace Hub.Common
{
	public static class URIs
	{
		private const string PACK = "pack://application:,,,/Hub.Common;";
		/// <summary>
		/// Icon("x") gives the pack prefix plus component/Icons/x.svg.
		/// </summary>
		public static string Icon(string name) => PACK + "component/Icons/" + name + ".svg";
		public static string Fonts { get; } = PACK + "component/Fonts";

		public static class Update
		{
			private const string BASE_URL = "http://update.vendor.example/";
			public static string ImageUpdateUrl { get; } = BASE_URL + "Image/";
			public static string LicenseUpdateUrl { get; } = BASE_URL + "License/";
			public static string HubUpdateUrl { get; } = BASE_URL + "Hub/";
			public static string BrasarixUpdateUrl { get; } = BASE_URL + "Brasarix/";
		}

	}
}
