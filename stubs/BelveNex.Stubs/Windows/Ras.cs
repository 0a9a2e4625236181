// Stand-in for Windows' remote access service (RAS): dial-up through a phonebook, and the open
// connections. The phonebook is the INI file STUBS_DATA/ras/rasphone.pbk: a section
// [entry name] per connection, with its PhoneNumber=. The open connections are the lines of
// STUBS_DATA/ras/connections.txt: handle, entry name (the number when dialled without an
// entry), number and user, tab-separated. The far end answers every call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BelveNex.Stubs.Windows
{
    /// <summary>
    /// An open connection, as RAS lists it.
    /// </summary>
    public class RasConnection
    {
        public IntPtr Handle { get; set; }

        public string EntryName { get; set; }
    }

    /// <summary>
    /// The RAS calls of a dial-up client: dial, list, hang up, error text.
    /// </summary>
    public static class Ras
    {
        public const int ERROR_INVALID_HANDLE = 6;
        public const int ERROR_INVALID_PARAMETER = 87;
        public const int ERROR_CANNOT_OPEN_PHONEBOOK = 621;
        public const int ERROR_CANNOT_FIND_PHONEBOOK_ENTRY = 623;

        private static readonly Dictionary<int, string> texts = new Dictionary<int, string>
        {
            { ERROR_INVALID_HANDLE, "The connection handle is not valid." },
            { ERROR_INVALID_PARAMETER, "No phone book entry or phone number was given." },
            { ERROR_CANNOT_OPEN_PHONEBOOK, "The phone book file could not be opened." },
            { ERROR_CANNOT_FIND_PHONEBOOK_ENTRY, "The phone book has no entry by that name." }
        };

        private static string Connections
        {
            get { return StubsData.Folder("ras", "connections.txt"); }
        }

        /// <summary>
        /// Dials a phonebook entry, or the phone number when no entry is given. Returns 0 with the
        /// new connection's handle, or the error code.
        /// </summary>
        public static int RasDial(string entryName, string phoneNumber, string userName, string password, out IntPtr connection)
        {
            connection = IntPtr.Zero;
            if (!string.IsNullOrEmpty(entryName))
            {
                string phonebook = StubsData.Folder("ras", "rasphone.pbk");
                if (!File.Exists(phonebook))
                    return ERROR_CANNOT_OPEN_PHONEBOOK;
                string section = null;
                string name = null;
                foreach (string raw in File.ReadAllLines(phonebook))
                {
                    string line = raw.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        section = line.Substring(1, line.Length - 2);
                        if (name == null && string.Equals(section, entryName, StringComparison.OrdinalIgnoreCase))
                            name = section;
                    }
                    else if (name != null && section == name && line.StartsWith("PhoneNumber=", StringComparison.OrdinalIgnoreCase))
                    {
                        phoneNumber = line.Substring("PhoneNumber=".Length).Trim();
                    }
                }
                if (name == null)
                    return ERROR_CANNOT_FIND_PHONEBOOK_ENTRY;
                entryName = name;
            }
            else if (string.IsNullOrEmpty(phoneNumber))
            {
                return ERROR_INVALID_PARAMETER;
            }

            List<string[]> open = Read();
            int handle = open.Select(c => int.Parse(c[0])).DefaultIfEmpty(0).Max() + 1;
            open.Add(new[] { handle.ToString(), string.IsNullOrEmpty(entryName) ? phoneNumber : entryName, phoneNumber ?? "", userName ?? "" });
            Write(open);
            connection = new IntPtr(handle);
            return 0;
        }

        /// <summary>
        /// The open connections.
        /// </summary>
        public static RasConnection[] RasEnumConnections()
        {
            return Read().Select(c => new RasConnection { Handle = new IntPtr(int.Parse(c[0])), EntryName = c[1] }).ToArray();
        }

        /// <summary>
        /// Ends a connection: 0, or ERROR_INVALID_HANDLE when it is not open.
        /// </summary>
        public static int RasHangUp(IntPtr connection)
        {
            List<string[]> open = Read();
            if (open.RemoveAll(c => c[0] == connection.ToString()) == 0)
                return ERROR_INVALID_HANDLE;
            Write(open);
            return 0;
        }

        /// <summary>
        /// The text of an error code.
        /// </summary>
        public static string RasGetErrorString(int code)
        {
            string text;
            return texts.TryGetValue(code, out text) ? text : "Remote access error " + code + ".";
        }

        private static List<string[]> Read()
        {
            if (!File.Exists(Connections))
                return new List<string[]>();
            return File.ReadAllLines(Connections).Where(l => l.Length > 0).Select(l => l.Split('\t')).ToList();
        }

        private static void Write(List<string[]> open)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Connections));
            File.WriteAllLines(Connections, open.Select(c => string.Join("\t", c)));
        }
    }
}
