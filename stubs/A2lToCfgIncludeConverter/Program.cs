// Stand-in for the maker's A2lToCfgIncludeConverter.exe, which EldeLio.Configuration.HelperClasses.A2LConverter starts
// with these command lines:
//   convert "in.a2l" "out.cfginclude" -z|-i [-n "name"] [-l <compatible versions>]
//   decompress "in.cfginclude" "out.cfginclude"
//   compare "first.a2l" "second.a2l" [-v]
// convert reads the A2L's MEASUREMENTs (and the EPK of MOD_PAR) and writes the cfginclude in the datalog.cfg format
// (ISO-8859-1, CRLF, two-space indent): a settings section with compatible_versions (-l) and version (the EPK), then one
// <signal> per MEASUREMENT in <signals>, namespace = the -n name; -z compresses it with zlib, -i leaves it plain.
// decompress undoes -z. compare lists the MEASUREMENTs that are only in one file or differ (each one with -v).
// Exit codes, as the plug-in's Ecu reads them: 0 done, 1 conversion, 2 decompression, 3 comparison failed; the reason
// goes to standard error, what was done to standard output ("Warning" there for an A2L without MEASUREMENT).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace A2lToCfgIncludeConverter
{
    internal static class Program
    {
        private const string Usage = "usage: A2lToCfgIncludeConverter.exe convert <in.a2l> <out.cfginclude> -z|-i [-n <name>] [-l <versions>]"
            + " | decompress <in.cfginclude> <out.cfginclude> | compare <first.a2l> <second.a2l> [-v]";

        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        private static int Main(string[] args)
        {
            string command = args.Length >= 3 ? args[0] : string.Empty;
            try
            {
                switch (command)
                {
                    case "convert":
                        Convert(args);
                        break;
                    case "decompress":
                        byte[] plain = Unzlib(File.ReadAllBytes(args[1]), args[1]);
                        File.WriteAllBytes(args[2], plain);
                        Console.WriteLine("Decompressed " + args[1] + " to " + args[2]);
                        break;
                    case "compare":
                        Compare(args[1], args[2], args.Contains("-v"));
                        break;
                    default:
                        throw new ArgumentException(Usage);
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Error: " + e.Message);
                return command == "decompress" ? 2 : command == "compare" ? 3 : 1;
            }
        }

        private sealed class Measurement
        {
            public string Name, LongIdentifier, DataType, Conversion, Lower, Upper, Address;

            public string Describe() => $"{DataType} {Conversion} [{Lower}, {Upper}] at {Address ?? "no address"}";
        }

        private sealed class A2l
        {
            public string Epk;
            public readonly List<Measurement> Measurements = new List<Measurement>();
        }

        private struct Token
        {
            public string Text;
            public bool Quoted;
            public int Line;
        }

        private static void Convert(string[] args)
        {
            string Option(string name)
            {
                int index = Array.IndexOf(args, name, 3);
                return index > 0 && index + 1 < args.Length ? args[index + 1] : null;
            }
            bool zlib = args.Contains("-z");
            if (!zlib && !args.Contains("-i"))
            {
                throw new ArgumentException("convert needs -z or -i\n" + Usage);
            }
            A2l a2l = Read(args[1]);
            string name = Option("-n");
            string versions = Option("-l");

            var text = new StringBuilder();
            void Line(int depth, string s) => text.Append(' ', 2 * depth).Append(s).Append("\r\n");
            if (versions != null || a2l.Epk != null)
            {
                Line(0, "<settings>");
                if (versions != null) Line(1, "compatible_versions=" + versions);
                if (a2l.Epk != null) Line(1, "version='" + a2l.Epk + "'");
                Line(0, "</settings>");
            }
            Line(0, "<signals>");
            foreach (Measurement m in a2l.Measurements)
            {
                Line(1, "<signal>");
                Line(2, "name='" + m.Name + "'");
                if (!string.IsNullOrEmpty(name)) Line(2, "namespace='" + name + "'");
                Line(2, "comment='" + m.LongIdentifier + "'");
                Line(2, "datatype=" + m.DataType);
                Line(2, "conversion='" + m.Conversion + "'");
                Line(2, "min=" + m.Lower);
                Line(2, "max=" + m.Upper);
                if (m.Address != null) Line(2, "address=" + m.Address);
                Line(1, "</signal>");
            }
            Line(0, "</signals>");

            byte[] bytes = Latin1.GetBytes(text.ToString());
            File.WriteAllBytes(args[2], zlib ? Zlib(bytes) : bytes);
            if (a2l.Measurements.Count == 0)
            {
                Console.WriteLine("Warning: " + args[1] + " holds no MEASUREMENT");
            }
            Console.WriteLine($"Converted {args[1]} ({a2l.Measurements.Count} MEASUREMENT) to {args[2]}{(zlib ? " (zlib)" : string.Empty)}");
        }

        private static void Compare(string first, string second, bool verbose)
        {
            Dictionary<string, Measurement> a = Measurements(first), b = Measurements(second);
            var differences = new List<string>();
            foreach (Measurement m in a.Values)
            {
                if (!b.TryGetValue(m.Name, out Measurement other))
                {
                    differences.Add("MEASUREMENT " + m.Name + " only in " + first);
                }
                else if (m.Describe() != other.Describe())
                {
                    differences.Add("MEASUREMENT " + m.Name + " differs: " + m.Describe() + " / " + other.Describe());
                }
            }
            differences.AddRange(b.Keys.Where(x => !a.ContainsKey(x)).Select(x => "MEASUREMENT " + x + " only in " + second));
            if (verbose)
            {
                differences.ForEach(Console.WriteLine);
            }
            Console.WriteLine($"{differences.Count} difference(s) between {first} and {second}");
        }

        private static Dictionary<string, Measurement> Measurements(string file)
        {
            var result = new Dictionary<string, Measurement>();
            Read(file).Measurements.ForEach(x => result[x.Name] = x);
            return result;
        }

        /// <summary>The A2L's MEASUREMENTs and EPK; /begin and /end must pair up.</summary>
        private static A2l Read(string file)
        {
            List<Token> tokens = Tokenize(File.ReadAllText(file, Latin1), file);
            var a2l = new A2l();
            var open = new Stack<Token>();
            Measurement measurement = null;
            for (int i = 0; i < tokens.Count; i++)
            {
                Token token = tokens[i];
                string block = open.Count > 0 ? open.Peek().Text : string.Empty;
                if (token.Text == "/begin" && !token.Quoted)
                {
                    Token keyword = Next(tokens, ref i, file);
                    open.Push(keyword);
                    if (keyword.Text == "MEASUREMENT")
                    {
                        measurement = new Measurement
                        {
                            Name = Next(tokens, ref i, file).Text, LongIdentifier = Next(tokens, ref i, file).Text,
                            DataType = Next(tokens, ref i, file).Text, Conversion = Next(tokens, ref i, file).Text
                        };
                        Next(tokens, ref i, file); // resolution
                        Next(tokens, ref i, file); // accuracy
                        measurement.Lower = Next(tokens, ref i, file).Text;
                        measurement.Upper = Next(tokens, ref i, file).Text;
                        a2l.Measurements.Add(measurement);
                    }
                }
                else if (token.Text == "/end" && !token.Quoted)
                {
                    Token keyword = Next(tokens, ref i, file);
                    if (keyword.Text != block)
                    {
                        throw new InvalidDataException($"{file}({keyword.Line}): /end {keyword.Text} does not close "
                            + (open.Count == 0 ? "any /begin" : $"/begin {block} of line {open.Peek().Line}"));
                    }
                    open.Pop();
                }
                else if (block == "MEASUREMENT" && token.Text == "ECU_ADDRESS")
                {
                    measurement.Address = Next(tokens, ref i, file).Text;
                }
                else if (block == "MOD_PAR" && token.Text == "EPK")
                {
                    a2l.Epk = Next(tokens, ref i, file).Text;
                }
            }
            if (open.Count > 0)
            {
                throw new InvalidDataException($"{file}({open.Peek().Line}): /begin {open.Peek().Text} is not closed");
            }
            return a2l;
        }

        private static Token Next(List<Token> tokens, ref int i, string file)
        {
            if (++i >= tokens.Count)
            {
                throw new InvalidDataException(file + ": unexpected end of file");
            }
            return tokens[i];
        }

        /// <summary>ASAP2 tokens: words and "strings" (\" inside), without /* */ and // comments.</summary>
        private static List<Token> Tokenize(string text, string file)
        {
            var tokens = new List<Token>();
            int line = 1;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\n')
                {
                    line++;
                }
                else if (char.IsWhiteSpace(c))
                {
                }
                else if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
                {
                    int end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    if (end < 0)
                    {
                        throw new InvalidDataException($"{file}({line}): comment is not closed");
                    }
                    line += text.Substring(i, end - i).Count(x => x == '\n');
                    i = end + 1;
                }
                else if (c == '/' && i + 1 < text.Length && text[i + 1] == '/')
                {
                    while (i + 1 < text.Length && text[i + 1] != '\n') i++;
                }
                else if (c == '"')
                {
                    var s = new StringBuilder();
                    int start = line;
                    for (i++; i < text.Length && text[i] != '"'; i++)
                    {
                        if (text[i] == '\\' && i + 1 < text.Length) i++;
                        if (text[i] == '\n') line++;
                        s.Append(text[i]);
                    }
                    if (i >= text.Length)
                    {
                        throw new InvalidDataException($"{file}({start}): string is not closed");
                    }
                    tokens.Add(new Token { Text = s.ToString(), Quoted = true, Line = start });
                }
                else
                {
                    int start = i;
                    while (i + 1 < text.Length && !char.IsWhiteSpace(text[i + 1]) && text[i + 1] != '"') i++;
                    tokens.Add(new Token { Text = text.Substring(start, i - start + 1), Line = line });
                }
            }
            return tokens;
        }

        /// <summary>zlib (RFC 1950): header, deflate data, Adler-32 of the data.</summary>
        private static byte[] Zlib(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                output.WriteByte(0x78);
                output.WriteByte(0x9C);
                using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
                {
                    deflate.Write(data, 0, data.Length);
                }
                uint adler = Adler32(data);
                output.Write(new[] { (byte)(adler >> 24), (byte)(adler >> 16), (byte)(adler >> 8), (byte)adler }, 0, 4);
                return output.ToArray();
            }
        }

        private static byte[] Unzlib(byte[] data, string file)
        {
            if (data.Length < 6 || (data[0] & 0x0F) != 8 || (data[0] << 8 | data[1]) % 31 != 0 || (data[1] & 0x20) != 0)
            {
                throw new InvalidDataException(file + " is not zlib compressed");
            }
            using (var deflate = new DeflateStream(new MemoryStream(data, 2, data.Length - 6), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                deflate.CopyTo(output);
                byte[] plain = output.ToArray();
                int n = data.Length;
                if (Adler32(plain) != (uint)(data[n - 4] << 24 | data[n - 3] << 16 | data[n - 2] << 8 | data[n - 1]))
                {
                    throw new InvalidDataException(file + ": checksum does not match");
                }
                return plain;
            }
        }

        private static uint Adler32(byte[] data)
        {
            uint a = 1, b = 0;
            foreach (byte x in data)
            {
                a = (a + x) % 65521;
                b = (b + a) % 65521;
            }
            return b << 16 | a;
        }
    }
}
