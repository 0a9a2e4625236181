// Stand-in for Windows' network-drive functions (WNetAddConnection2, WNetCancelConnection2) and
// the file servers behind them. The share \\server\share is the folder
// STUBS_DATA/shares/<server>/<share>/; a server with the file STUBS_DATA/shares/<server>/users.txt
// (lines user:password) takes only those logons. The mappings are the lines of
// STUBS_DATA/drives/mappings.txt: drive, remote path, persistent (yes/no) and user,
// tab-separated. Each refusal answers Windows' code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace BelveNex.Stubs.Windows
{
    /// <summary>
    /// The calls that map and unmap network drives.
    /// </summary>
    public static class Mpr
    {
        public const int CONNECT_UPDATE_PROFILE = 1;

        public const int ERROR_BAD_NETPATH = 53;
        public const int ERROR_BAD_NET_NAME = 67;
        public const int ERROR_ALREADY_ASSIGNED = 85;
        public const int ERROR_INVALID_PASSWORD = 86;
        public const int ERROR_BAD_DEVICE = 1200;
        public const int ERROR_LOGON_FAILURE = 1326;
        public const int ERROR_NOT_CONNECTED = 2250;

        private static string Mappings
        {
            get { return StubsData.Folder("drives", "mappings.txt"); }
        }

        /// <summary>
        /// Maps a drive ("Z:") to a share; CONNECT_UPDATE_PROFILE keeps it across logons. Returns
        /// 0 or the error code.
        /// </summary>
        public static int WNetAddConnection2(string localName, string remoteName, string password, string userName, int flags)
        {
            if (localName == null || !Regex.IsMatch(localName, "^[A-Za-z]:$"))
                return ERROR_BAD_DEVICE;
            List<string[]> mappings = Read();
            if (mappings.Any(m => string.Equals(m[0], localName, StringComparison.OrdinalIgnoreCase)))
                return ERROR_ALREADY_ASSIGNED;

            Match path = Regex.Match((remoteName ?? "").Replace('/', '\\').TrimEnd('\\'), @"^\\\\([^\\]+)\\([^\\]+)$");
            if (!path.Success)
                return ERROR_BAD_NET_NAME;
            string server = StubsData.Folder("shares", path.Groups[1].Value);
            if (!Directory.Exists(server))
                return ERROR_BAD_NETPATH;
            if (!Directory.Exists(Path.Combine(server, path.Groups[2].Value)))
                return ERROR_BAD_NET_NAME;

            string users = Path.Combine(server, "users.txt");
            if (File.Exists(users))
            {
                string[] logon = File.ReadAllLines(users).Select(l => l.Split(new[] { ':' }, 2))
                    .FirstOrDefault(u => string.Equals(u[0], userName, StringComparison.OrdinalIgnoreCase));
                if (logon == null)
                    return ERROR_LOGON_FAILURE;
                if (logon.Length < 2 || logon[1] != (password ?? ""))
                    return ERROR_INVALID_PASSWORD;
            }

            mappings.Add(new[] { localName.ToUpperInvariant(), path.Value, (flags & CONNECT_UPDATE_PROFILE) != 0 ? "yes" : "no", userName ?? "" });
            Write(mappings);
            return 0;
        }

        /// <summary>
        /// Removes a drive's mapping: 0, or ERROR_NOT_CONNECTED when it is not mapped.
        /// </summary>
        public static int WNetCancelConnection2(string name)
        {
            List<string[]> mappings = Read();
            if (mappings.RemoveAll(m => string.Equals(m[0], name, StringComparison.OrdinalIgnoreCase)) == 0)
                return ERROR_NOT_CONNECTED;
            Write(mappings);
            return 0;
        }

        private static List<string[]> Read()
        {
            if (!File.Exists(Mappings))
                return new List<string[]>();
            return File.ReadAllLines(Mappings).Where(l => l.Length > 0).Select(l => l.Split('\t')).ToList();
        }

        private static void Write(List<string[]> mappings)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Mappings));
            File.WriteAllLines(Mappings, mappings.Select(m => string.Join("\t", m)));
        }
    }
}
