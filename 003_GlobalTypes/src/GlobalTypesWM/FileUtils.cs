using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GlobalTypesWM
{
    /// <summary>
    /// Утилиты для работы с файлами
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// Считать файл, выделяя тексты куда не входят строки с указанным комментарием
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="commentSign"></param>
        /// <returns></returns>
        public static List<string> ReadAllText(string fileName, string commentSign)
        {
            List<string> texts = new List<string>();
            // A missing file throws FileNotFoundException. Lines are returned without their line
            // breaks.
            using (StreamReader sr = new StreamReader(fileName, Encoding.UTF8))
            {
                while (!sr.EndOfStream)
                {
                    string text = sr.ReadLine();
                    // Empty lines are always kept, and with no commentSign every line is kept. The
                    // match is culture-sensitive and only at the very start, so an indented
                    // comment line stays.
                    if (string.IsNullOrEmpty(commentSign) || string.IsNullOrEmpty(text) || !text.StartsWith(commentSign))
                        texts.Add(text);
                }
            }
            return texts;
        }

        /// <summary>
        /// Записать текст в файл (с перезаписью)
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="text"></param>
        public static void WriteAllText(string fileName, string text)
        {
            List<string> texts = new List<string>();
            // false means overwrite: an existing file is truncated. Encoding.UTF8 writes a byte
            // order mark at the start.
            using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                sw.Write(text);
                sw.Flush();
            }
        }
    }
}
