// Shared by the stand-ins: where they keep their state.
using System;
using System.IO;

namespace BelveNex.Stubs
{
    public static class StubsData
    {
        /// <summary>The stand-ins' folder: STUBS_DATA, else a folder under the temp folder; the parts are joined below it.</summary>
        public static string Folder(params string[] parts)
        {
            string root = Environment.GetEnvironmentVariable("STUBS_DATA");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Path.GetTempPath(), "belvenex-stubs");
            string[] all = new string[parts.Length + 1];
            all[0] = root;
            parts.CopyTo(all, 1);
            return Path.Combine(all);
        }
    }
}
