/*
 * Turns image data into frozen WPF ImageSource objects, either by decoding JPEG bytes or by
 * copying pixels out of a 32bpp ARGB GDI+ bitmap.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Bitmap = System.Drawing.Bitmap;
using Rectangle = System.Drawing.Rectangle;

namespace CSM.Controls.Images
{
    public static class ImageSourceHelper
    {
        public static ImageSource FromJpegBytes(byte[] data)
        {
            using (var imageStream = new MemoryStream(data))
            {
                // OnLoad decodes the whole image while the decoder is built, so the frame stays
                // usable after the using block disposes the stream.
                var imageDecoder = new JpegBitmapDecoder(
                    imageStream,
                    BitmapCreateOptions.PreservePixelFormat,
                    BitmapCacheOption.OnLoad);

                // Take the first frame from the image
                var bitmapFrame = imageDecoder.Frames[0];
                // Freezing makes the frame immutable, so it can be used from threads other than
                // the one that created it.
                bitmapFrame.Freeze();
                return bitmapFrame;
            }
        }

        /// <remarks>
        /// This is used to convert a 32bpp ARGB Bitmap into a
        /// BitmapSource object in order to display it on the WPF UI
        /// </remarks>
        public static ImageSource FromBitmap(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException(nameof(bitmap));
            }

            // The buffer size below counts 4 bytes per pixel, and Format32bppArgb is stored in
            // memory as B, G, R, A, which matches Bgra32.
            if (bitmap.PixelFormat != PixelFormat.Format32bppArgb)
            {
                throw new ArgumentException("bitmap has invalid pixel format");
            }

            var bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            var data = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            try
            {
                // For example, a 100×50 bitmap gives 100 × 50 × 4 = 20000 bytes.
                int bufferSize = bounds.Width * bounds.Height * 4;

                // Create copies the locked pixels into the new source, so unlocking afterwards
                // does not affect the result.
                return BitmapSource.Create(
                    bitmap.Width,
                    bitmap.Height,
                    bitmap.HorizontalResolution,
                    bitmap.VerticalResolution,
                    PixelFormats.Bgra32,
                    null,
                    data.Scan0,
                    bufferSize,
                    data.Stride);
            }
            finally
            {
                // This is in finally so the bitmap is unlocked even if Create throws.
                bitmap.UnlockBits(data);
            }
        }
    }
}
