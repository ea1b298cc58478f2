// Stand-in for Spire.PDF's PdfDocument: loads a PDF, turns a page into an image, and saves it again
// (encrypted when Security.Encrypt was called: see PdfSecurity). The PDF renderer
// is the vendor's: this stand-in draws a white page of the page's size (MediaBox, at 96 dpi) with
// the plain text strings (Tj) of that page's uncompressed content, line by line; it draws no graphics.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Spire.Pdf.Graphics;
using Spire.Pdf.Security;

namespace Spire.Pdf
{
    public class PdfDocument
    {
        private static readonly Regex PageObject = new Regex(@"/Type\s*/Page(?![a-zA-Z])");
        private static readonly Regex MediaBox = new Regex(@"/MediaBox\s*\[\s*([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s*\]");
        private static readonly Regex Stream = new Regex(@"stream\r?\n(.*?)endstream", RegexOptions.Singleline);
        private static readonly Regex ShownText = new Regex(@"\(((?:\\.|[^\\)])*)\)\s*Tj");

        private string text;

        public PdfDocument()
        {
            Security = new PdfSecurity();
        }

        public PdfSecurity Security { get; private set; }

        public void SaveToStream(Stream stream)
        {
            if (text == null)
                throw new InvalidOperationException("No document is loaded.");
            var bytes = Security.OpenPassword == null ? Encoding.GetEncoding("ISO-8859-1").GetBytes(text) : Security.Apply(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        public void LoadFromStream(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                text = Encoding.GetEncoding("ISO-8859-1").GetString(memory.ToArray());
            }
            if (!text.StartsWith("%PDF-", StringComparison.Ordinal))
                throw new InvalidDataException("The stream is not a PDF document.");
        }

        public Image SaveAsImage(int pageIndex, PdfImageType type)
        {
            var pageCount = PageObject.Matches(text).Count;
            if (pageIndex < 0 || pageIndex >= pageCount)
                throw new ArgumentOutOfRangeException("pageIndex");

            float width = 595, height = 842;
            var box = MediaBox.Match(text);
            if (box.Success)
            {
                width = float.Parse(box.Groups[3].Value, CultureInfo.InvariantCulture) - float.Parse(box.Groups[1].Value, CultureInfo.InvariantCulture);
                height = float.Parse(box.Groups[4].Value, CultureInfo.InvariantCulture) - float.Parse(box.Groups[2].Value, CultureInfo.InvariantCulture);
            }

            var lines = new List<string>();
            var textStreams = new List<string>();
            foreach (Match stream in Stream.Matches(text))
                if (ShownText.IsMatch(stream.Groups[1].Value))
                    textStreams.Add(stream.Groups[1].Value);
            if (pageIndex < textStreams.Count)
                foreach (Match shown in ShownText.Matches(textStreams[pageIndex]))
                    lines.Add(Regex.Replace(shown.Groups[1].Value, @"\\(.)", "$1"));

            var image = new Bitmap((int)(width * 96 / 72), (int)(height * 96 / 72));
            using (var graphics = System.Drawing.Graphics.FromImage(image))
            using (var font = new Font(FontFamily.GenericSansSerif, 9f))
            {
                graphics.Clear(Color.White);
                var y = 53f;
                foreach (var line in lines)
                {
                    graphics.DrawString(line, font, Brushes.Black, 53f, y);
                    y += 14.7f;
                }
            }
            return image;
        }
    }
}

namespace Spire.Pdf.Graphics
{
    public enum PdfImageType
    {
        Metafile,
        Bitmap
    }
}
