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
        public const string PASSPORT = "Passport Reader";
        public const string LICENCE = "Licence Reader";
        public const string MRZ_INFOS = "L898902C3674081221204159";
        public const int HASH_VERIFIED = (int)SeldeLor.DG_RETURN_CODES.HASH_VERIFIED;
        public const int HASH_INCORRECT = (int)SeldeLor.DG_RETURN_CODES.HASH_INCORRECT;
        public const int HASH_NOT_VERIFIED = (int)SeldeLor.DG_RETURN_CODES.HASH_NOT_VERIFIED;
        public const int DG_READ_ERROR = (int)SeldeLor.DG_RETURN_CODES.DG_READ_ERROR;

        public static readonly string Sample = Path.Combine(AppContext.BaseDirectory, "readers");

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

        /// <summary>
        /// A new folder holding a copy of one of the sample readers, with its card.
        /// </summary>
        public static string CopyOf(string reader)
        {
            string folder = NewFolder(reader);
            foreach (string file in Directory.GetFiles(Path.Combine(Sample, reader)))
            {
                File.Copy(file, Path.Combine(folder, reader, Path.GetFileName(file)));
            }
            return folder;
        }

        /// <summary>
        /// Connects to a reader, of the sample folder unless another is given, and establishes BAC
        /// on the passport.
        /// </summary>
        public static SeldeLor Open(string reader, string folder = null)
        {
            Use(folder ?? Sample);
            SeldeLor card = new SeldeLor();
            card.connect(reader);
            if (reader == PASSPORT)
            {
                Assert.True(card.establishBAC(MRZ_INFOS));
            }
            return card;
        }

        /// <summary>
        /// Opens a copy of the sample passport whose file has been changed.
        /// </summary>
        public static SeldeLor OpenChanged(string file)
        {
            string folder = CopyOf(PASSPORT);
            File.AppendAllText(Path.Combine(folder, PASSPORT, file), "<");
            return Open(PASSPORT, folder);
        }
    }
}
