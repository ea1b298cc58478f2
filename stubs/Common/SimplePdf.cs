// Shared by the report stand-ins under stubs/ (Crystal Reports, Telerik Reporting): writes a plain,
// valid PDF of text lines (Helvetica, A4 pages) in place of the vendors' report renderers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace StubSupport
{
    internal static class SimplePdf
    {
        private const int LinesPerPage = 64;

        public static byte[] Write(IList<string> lines)
        {
            var pages = new List<List<string>>();
            for (var i = 0; i < Math.Max(lines.Count, 1); i += LinesPerPage)
            {
                var page = new List<string>();
                for (var j = i; j < Math.Min(i + LinesPerPage, lines.Count); j++)
                    page.Add(lines[j]);
                pages.Add(page);
            }

            var objects = new List<string>();
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add(null); // the page tree, written once the pages are numbered
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");

            var kids = new StringBuilder();
            foreach (var page in pages)
            {
                var content = new StringBuilder("BT /F1 9 Tf 11 TL 40 800 Td\n");
                foreach (var line in page)
                    content.Append('(').Append(Escape(line)).Append(") Tj T*\n");
                content.Append("ET");

                var contentNumber = objects.Count + 1;
                objects.Add("<< /Length " + Latin1.GetByteCount(content.ToString()) + " >>\nstream\n" + content + "\nendstream");
                kids.Append(objects.Count + 1).Append(" 0 R ");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + contentNumber + " 0 R >>");
            }
            objects[1] = "<< /Type /Pages /Kids [" + kids.ToString().TrimEnd() + "] /Count " + pages.Count + " >>";

            using (var stream = new MemoryStream())
            {
                var offsets = new List<long>();
                WriteText(stream, "%PDF-1.4\n");
                for (var i = 0; i < objects.Count; i++)
                {
                    offsets.Add(stream.Position);
                    WriteText(stream, (i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
                }
                var xref = stream.Position;
                var table = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
                foreach (var offset in offsets)
                    table.Append(offset.ToString("0000000000", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
                table.Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
                WriteText(stream, table.ToString());
                return stream.ToArray();
            }
        }

        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        private static void WriteText(Stream stream, string text)
        {
            var bytes = Latin1.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        // Helvetica holds Latin-1 only; other letters (Arabic) show as '?'.
        private static string Escape(string line)
        {
            var builder = new StringBuilder();
            foreach (var c in line ?? string.Empty)
            {
                if (c == '(' || c == ')' || c == '\\') builder.Append('\\').Append(c);
                else if (c < 32) builder.Append(' ');
                else if (c > 255) builder.Append('?');
                else builder.Append(c);
            }
            return builder.ToString();
        }
    }
}
