using System.IO;
using NUnit.Framework;

namespace EldeLio.Tests
{
    /// <summary>Tests that write files: each test gets a folder of its own under the temporary path, deleted after it.</summary>
    public abstract class DirectoryTests
    {
        /// <summary>The test's folder.</summary>
        protected string TestDirectory { get; private set; }

        [SetUp]
        public void CreateDirectory()
        {
            // A random name per test, so tests never share files. FullName makes the path
            // absolute.
            TestDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        [TearDown]
        public void DeleteDirectory()
        {
            // Recursive, so every file the test wrote goes with the folder. It throws if one is
            // still open.
            Directory.Delete(TestDirectory, true);
        }

        /// <summary>The file of that name in the test's folder.</summary>
        protected string PathTo(string name)
        {
            return Path.Combine(TestDirectory, name);
        }
    }
}
