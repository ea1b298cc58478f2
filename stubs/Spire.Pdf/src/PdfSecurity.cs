// Stand-in for Spire.PDF's document security: Encrypt(openPassword) sets the password a reader asks for.
// The document is written with the PDF standard security handler (RC4, 128-bit key, revision 3), the
// open password serving as owner password too, every permission granted. Only PDFs with a classic
// cross-reference table are handled (the ones the report stand-ins write); a PDF with object or
// cross-reference streams, or one already encrypted, is refused.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Spire.Pdf.Security
{
    public class PdfSecurity
    {
        private static readonly byte[] Padding =
        {
            0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
            0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A
        };

        private const int Permissions = -4;
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
        private static readonly Regex ObjectHeader = new Regex(@"(\d+)\s+(\d+)\s+obj\b");

        internal string OpenPassword { get; private set; }

        public void Encrypt(string openPassword)
        {
            if (openPassword == null)
                throw new ArgumentNullException("openPassword");
            OpenPassword = openPassword;
        }

        /// <summary>Writes <paramref name="pdf"/> again with each string and stream encrypted under the open password.</summary>
        internal byte[] Apply(string pdf)
        {
            var trailerAt = pdf.LastIndexOf("trailer", StringComparison.Ordinal);
            if (trailerAt < 0 || pdf.Contains("/ObjStm") || Regex.IsMatch(pdf, @"/Type\s*/XRef\b"))
                throw new NotSupportedException("Only PDFs with a cross-reference table can be encrypted by this stand-in.");
            if (Regex.IsMatch(pdf.Substring(trailerAt), @"/Encrypt\b"))
                throw new NotSupportedException("The PDF is already encrypted.");

            var trailer = pdf.Substring(trailerAt);
            var root = Regex.Match(trailer, @"/Root\s+(\d+\s+\d+\s+R)");
            var info = Regex.Match(trailer, @"/Info\s+(\d+\s+\d+\s+R)");
            if (!root.Success)
                throw new InvalidDataException("The PDF has no /Root in its trailer.");

            var id = MD5.Create().ComputeHash(Latin1.GetBytes(pdf + DateTime.UtcNow.Ticks));
            var fileKey = EncryptionKey(id);
            var objects = new SortedDictionary<int, string>();
            var generations = new Dictionary<int, int>();
            var position = 0;
            Match header;
            while ((header = ObjectHeader.Match(pdf, position)).Success)
            {
                var number = int.Parse(header.Groups[1].Value, CultureInfo.InvariantCulture);
                var generation = int.Parse(header.Groups[2].Value, CultureInfo.InvariantCulture);
                var key = MD5.Create().ComputeHash(fileKey.Concat(new[] { (byte)number, (byte)(number >> 8), (byte)(number >> 16), (byte)generation, (byte)(generation >> 8) }).ToArray());
                string body;
                position = EncryptObjectBody(pdf, header.Index + header.Length, key, out body);
                objects[number] = number + " " + generation + " obj" + body + "endobj\n";
                generations[number] = generation;
            }

            var encryptNumber = objects.Keys.DefaultIfEmpty(0).Max() + 1;
            objects[encryptNumber] = encryptNumber + " 0 obj\n<< /Filter /Standard /V 2 /R 3 /Length 128 /O <" + Hex(OwnerValue()) +
                "> /U <" + Hex(UserValue(id)) + "> /P " + Permissions + " >>\nendobj\n";

            var output = new StringBuilder("%PDF-1.4\n%\u00E2\u00E3\u00CF\u00D3\n");
            var offsets = new Dictionary<int, int>();
            foreach (var entry in objects)
            {
                offsets[entry.Key] = output.Length;
                generations[entry.Key] = generations.ContainsKey(entry.Key) ? generations[entry.Key] : 0;
                output.Append(entry.Value);
            }
            var xref = output.Length;
            output.Append("xref\n0 ").Append(encryptNumber + 1).Append("\n0000000000 65535 f \n");
            for (var number = 1; number <= encryptNumber; number++)
                output.Append(offsets.ContainsKey(number) ? offsets[number].ToString("0000000000", CultureInfo.InvariantCulture) + " " + generations[number].ToString("00000", CultureInfo.InvariantCulture) + " n \n" : "0000000000 00001 f \n");
            output.Append("trailer\n<< /Size ").Append(encryptNumber + 1).Append(" /Root ").Append(root.Groups[1].Value);
            if (info.Success)
                output.Append(" /Info ").Append(info.Groups[1].Value);
            output.Append(" /Encrypt ").Append(encryptNumber).Append(" 0 R /ID [<").Append(Hex(id)).Append("> <").Append(Hex(id)).Append(">] >>\n");
            output.Append("startxref\n").Append(xref).Append("\n%%EOF\n");

            return Latin1.GetBytes(output.ToString());
        }

        // Copies one object's body from `start` up to its "endobj", with its strings and stream encrypted.
        private static int EncryptObjectBody(string pdf, int start, byte[] key, out string body)
        {
            var output = new StringBuilder();
            var i = start;
            while (i < pdf.Length)
            {
                var c = pdf[i];
                if (c == '%')
                {
                    while (i < pdf.Length && pdf[i] != '\r' && pdf[i] != '\n') i++;
                }
                else if (c == '(')
                {
                    output.Append('<').Append(Hex(Rc4(key, Latin1.GetBytes(ReadLiteral(pdf, ref i))))).Append('>');
                }
                else if (c == '<' && i + 1 < pdf.Length && pdf[i + 1] == '<')
                {
                    output.Append("<<");
                    i += 2;
                }
                else if (c == '<')
                {
                    var end = pdf.IndexOf('>', i);
                    if (end < 0)
                        throw new InvalidDataException("Unterminated hex string in the PDF.");
                    var digits = Regex.Replace(pdf.Substring(i + 1, end - i - 1), @"\s", "");
                    if (digits.Length % 2 == 1) digits += "0";
                    var bytes = Enumerable.Range(0, digits.Length / 2).Select(k => Convert.ToByte(digits.Substring(k * 2, 2), 16)).ToArray();
                    output.Append('<').Append(Hex(Rc4(key, bytes))).Append('>');
                    i = end + 1;
                }
                else if (IsKeyword(pdf, i, "stream"))
                {
                    var dataStart = i + 6;
                    if (pdf[dataStart] == '\r') dataStart++;
                    if (pdf[dataStart] == '\n') dataStart++;
                    var length = Regex.Match(output.ToString(), @"/Length\s+(\d+)(?![\d\s]*R)");
                    int dataEnd;
                    if (length.Success)
                    {
                        dataEnd = dataStart + int.Parse(length.Groups[1].Value, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        dataEnd = pdf.IndexOf("endstream", dataStart, StringComparison.Ordinal);
                        if (dataEnd < 0)
                            throw new InvalidDataException("Unterminated stream in the PDF.");
                        if (dataEnd > dataStart && pdf[dataEnd - 1] == '\n') dataEnd--;
                        if (dataEnd > dataStart && pdf[dataEnd - 1] == '\r') dataEnd--;
                    }
                    var data = Rc4(key, Latin1.GetBytes(pdf.Substring(dataStart, dataEnd - dataStart)));
                    output.Append("stream\n").Append(Latin1.GetString(data)).Append('\n');
                    var streamEnd = pdf.IndexOf("endstream", dataEnd, StringComparison.Ordinal);
                    if (streamEnd < 0)
                        throw new InvalidDataException("Unterminated stream in the PDF.");
                    output.Append("endstream\n");
                    i = streamEnd + 9;
                }
                else if (IsKeyword(pdf, i, "endobj"))
                {
                    body = output.ToString();
                    return i + 6;
                }
                else
                {
                    output.Append(c);
                    i++;
                }
            }
            throw new InvalidDataException("An object of the PDF has no endobj.");
        }

        private static bool IsKeyword(string pdf, int i, string word)
        {
            if (string.CompareOrdinal(pdf, i, word, 0, word.Length) != 0)
                return false;
            var before = i == 0 ? ' ' : pdf[i - 1];
            var after = i + word.Length < pdf.Length ? pdf[i + word.Length] : ' ';
            return !char.IsLetterOrDigit(before) && before != '/' && !char.IsLetterOrDigit(after);
        }

        // Reads a literal string "(...)" at i (nested parentheses and escapes) and returns its bytes as Latin-1 text.
        private static string ReadLiteral(string pdf, ref int i)
        {
            var text = new StringBuilder();
            var depth = 0;
            while (i < pdf.Length)
            {
                var c = pdf[i++];
                if (c == '\\')
                {
                    var e = pdf[i++];
                    switch (e)
                    {
                        case 'n': text.Append('\n'); break;
                        case 'r': text.Append('\r'); break;
                        case 't': text.Append('\t'); break;
                        case 'b': text.Append('\b'); break;
                        case 'f': text.Append('\f'); break;
                        case '\r': if (i < pdf.Length && pdf[i] == '\n') i++; break;
                        case '\n': break;
                        default:
                            if (e >= '0' && e <= '7')
                            {
                                var octal = e - '0';
                                for (var k = 0; k < 2 && i < pdf.Length && pdf[i] >= '0' && pdf[i] <= '7'; k++)
                                    octal = octal * 8 + (pdf[i++] - '0');
                                text.Append((char)(octal & 0xFF));
                            }
                            else
                            {
                                text.Append(e);
                            }
                            break;
                    }
                    continue;
                }
                if (c == '(' && depth++ == 0)
                    continue;
                if (c == ')' && --depth == 0)
                    return text.ToString();
                text.Append(c);
            }
            throw new InvalidDataException("Unterminated string in the PDF.");
        }

        private byte[] EncryptionKey(byte[] id)
        {
            var material = Pad(OpenPassword).Concat(OwnerValue())
                .Concat(BitConverter.GetBytes(Permissions)).Concat(id).ToArray();
            var md5 = MD5.Create();
            var hash = md5.ComputeHash(material);
            for (var round = 0; round < 50; round++)
                hash = md5.ComputeHash(hash, 0, 16);
            return hash.Take(16).ToArray();
        }

        private byte[] OwnerValue()
        {
            var md5 = MD5.Create();
            var hash = md5.ComputeHash(Pad(OpenPassword));
            for (var round = 0; round < 50; round++)
                hash = md5.ComputeHash(hash);
            return Rc4Rounds(hash.Take(16).ToArray(), Pad(OpenPassword));
        }

        private byte[] UserValue(byte[] id)
        {
            var hash = MD5.Create().ComputeHash(Padding.Concat(id).ToArray());
            return Rc4Rounds(EncryptionKey(id), hash).Concat(new byte[16]).ToArray();
        }

        // RC4 with the key, then 19 times with the key's bytes xor-ed with the round number.
        private static byte[] Rc4Rounds(byte[] key, byte[] data)
        {
            var result = Rc4(key, data);
            for (var round = 1; round <= 19; round++)
                result = Rc4(key.Select(b => (byte)(b ^ round)).ToArray(), result);
            return result;
        }

        private static byte[] Pad(string password)
        {
            return Latin1.GetBytes(password).Take(32).Concat(Padding).Take(32).ToArray();
        }

        private static byte[] Rc4(byte[] key, byte[] data)
        {
            var s = Enumerable.Range(0, 256).Select(k => (byte)k).ToArray();
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + key[i % key.Length]) & 0xFF;
                var t = s[i]; s[i] = s[j]; s[j] = t;
            }
            var result = new byte[data.Length];
            for (int n = 0, i = 0, j = 0; n < data.Length; n++)
            {
                i = (i + 1) & 0xFF;
                j = (j + s[i]) & 0xFF;
                var t = s[i]; s[i] = s[j]; s[j] = t;
                result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xFF]);
            }
            return result;
        }

        private static string Hex(byte[] bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("X2", CultureInfo.InvariantCulture)));
        }
    }
}
