/*
 * Applies an update in place using two arguments, a folder path and a program path. Files in the
 * folder are renamed aside with a trailing underscore, the folder's Updates subfolder is copied
 * over it recursively, the renamed copies are deleted and the program is started. DirectoryCopy
 * does the copying, and Main drives the steps and reports through MessageForm and message boxes.
 */
namespace Updater
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using Updater.Properties;

    internal static class Program
    {
        /// <summary>
        /// Copies files at each level before recursing. An existing destination file is replaced
        /// only when overwrite is true and is otherwise left alone, while a missing one is always
        /// created.
        /// </summary>
        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs, bool overwrite)
        {
            DirectoryInfo info = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] directories = info.GetDirectories();
            if (!info.Exists)
            {
                throw new DirectoryNotFoundException($"Исходная папка не обнаружена: {sourceDirName}");
            }
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }
            FileInfo[] files = info.GetFiles();
            foreach (FileInfo info3 in files)
            {
                string destFileName = Path.Combine(destDirName, info3.Name);
                if (File.Exists(destFileName))
                {
                    if (overwrite)
                    {
                        info3.CopyTo(destFileName, true);
                    }
                }
                else
                {
                    info3.CopyTo(destFileName, false);
                }
            }
            if (copySubDirs)
            {
                foreach (DirectoryInfo info4 in directories)
                {
                    string subDirName = Path.Combine(destDirName, info4.Name);
                    DirectoryCopy(info4.FullName, subDirName, copySubDirs, overwrite);
                }
            }
        }

        [MTAThread]
        private static void Main(string[] args)
        {
            MessageForm form = new MessageForm {
                Message = "Выполняем обновление"
            };
            form.Show();
            form.BringToFront();
            Application.DoEvents();
            // 0x1388 is 5000 ms, and the pause comes before any argument check, so it happens even
            // when nothing is updated.
            Thread.Sleep(0x1388);
            try
            {
                // With any other argument count, or a missing folder or Updates subfolder, the
                // update is skipped and the program ends without a message.
                if ((args != null) && (args.Length == 2))
                {
                    Cursor.Show();
                    try
                    {
                        if (Directory.Exists(args[0]) && Directory.Exists(Path.Combine(args[0], "Updates")))
                        {
                            foreach (string str3 in Directory.GetFiles(args[0]))
                            {
                                string strA = Path.GetFileName(str3);
                                // Only top-level files are renamed. terminal.mto and .bmp, .png
                                // and .wav files keep their names, so a same-named file in Updates
                                // overwrites them. Example: app.exe becomes app.exe_,
                                // Updates\app.exe then arrives as app.exe, and app.exe_ is deleted
                                // below.
                                if (!(strA.Equals("terminal.mto", StringComparison.CurrentCultureIgnoreCase) || (strA.EndsWith(".bmp", StringComparison.CurrentCultureIgnoreCase) || (strA.EndsWith(".png", StringComparison.CurrentCultureIgnoreCase) || strA.EndsWith(".wav", StringComparison.CurrentCultureIgnoreCase)))))
                                {
                                    // A backup left by an earlier run is deleted first because
                                    // File.Move throws when the target already exists.
                                    if (File.Exists($"{str3}_"))
                                    {
                                        File.Delete($"{str3}_");
                                    }
                                    File.Move(str3, $"{str3}_");
                                }
                            }
                            DirectoryCopy(Path.Combine(args[0], "Updates"), args[0], true, true);
                            // Deletes the underscored copies made above; if an exception is thrown
                            // before this point, they stay in the folder.
                            foreach (string str5 in Directory.GetFiles(args[0], "*.*_"))
                            {
                                File.Delete(str5);
                            }
                            MessageBox.Show("Обновление завершено");
                            // The second argument is started only after the completion box is
                            // dismissed, because MessageBox.Show blocks until then.
                            Process.Start(args[1], "");
                        }
                    }
                    finally
                    {
                        Cursor.Hide();
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show($"Ошибка при обновлении: {exception.Message}");
            }
        }
    }
}
