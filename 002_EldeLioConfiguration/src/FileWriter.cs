/*
 * Writes text to a file in ISO-8859-1 with CRLF line endings, prefixing each WriteLine with two
 * spaces per Indent level, while WriteText skips that prefix. Callers raise or lower Indent
 * between writes to nest entries, and must call Dispose so that the buffered text is flushed and
 * the file is closed.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Text;

namespace EldeLio
{
    public class FileWriter : IWriter, IDisposable
    {
        /// <summary>
        /// Stream um die geordnete Datei zu erzeugen.
        /// </summary>
        private readonly StreamWriter _sw;

        /// <summary>
        /// Writer um die eigentlichen Einträge der geordneten Datei eingerückt zu schreiben (Einrückung mit zwei Leerzeichen).
        /// </summary>
        private readonly IndentedTextWriter _iw;

        public FileWriter(string path)
        {
            // Passing false truncates an existing file rather than appending to it.
            _sw = new StreamWriter(path, false, Encoding.GetEncoding("ISO-8859-1"));
            // CRLF is set explicitly so that line endings do not depend on the platform.
            _iw = new IndentedTextWriter(_sw, "  ") { NewLine = "\r\n" };
        }

        public void WriteText(string s)
        {
            _iw.WriteLineNoTabs(s);
        }

        public void WriteLine(string s)
        {
            _iw.WriteLine(s);
        }

        public void WriteLine(string format, object obj1)
        {
            _iw.WriteLine(format, obj1);
        }

        public void WriteLine(string format, object obj1, object obj2)
        {
            _iw.WriteLine(format, obj1, obj2);
        }

        public void WriteLine(string format, object obj1, object obj2, object obj3)
        {
            _iw.WriteLine(format, obj1, obj2, obj3);
        }

        /// <summary>
        /// A new level applies only to lines written afterwards, and IndentedTextWriter treats a
        /// negative value as zero.
        /// </summary>
        public int Indent { get => _iw.Indent; set => _iw.Indent = value; }

        public void Dispose()
        {
            _iw.Dispose();
            _sw.Dispose();
        }
    }
}
