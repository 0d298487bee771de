/*
 * Reports which OS family the code runs on and where the executing assembly lives. It maps
 * PlatformID values onto a three-way enum and turns the assembly's CodeBase URI into a local
 * directory path.
 */
using System;
using System.Reflection;
using System.IO;
using GlobalTypes;

namespace GlobalTypesWM
{
	/// <summary>
	/// Общие функции для работы с платформой.
	/// </summary>
	public static class PlatformUtils
	{
		public enum Platform
		{
			Unknown = 0,
            Mobile,
			Win32
		}

		public static Platform GetPlatform()
		{
			// Any PlatformID other than the three Win32 kinds and WinCE, such as Unix, maps to
			// Unknown.
			switch (Environment.OSVersion.Platform)
			{
				case PlatformID.Win32NT:
				case PlatformID.Win32S:
				case PlatformID.Win32Windows:
					return Platform.Win32;
				case PlatformID.WinCE:
                    return Platform.Mobile;
				default:
					return Platform.Unknown;
			}
		}

		/// <summary>
		/// Получить полный путь к директории приложения.
		/// </summary>
		public static string GetAppPath()
		{
			string path = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
			// The trailing separator lets callers append a name directly, as VE.DataPath does with
			// "Data\\".
			if (!string.IsNullOrEmpty(path) && path[path.Length - 1] != Path.DirectorySeparatorChar)
			{
				path = path + Path.DirectorySeparatorChar;
			}
			return path;
		}

        public static Version GetOSVersion()
        {
            return Environment.OSVersion.Version;
        }

	}
}
