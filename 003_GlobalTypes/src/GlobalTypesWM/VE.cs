/*
 * Holds process-wide paths and product settings. DataPath defaults to a Data folder beside the
 * application, UserDataPath defaults to DataPath, and the log file and the fatal-error files are
 * placed under UserDataPath. Each path getter creates its directory on first use and caches the
 * full name; the setters replace the cached value without creating anything. InitLogFile must run
 * before the parameterless Logger constructor, since a null LogFile makes that constructor throw
 * ArgumentNullException.
 */
using System;
using System.IO;
using GlobalTypes.Diagnostics;
using GlobalTypesWM;

namespace GlobalTypesWM
{
    public static class VE
    {
        internal static LogFile LogFile;

        public static void InitLogFile()
        {
            // Only the first call creates the LogFile; later calls keep it even if UserDataPath
            // has changed since.
            if (LogFile == null)
                LogFile = new LogFile(UserDataPath);
        }

        public static string LogFileFatalErrorPath
        {
			get
            {
                return GetFatalErrorFileName(@"LogFatalError");
            }
        }


        public static string LogFileDeadlockErrorPath
        {
            get
            {
                return GetFatalErrorFileName(@"Deadlock");
            }
        }

        public static string LogFileDBDeadlockErrorPath
        {
            get
            {
                return GetFatalErrorFileName(@"DB_Deadlock");
            }
        }

        public static string OptionsFileName { get; set; }

        private static string GetFatalErrorFileName(string file_name_first)
        {
            // The plain concatenation relies on UserDataPath ending with a separator, which the
            // default does because DataPath ends with a backslash. Two calls within the same
            // millisecond resolve to the same file, which is then returned without being
            // recreated.
            FileInfo fi = new FileInfo(string.Format(@"{0}{1}_{2}.txt", UserDataPath, file_name_first, DateTime.Now.ToString("yyyy_MM_dd__HH_mm_ss_fff")));
            if (!fi.Exists)
            {
                Stream stream = fi.Create();
                stream.Dispose();
            }
            return fi.FullName;
        }

        private static string userdata_path;
		/// <summary>
		/// Директория для хранения пользовательских данных
		/// При этом, если она не существует - то автоматом создается
		/// </summary>
		public static string UserDataPath
		{
			get
			{
			    // A null or empty cache triggers recomputation, so assigning null or empty
			    // restores the default on the next read.
			    if (string.IsNullOrEmpty(userdata_path))
			    {
			        DirectoryInfo di = new DirectoryInfo(DataPath);
					if (!di.Exists)
					{
						di.Create();
					}
			        userdata_path = di.FullName;
			    }
			    return userdata_path;
			}
			set
			{
				if (userdata_path != value)
				{
				    userdata_path = value;
				}
			}
		}

        private static string data_path;
        /// <summary>
        /// Директория для хранения общих ДАННЫХ модуля / продукта. 
        /// Путь всегда с "\" на конце. "\" разделители, а не "/" !!! 
        /// </summary>
        public static string DataPath
        {
            get
            {
                if (string.IsNullOrEmpty(data_path))
                {
                    //создаем директорию
                    DirectoryInfo di = new DirectoryInfo(string.Format("{0}Data\\", PlatformUtils.GetAppPath()));
                    if (!di.Exists)
                    {
                        di.Create();
                    }

                    data_path = di.FullName;
                }
                return data_path;
            }
            set
            {
                if (data_path != value)
                {
                    data_path = value;
                }
            }
        }

        public static string ProductName { get; set; }
        public static string ProductVersion { get; set; }
    }
}
