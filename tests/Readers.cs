using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SeldeLor.Tests
{
    /// <summary>
    /// Points the native stand-ins at a folder of readers. .NET's own environment does not reach
    /// the native getenv on Linux, so libc's setenv is called.
    /// </summary>
    internal static class Readers
    {
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        public static void Use(string folder)
        {
            setenv("SELDELOR_READERS", folder, 1);
        }

        /// <summary>
        /// A new folder holding an empty sub-folder for each name given.
        /// </summary>
        public static string NewFolder(params string[] readers)
        {
            string folder = Directory.CreateTempSubdirectory("seldelor").FullName;
            foreach (string reader in readers)
            {
                Directory.CreateDirectory(Path.Combine(folder, reader));
            }
            return folder;
        }
    }
}
