using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

// The repository keeps its workspace and session files under the shared temp folder, so test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RecordingApp.Core.Tests
{
    /// <summary>
    /// xunit runs the tests in an AppDomain of its own, where Assembly.GetEntryAssembly() is null; the error
    /// reporters read the entry assembly's version as in the program, so this exe's empty Main is run once there.
    /// </summary>
    public static class TestProgram
    {
        public static void Main()
        {
        }

        public static void EnsureEntryAssembly()
        {
            lock (typeof(TestProgram))
            {
                if (Assembly.GetEntryAssembly() == null)
                    AppDomain.CurrentDomain.ExecuteAssembly(typeof(TestProgram).Assembly.Location);
            }
        }

        /// <summary>
        /// The error reports the Raygun stand-in has written so far, as text.
        /// </summary>
        public static IEnumerable<string> RaygunReports()
        {
            var folder = Path.Combine(Path.GetTempPath(), "RaygunReports");
            return Directory.Exists(folder) ? Directory.GetFiles(folder).Select(File.ReadAllText).ToList() : new List<string>();
        }
    }
}
