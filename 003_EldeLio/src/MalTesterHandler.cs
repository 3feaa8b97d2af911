/*
 * NUnit builds this fixture once and its constructor does all the setup. It first hooks assembly
 * resolution so the MalTester library can be found in a folder outside the build output. It then
 * creates the tester and loads it from the test assembly's own folder, keeping the result in a
 * static field that tests read through Tester. Each helper reads a node parameter and casts it
 * inside Assert.DoesNotThrow, so a missing or wrongly typed parameter shows up as a test failure.
 */
using CALVETIX.IPEmotion.Acquisition.MalTester;
using CALVETIX.IPEmotion.Acquisition.MalTestApi;
using NUnit.Framework;
using System;
using System.IO;
using System.Reflection;

namespace EldeLio.Configuration.Tests
{
  /// <summary>
  /// SetUp fixture for all tests. The tester is loaded before the first test is run.
  /// </summary>
  [SetUpFixture]
  public class MalTesterHandler
  {
    private static MalTester _tester;

    /// <summary>
    /// Runs only when the garbage collector finalizes this instance and detaches the resolve
    /// handler at that point.
    /// </summary>
    ~MalTesterHandler()
    {
      AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
    }
    public MalTesterHandler()
    {
      //prevent multi subscription
      AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
      AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
      // The test assembly's folder gets a trailing separator before it is passed to LoadMal, for
      // example C:\build\ rather than C:\build.
      var sourceDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
      sourceDirectory += Path.DirectorySeparatorChar;

      Init(sourceDirectory);
    }

    /// <summary>
    /// The runtime calls this only after a normal load fails; returning null for any other assembly
    /// lets that failure stand.
    /// </summary>
    private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
    {
      if (args.Name.Contains("CALVETIX.IPEmotion.Acquisition.MalTester"))
      {
        // The relative path resolves against the process's current working directory, not against
        // the test assembly's location.
        var directory = @"..\..\External\Tester";
        directory = Path.GetFullPath(directory);
        Assert.IsTrue(Directory.Exists(directory));
        // GetFullPath normally drops the trailing separator, so one is added before the file name
        // is appended.
        if (!directory.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
          directory += Path.DirectorySeparatorChar;
        }

        var filepath = directory + "CALVETIX.IPEmotion.Acquisition.MalTester.dll";
        Assert.IsTrue(File.Exists(filepath));
        return Assembly.LoadFrom(filepath);
      }
      return null;
    }

    private void Init(string sourceDirectory)
    {
      _tester = new MalTester();
      // When LoadMal reports false the field becomes null, and the assertion below then fails the
      // whole setup.
      if (!_tester.LoadMal(sourceDirectory, "31434145-0001-14F0-3143-414520202020"))
        _tester = null;

      Assert.IsNotNull(_tester);
    }

    public static MalTester Tester => _tester;

    public static bool GetParameterBool(IMalTestNode malNode, string parameterName)
    {
      var value = false;
      // Unboxing needs the exact boxed type, so a parameter stored as int makes the byte, ushort
      // or uint casts throw InvalidCastException.
      Assert.DoesNotThrow(() => value = (bool)malNode.GetParameterValue(parameterName));
      return value;
    }
    public static byte GetParameterByte(IMalTestNode malNode, string parameterName)
    {
      byte value = 0;
      Assert.DoesNotThrow(() => value = (byte)malNode.GetParameterValue(parameterName));
      return value;
    }

    public static ushort GetParameterUshort(IMalTestNode malNode, string parameterName)
    {
      ushort value = 0;
      Assert.DoesNotThrow(() => value = (ushort)malNode.GetParameterValue(parameterName));
      return value;
    }

    public static uint GetParameterUint(IMalTestNode malNode, string parameterName)
    {
      uint value = 0;
      Assert.DoesNotThrow(() => value = (uint)malNode.GetParameterValue(parameterName));
      return value;
    }

    public static double GetParameterDouble(IMalTestNode malNode, string parameterName)
    {
      double value = 0;
      Assert.DoesNotThrow(() => value = (double)malNode.GetParameterValue(parameterName));
      return value;
    }

    public static string GetParameterString(IMalTestNode malNode, string parameterName)
    {
      var value = string.Empty;
      // A null parameter value throws on ToString, which DoesNotThrow records as a failure.
      Assert.DoesNotThrow(() => value = malNode.GetParameterValue(parameterName).ToString());
      return value;
    }
  }
}
