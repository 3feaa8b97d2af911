/*
 * Collects written text in memory instead of a file: writes pass through a two-space indenting
 * writer with CRLF line endings into a Latin-1 stream. Every write is flushed at once, so
 * GetOutput always returns all text written so far, and Clear empties the buffer for reuse.
 */
using System.IO;
using System.Text;
using System.CodeDom.Compiler;

namespace EldeLio.Configuration.Tests
{
  public class TestWriter: IWriter
  {
    readonly MemoryStream _mw = new MemoryStream();
    readonly StreamWriter _sw;
    readonly IndentedTextWriter _iw;

    public TestWriter()
    {
      // This encoding must match the one in GetOutput; characters outside Latin-1 are stored as
      // '?'.
      _sw = new StreamWriter(_mw, Encoding.GetEncoding("ISO-8859-1"));
      _iw = new IndentedTextWriter(_sw, "  ") { NewLine = "\r\n" };
    }
    public void WriteText(string value)
    {
      // Writes the value without the current indentation prefix.
      _iw.WriteLineNoTabs(value);
      _iw.Flush();
    }
    public void WriteLine(string value)
    {
      _iw.WriteLine(value);
      _iw.Flush();
    }
    public void WriteLine(string format, object obj1)
    {
      _iw.WriteLine(format, obj1);
      _iw.Flush();
    }
    public void WriteLine(string format, object obj1, object obj2)
    {
      _iw.WriteLine(format, obj1, obj2);
      _iw.Flush();
    }
    public void WriteLine(string format, object obj1, object obj2, object obj3)
    {
      _iw.WriteLine(format, obj1, obj2, obj3);
      _iw.Flush();
    }
    public int Indent
    {
      get { return _iw.Indent; }
      set { _iw.Indent = value; }
    }

    public void Dispose()
    {
      _iw.Dispose();
      _sw.Dispose();
    }

    public string GetOutput()
    {
      // MemoryStream.ToArray still works after the stream is closed, so output stays readable
      // after Dispose.
      return Encoding.GetEncoding("ISO-8859-1").GetString(_mw.ToArray());
    }

    public void Clear()
    {
      // Truncating also moves the position back to 0, so the next write starts at the beginning.
      _mw.SetLength(0);
    }
  }
}
