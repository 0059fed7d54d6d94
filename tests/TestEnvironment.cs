using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brasatro.Tests
{
    /// <summary>
    /// Folders of the tests' own for the variables Windows sets and Linux lacks (PROGRAMDATA, USERPROFILE, TEMP).
    /// </summary>
    internal static class TestEnvironment
    {
        internal static readonly string Root = Path.Combine(Path.GetTempPath(), "brasatro-tests-" + Guid.NewGuid().ToString("N"));

        static TestEnvironment()
        {
            foreach (string name in new[] { "PROGRAMDATA", "USERPROFILE", "TEMP", "tmp" })
            {
                Environment.SetEnvironmentVariable(name, Path.Combine(Root, name));
            }
            Directory.CreateDirectory(Path.Combine(Root, "USERPROFILE", "AppData"));
            Directory.CreateDirectory(Path.Combine(Root, "TEMP"));
        }

        internal static void Ensure()
        {
        }
    }
}
