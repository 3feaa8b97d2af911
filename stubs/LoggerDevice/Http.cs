// Stand-in for the data logger's web interface: the HTTP plumbing (answers, multipart/form-data uploads).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LoggerDevice
{
    internal sealed class UploadedFile
    {
        public string Name;
        public byte[] Content;
    }

    internal static class Http
    {
        public static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        public static void SendJson(HttpListenerResponse response, int status, JToken json)
        {
            Send(response, status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json.ToString(Formatting.None)));
        }

        public static string QuoteIfNeeded(string fileName)
        {
            bool token = fileName.Length > 0 && fileName.All(c => c > ' ' && c < 127 && "()<>@,;:\\\"/[]?={}".IndexOf(c) < 0);
            return token ? fileName : "\"" + fileName.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        // The file sent in the form field fieldName of a multipart/form-data body, or null.
        public static UploadedFile ReadMultipartFile(HttpListenerRequest request, string fieldName)
        {
            string boundary = Parameter(request.ContentType ?? "", "boundary");
            if (string.IsNullOrEmpty(boundary)) return null;

            byte[] body;
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }

            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            byte[] nextDelimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary);
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");

            int position = IndexOf(body, delimiter, 0);
            while (position >= 0)
            {
                int partStart = position + delimiter.Length + 2;  // past the delimiter and its CRLF ("--" closes)
                int partEnd = IndexOf(body, nextDelimiter, partStart);
                int contentStart = IndexOf(body, headerEnd, partStart);
                if (partEnd < 0 || contentStart < 0 || contentStart > partEnd) return null;

                string headers = Encoding.UTF8.GetString(body, partStart, contentStart - partStart);
                string disposition = headers.Split(new[] { "\r\n" }, StringSplitOptions.None)
                    .FirstOrDefault(line => line.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase)) ?? "";
                if (Parameter(disposition, "name") == fieldName)
                {
                    contentStart += headerEnd.Length;
                    // The text after the two apostrophes is percent-decoded as UTF-8, whatever
                    // charset the value names, so a filename* declared in another charset, such as
                    // ISO-8859-1, is not decoded as that charset would give it.
                    string fileNameStar = Parameter(disposition, "filename*");
                    return new UploadedFile
                    {
                        Name = fileNameStar != null
                            ? Uri.UnescapeDataString(fileNameStar.Substring(fileNameStar.IndexOf("''", StringComparison.Ordinal) + 2))
                            : Parameter(disposition, "filename") ?? fieldName,
                        Content = body.Skip(contentStart).Take(partEnd - contentStart).ToArray()
                    };
                }
                position = partEnd + 2;
            }
            return null;
        }

        // The value of "name=value" or name="value" in a header such as Content-Type or Content-Disposition.
        private static string Parameter(string header, string name)
        {
            // Splitting on every ';' ignores quoting, even though the header syntax lets a quoted
            // value hold ';'. So filename="a;b.txt" is cut at the ';' and comes back as "a with
            // its opening quote still on.
            foreach (string part in header.Split(';').Skip(1))
            {
                int equals = part.IndexOf('=');
                if (equals < 0 || !part.Substring(0, equals).Trim().Equals(name, StringComparison.OrdinalIgnoreCase)) continue;

                string value = part.Substring(equals + 1).Trim();
                return value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"' ? value.Substring(1, value.Length - 2) : value;
            }
            return null;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }
    }
}
