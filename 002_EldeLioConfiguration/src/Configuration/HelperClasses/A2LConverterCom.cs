/*
 * Runs A2L conversion, comparison and decompression requests whose arguments arrive as one
 * semicolon-separated byte string. Each public entry point passes its command to ExecuteCommand.
 * ExecuteCommand checks that the node carries an Ecu extension, splits the data into arguments,
 * reads options from the third argument on, and hands the first two arguments and the derived file
 * types to the matching A2LConverter call. Failures before that call come back as results with
 * code -1 and a message, not as exceptions. The converter's result is then copied into an
 * A2LConverterComResult together with any "-o " output file name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio.Configuration.HelperClasses
{
  /// <summary>
  /// Extends the converter result with the file name taken from a "-o " argument, which is empty
  /// when no such argument was given.
  /// </summary>
  [ExcludeFromCodeCoverage]
  public class A2LConverterComResult : A2LConverterResult
  {
    public string OutputFileName { get; private set; }
    public A2LConverterComResult(A2LConverterCommand command, int code, string message, string output = "", string outputFile = "")
      : base(command, code, message, output)
    {
      OutputFileName = outputFile;
    }
  }

  [ExcludeFromCodeCoverage]
  public static class A2LConverterCom
  {
    public static A2LConverterComResult ConvertA2LToCfgInclude(byte[] data, IMalNode node)
    {
      return ExecuteCommand(A2LConverterCommand.Convert, data, node);
    }

    public static A2LConverterComResult DecompressCfgInclude(byte[] data, IMalNode node)
    {
      return ExecuteCommand(A2LConverterCommand.Decompress, data, node);
    }

    public static A2LConverterComResult CompareA2Ls(byte[] data, IMalNode node)
    {
      return ExecuteCommand(A2LConverterCommand.Compare, data, node);
    }

    private static A2LConverterComResult ExecuteCommand(A2LConverterCommand cmd, byte[] data, IMalNode node)
    {
      if (node == null)
        return new A2LConverterComResult(cmd, -1, "MalNode must not be null", "", "");
      Ecu ecu = node.Extension as Ecu;
      if (ecu == null)
        return new A2LConverterComResult(cmd, -1, "MalNode.Extension must be of type Ecu", "", "");
      string[] args;
      // A non-empty message or a null args array stops here, and the message becomes the result
      // text with code -1.
      string errMsg = GetArgsFromData(data, out args);
      if (!string.IsNullOrEmpty(errMsg) || args == null)
        return new A2LConverterComResult(cmd, -1, errMsg, "", "");
      // Positions are fixed: args[0] and args[1] are the two file paths, and every entry from
      // index 2 on is treated as an option.
      string a2lFile = args[0];
      string executableFile = args[1];
      string outputFileName = GetOptionConsoleOutputFromArgs(args);
      A2LConverterResult result;
      A2LConverter.FileType inputType = A2LConverter.FileType.Unknown;
      A2LConverter.FileType outputType = A2LConverter.FileType.Unknown;
      switch (cmd)
      {
        case A2LConverterCommand.Convert:
          outputType = GetConversionOutputTypeFromArgs(args);
          List<string> userArgs = new List<string>();
          // Extra files given as "-xetk:" arguments are forwarded only for .ccmi output and only
          // when the registry option is set; otherwise the list stays empty.
          if (outputType == A2LConverter.FileType.PlainCcmi || outputType == A2LConverter.FileType.ZlibCcmi)
          {
            if (LoggerObject.RegistryOption_XetkBinaryScriptSupported)
              userArgs = GetAdditionalFilesFromArgs(args);
          }
          result = A2LConverter.ConvertA2LToCfgInclude(node, ecu.GetPlugInDatalogVersion(), a2lFile, executableFile, outputType, userArgs, true, "");
          break;
        case A2LConverterCommand.Compare:
          result = A2LConverter.CompareA2Ls(a2lFile, executableFile, true);
          break;
        case A2LConverterCommand.Decompress:
          inputType = GetDecompressionInputTypeFromArgs(args);
          outputType = GetDecompressionOutputTypeFromArgs(args);
          result = A2LConverter.DecompressCfgInclude(node, a2lFile, executableFile, true, inputType, outputType);
          break;
        default:
          throw new Exception("Invalid command:" + cmd);
      }
      return new A2LConverterComResult(result.Command, result.ExitCode, result.Message, result.Output, outputFileName);
    }

    private static string GetArgsFromData(byte[] data, out string[] args)
    {
      args = null;
      if (data == null || data.Length == 0)
        return "Povided data is null";
      // Decodes with the system default code page, so the sender must encode the same way. Data
      // without any ';' is rejected, which means a split that gets this far yields at least two
      // parts.
      string concatArgs = Encoding.Default.GetString(data);
      if (string.IsNullOrEmpty(concatArgs) || !concatArgs.Contains(";"))
        return "Provided data is invalid";
      args = concatArgs.Split(';');
      if (args.Length < 2)
        return "Too few arguments in data";
      return string.Empty;
    }

    private static string GetOptionConsoleOutputFromArgs(string[] args)
    {
      if (args.Length <= 2)
        return string.Empty;
      string outputFileName = string.Empty;
      for (int i = 2; i < args.Length; i++)
      {
        // The first option that begins with "-o " wins and its prefix is cut off, so "-o
        // result.txt" gives "result.txt".
        if (args[i].StartsWith("-o "))
        {
          outputFileName = args[i].Substring(3);
          break;
        }
      }
      return outputFileName;
    }

    private static A2LConverter.FileType GetConversionOutputTypeFromArgs(string[] args)
    {
      // The output kind follows the second path's extension, compared exactly and case-sensitively
      // with ".ccmi", and the first option containing "-z" or "-i" picks compressed or plain. For
      // example, "in.a2l;out.ccmi;-i" gives PlainCcmi, and no option at all gives the compressed
      // type.
      bool isXetk = Path.GetExtension(args[1]) == ".ccmi";
      if (args.Length <= 2)
        return (!isXetk) ? A2LConverter.FileType.ZlibCfgInclude : A2LConverter.FileType.ZlibCcmi;
      for (int i = 2; i < args.Length; i++)
      {
        if (args[i].Contains("-z"))
          return (!isXetk) ? A2LConverter.FileType.ZlibCfgInclude : A2LConverter.FileType.ZlibCcmi;
        else if (args[i].Contains("-i"))
          return (!isXetk) ? A2LConverter.FileType.PlainCfgInclude : A2LConverter.FileType.PlainCcmi;
      }
      return (!isXetk) ? A2LConverter.FileType.ZlibCfgInclude : A2LConverter.FileType.ZlibCcmi;
    }

    private static A2LConverter.FileType GetDecompressionInputTypeFromArgs(string[] args)
    {
      // For decompression, the first path's extension picks the compressed input type and the
      // second path's extension picks the plain output type.
      return Path.GetExtension(args[0]) != ".ccmi" ? A2LConverter.FileType.ZlibCfgInclude : A2LConverter.FileType.ZlibCcmi;
    }

    private static A2LConverter.FileType GetDecompressionOutputTypeFromArgs(string[] args)
    {
      return Path.GetExtension(args[1]) != ".ccmi" ? A2LConverter.FileType.PlainCfgInclude : A2LConverter.FileType.PlainCcmi;
    }

    private static List<string> GetAdditionalFilesFromArgs(string[] args)
    {
      List<string> resultList = new List<string>();
      if (args.Length <= 2)
        return resultList;
      for (int i = 2; i < args.Length; i++)
      {
        // Strips the six-character "-xetk:" prefix, so "-xetk:a.bin" adds "a.bin"; argument order
        // is kept.
        if (args[i].StartsWith("-xetk:"))
          resultList.Add(args[i].Substring(6));
      }
      return resultList;
    }
  }
}
