/*
 * Keeps one log file in a directory and rotates it when it grows past a size limit. The
 * constructor creates the directory if it is missing and stores its full path. The file path is
 * built from the name and extension the first time it is needed, then cached. Reading LogFilePath
 * creates an empty file if none exists; otherwise it checks the size. When the file is over the
 * limit, it is renamed with a timestamp suffix and a fresh empty file is created. A caller may
 * pass a callback that runs just before the rename.
 */
using System;
using System.IO;

namespace GlobalTypes.Diagnostics
{
    public class LogFile
    {
        /// <summary>
        /// Limit in bytes, shared by every instance; a file is rotated only when its length is
        /// strictly greater than this.
        /// </summary>
        public static long MaxSizeLogFile = 16000000;
        public delegate void CheckSizeLogFile_BeforeRename();
        
        private string log_path;
        private string internal_log_file_path;

        private string file_name = "log";
        private string file_ex = "txt";

        public LogFile(String log_path)
        {
            DirectoryInfo di = new DirectoryInfo(log_path);

            if (!di.Exists)
            {
                di.Create();
            }

            // The file name is joined to log_path with Path.Combine, so a trailing separator is
            // optional. For example, "\Logs\" or "\Logs" gives "\Logs\log.txt".
            this.log_path = di.FullName;
        }

        public LogFile(String log_path, string file_name, string file_ex)
            : this(log_path)
        {
            this.file_name = file_name;
            this.file_ex = file_ex;
        }

        public LogFile(String log_path, string file_name)
            : this(log_path, file_name, "txt")
        {
        }

        public string LogDataPath
        {
            get { return log_path; }
        }

        public string FileName
        {
            get { return file_name; }
        }

        private string InternalLogFilePath
        {
            get
            {
                // Built on first use and cached, so file_name and file_ex must not change
                // afterwards; the constructors set them before any read.
                if (string.IsNullOrEmpty(internal_log_file_path))
                {
                    internal_log_file_path = Path.Combine(LogDataPath, string.Format("{0}.{1}", file_name,
                        file_ex));
                }

                return internal_log_file_path;
            }
        }

        public string LogFilePath
        {
            get
            {
                // This getter touches the disk on every read, either creating the file or possibly
                // rotating it.
                if (!File.Exists(InternalLogFilePath))
                {
                    CreateLogFile();
                }
                else
                {
                    bool not_used;
                    CheckSizeLogFile(out not_used);
                }

                return InternalLogFilePath;
            }
        }

        private void CreateLogFile()
        {
            FileInfo fi = new FileInfo(InternalLogFilePath);
            // Create returns an open stream, which is disposed at once so the new empty file is
            // not held open.
            fi.Create().Dispose();
        }

        public void CheckSizeLogFile(out bool file_recreated)
        {
            CheckSizeLogFile(out file_recreated, null);
        }

        public void CheckSizeLogFile(out bool file_recreated, CheckSizeLogFile_BeforeRename checkSizeLogFile_BeforeRename)
        {
            file_recreated = false;

            // FileInfo.Length throws when the file does not exist; LogFilePath calls this only
            // after checking that it does.
            FileInfo fi = new FileInfo(InternalLogFilePath);
            if (fi.Length > MaxSizeLogFile)
            {
                // The callback runs while the file still has its original name, before the move.
                if(checkSizeLogFile_BeforeRename != null)
                    checkSizeLogFile_BeforeRename();

                // With the default name and extension, the file becomes
                // "log_yyyy_MM_dd__HH_mm_ss_fff.txt"; the milliseconds part keeps two rotations
                // within the same second apart.
                File.Move(InternalLogFilePath, Path.Combine(LogDataPath, string.Format("{0}_{1}.{2}", file_name, DateTime.Now.ToString("yyyy_MM_dd__HH_mm_ss_fff"), file_ex)));
                CreateLogFile();
                file_recreated = true;
            }
        }
    }
}
