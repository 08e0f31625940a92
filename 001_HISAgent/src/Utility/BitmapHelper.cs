/*
 * Converts GDI+ images and raw pixel buffers into frozen WPF BitmapSource objects; a Bitmap passes
 * through a GDI bitmap handle that is released right after use.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Image = System.Drawing.Image;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace HisAgent.Utility
{
    class BitmapHelper
    {
        /// <summary>
        /// The as-cast turns any Image that is not a Bitmap into null, so the result is then null
        /// as well.
        /// </summary>
        public static BitmapSource ToBitmapSource(Image image)
        {
            return ToBitmapSource(image as Bitmap);
        }


        /// <summary>
        /// 将Bitmap转换为BitmapSource（供Image等WPF控件使用）
        /// </summary>
        public static BitmapSource ToBitmapSource(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            using (Bitmap source = (Bitmap)bitmap.Clone())
            {
                // GetHbitmap creates a new GDI handle that the caller owns; without the delete
                // below, each call would leak one GDI object.
                IntPtr ip = source.GetHbitmap();
                BitmapSource bitmapSource = null;

                bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

                NativeMethods.DeleteObject(ip); //释放GDI资源
                // Freezing makes the result read-only and usable from threads other than the one
                // that created it.
                bitmapSource.Freeze();

                return bitmapSource;
            }
        }

        public static BitmapSource ToBitmapSource(byte[] bytes, int width, int height, int dpiX, int dpiY)
        {
            // The stride is width * 4 because Bgra32 takes four bytes per pixel, so a 100x50 image
            // needs a stride of 400 and at least 20000 bytes.
            BitmapSource source = BitmapSource.Create(width, height, dpiX, dpiY, PixelFormats.Bgra32, null, bytes, width * 4);
            source.Freeze();
            return source;
        }
    }
}
