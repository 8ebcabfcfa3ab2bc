/*
 * Holds path constants for importing and exporting assets and event banners. ProjectRoot is the
 * process's current directory with a slash appended, so it changes with the working directory.
 */
namespace App
{
	public static class Path
	{
		public const string ExternalResources = "Assets/App/ExternalResources/";

		public const string PublishEventBanners = "/Library/WebServer/wcat/public/img/area/banner/";

		public static string ProjectRoot
		{
			get
			{
				return System.IO.Directory.GetCurrentDirectory() + "/";
			}
		}
		
		public static class AssetBundle
		{
			public const string ImportDir = ExternalResources;
			public const string ExportDir = "/Library/WebServer/wcat/public/assets/450/a/";
		}
	}
}
