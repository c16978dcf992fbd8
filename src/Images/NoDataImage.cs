// Placeholder art: a blank image stands in for the "no video" picture, which is not part of this repository.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CSM.Controls.Images
{
    /// <summary>
    /// The image shown where there is no video: a blank placeholder.
    /// </summary>
    public static class NoDataImage
    {
        public static ImageSource Instance { get; } = Create();

        private static ImageSource Create()
        {
            var image = BitmapSource.Create(16, 9, 96, 96, PixelFormats.Gray8, null, new byte[16 * 9], 16);
            image.Freeze();
            return image;
        }
    }
}
