using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace ERPWeb.Helper
{
    /// <summary>
    /// Saves a file that was uploaded to a temporary place into the folder where it is kept.
    /// </summary>
    public static class AttachmentHelper
    {
        /// <summary>
        /// Copies <paramref name="sourceFile"/> to <paramref name="destinationPath"/>/<paramref name="fileName"/>, creating the
        /// folder and replacing a file of that name. With <paramref name="isCompress"/> a JPEG image is stored re-encoded at
        /// quality 75 (other files as they are). The source stays where it is: <paramref name="isHttpPostedFileBase"/> tells that
        /// it is an upload's temporary file, which the callers remove themselves. Nothing happens when the source is missing.
        /// </summary>
        public static void SaveRequestFile(string destinationPath, string sourceFile, string fileName, bool isCompress = true, bool isHttpPostedFileBase = true)
        {
            if (string.IsNullOrEmpty(sourceFile) || !File.Exists(sourceFile) || string.IsNullOrEmpty(fileName))
                return;
            Directory.CreateDirectory(destinationPath);
            string destination = Path.Combine(destinationPath, fileName);
            string extension = Path.GetExtension(fileName).ToLowerInvariant();
            if (isCompress && (extension == ".jpg" || extension == ".jpeg"))
            {
                try
                {
                    using (var image = Image.FromFile(sourceFile))
                    using (var parameters = new EncoderParameters(1))
                    {
                        parameters.Param[0] = new EncoderParameter(Encoder.Quality, 75L);
                        ImageCodecInfo jpeg = ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
                        image.Save(destination, jpeg, parameters);
                    }
                    return;
                }
                catch (Exception)
                {
                    // not a readable image here: kept as it came
                }
            }
            File.Copy(sourceFile, destination, true);
        }
    }
}
