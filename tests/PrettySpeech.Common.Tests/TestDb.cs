using System;
using System.IO;

namespace PrettySpeech.Common.Tests
{
    public static class TestDb
    {
        /// <summary>
        /// A fresh db file path in a temp folder.
        /// </summary>
        public static string NewPath()
        {
            var folder = Path.Combine(Path.GetTempPath(), "prettyspeech-tests");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, Guid.NewGuid().ToString("N") + ".realm");
        }
    }
}
