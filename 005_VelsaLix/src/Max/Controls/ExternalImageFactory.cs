/*
 * Stores and loads PNG images kept as files named id.hash.png in an Images folder under the
 * application path. StoreImageResource removes every file for the id before writing the new bytes.
 * GetImageById checks an in-memory cache, then the folder, and otherwise asks the controller for
 * the resource and returns null.
 */
using System;
using System.Collections.Generic;
using ClientTypesWM;
using System.Drawing;
using VelsaLix.Terminals;
using System.IO;
using GlobalTypesWM;

namespace Max.Controls
{
	public class ExternalImageFactory : IImageFactory
	{
		/// <summary>
		/// Bitmaps loaded from disk, keyed by image id; nothing in this class removes an entry once
		/// added.
		/// </summary>
		private Dictionary<int, Bitmap> cache = new Dictionary<int, Bitmap>();

		public static void StoreImageResource(ResourceItemHandler rih)
		{
			string filename;
			// Repeats until no file for the id remains, so stale copies with any hash are all
			// deleted.
			do
			{
				filename = FindImageFilenameById(rih.Id);
				if (!string.IsNullOrEmpty(filename))
				{
					File.Delete(filename);
				}
			} while (!string.IsNullOrEmpty(filename));

			// For id 7 and hash ab the file name is 7.ab.png.
			filename = Path.Combine(Path.Combine(PlatformUtils.GetAppPath (), "Images"), 
				rih.Id + "." + rih.DataHash + ".png");

			if(!Directory.Exists(Path.Combine(PlatformUtils.GetAppPath(), "Images")))
			{
				Directory.CreateDirectory(Path.Combine(PlatformUtils.GetAppPath(), "Images"));
			}

			using (FileStream fs = File.Create(filename))
			{
				fs.Write(rih.RawData, 0, rih.RawData.Length);
				fs.Flush();
				fs.Close();
			}
		}

		private static string FindImageFilenameById(int idImage)
		{
			try
			{
				DirectoryInfo di = new DirectoryInfo(Path.Combine(PlatformUtils.GetAppPath(), "Images"));
				if (!di.Exists)
				{
					di.Create();
				}
				FileInfo[] fis = di.GetFiles(idImage + ".*.png");
				foreach (FileInfo fi in fis)
				{
					return fi.FullName;
				}
				return string.Empty;
			}
			catch (Exception ex)
			{
				ExceptionUtils.Process("Ошибка при поиске файла изображения с id=" + idImage, ex);
				return string.Empty;
			}
		}

		#region IImageFactory Members

		public Bitmap GetImageById(int idImage)
		{
			if (cache.ContainsKey(idImage))
			{
				return cache[idImage];
			}

			string filename = FindImageFilenameById(idImage);
			if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
			{
				Bitmap bmp = new Bitmap(new MemoryStream(File.ReadAllBytes(filename)));
				cache.Add(idImage, bmp);
				return bmp;
			}

			Program.taxiClientController.RequestResource(ResourceItemType.ImagePNG, idImage);

			return null;
		}
		#endregion
	}
}
