using System.Drawing;

namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Класс обертка, содержащая описание изображения
    /// </summary>
    public class ImageDescriptor
    {
        public ImageDescriptor(Bitmap image)
        {
            this.Image = image;
        }

        private Bitmap image;

        /// <summary>
        /// Поле, использующееся для синхронизации потоков
        /// </summary>
        private object syncObj = new object();

        /// <summary>
        /// Получает/задает изображение
        /// </summary>
        public Bitmap Image
        {
            get 
            {
                // The lock covers only reading and writing the reference. It does not cover
                // drawing to, or changing, the bitmap itself.
                lock (syncObj)
                {
                    return image; 
                }
            }
            set 
            {
                lock (syncObj)
                {
                    if (image != value)
                    {
                        image = value;
                    }
                }
            }
        }
    }
}
