using System;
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
    }
}
