// Stand-in for Windows' DDE management library (DDEML) and the DDE server programs that answer
// through it. A server program answers for an application and topic when the folder
// STUBS_DATA/dde/<application>/<topic>/ exists (names match without regard to case). Each item
// is a file in that folder holding the item's text; an execute command is appended as a line to
// the file execute.log there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace BelveNex.Stubs.Windows
{
    /// <summary>
    /// The DDEML calls of a DDE client: connect, run a transaction, disconnect, last error.
    /// </summary>
    public static class Ddeml
    {
        public const int XTYP_EXECUTE = 0x4050;
        public const int XTYP_POKE = 0x4090;
        public const int XTYP_REQUEST = 0x20B0;

        public const int DMLERR_DATAACKTIMEOUT = 0x4002;
        public const int DMLERR_EXECACKTIMEOUT = 0x4005;
        public const int DMLERR_NOTPROCESSED = 0x4009;
        public const int DMLERR_NO_CONV_ESTABLISHED = 0x400A;
        public const int DMLERR_POKEACKTIMEOUT = 0x400B;

        /// <summary>
        /// The file in a topic's folder that the server appends execute commands to.
        /// </summary>
        public const string ExecuteLog = "execute.log";

        private static readonly Dictionary<IntPtr, string> conversations = new Dictionary<IntPtr, string>();

        private static int lastHandle;

        [ThreadStatic]
        private static int lastError;

        /// <summary>
        /// Opens a conversation with the server of an application and topic; IntPtr.Zero when no
        /// server answers.
        /// </summary>
        public static IntPtr DdeConnect(string service, string topic)
        {
            string folder = Find(Find(StubsData.Folder("dde"), service), topic);
            if (!Directory.Exists(folder))
            {
                lastError = DMLERR_NO_CONV_ESTABLISHED;
                return IntPtr.Zero;
            }
            lock (conversations)
            {
                IntPtr conversation = new IntPtr(++lastHandle);
                conversations[conversation] = folder;
                return conversation;
            }
        }

        /// <summary>
        /// Runs one transaction and waits up to timeout milliseconds for the server's answer: a
        /// request gets the item's text, a poke sets it, an execute has its command recorded.
        /// Data is text ending in a zero byte. Null when the transaction failed (see
        /// <see cref="DdeGetLastError"/>); an empty array acknowledges a poke or execute.
        /// </summary>
        public static byte[] DdeClientTransaction(byte[] data, IntPtr conversation, string item, int type, int timeout)
        {
            string folder;
            lock (conversations)
            {
                folder = conversations[conversation];
            }
            Task<byte[]> server = Task.Run(() => Serve(folder, item, data, type));
            if (!server.Wait(timeout))
            {
                lastError = type == XTYP_REQUEST ? DMLERR_DATAACKTIMEOUT
                    : type == XTYP_POKE ? DMLERR_POKEACKTIMEOUT : DMLERR_EXECACKTIMEOUT;
                return null;
            }
            if (server.Result == null)
                lastError = DMLERR_NOTPROCESSED;
            return server.Result;
        }

        /// <summary>
        /// Ends a conversation.
        /// </summary>
        public static bool DdeDisconnect(IntPtr conversation)
        {
            lock (conversations)
            {
                return conversations.Remove(conversation);
            }
        }

        /// <summary>
        /// The error of the last failed call on this thread.
        /// </summary>
        public static int DdeGetLastError()
        {
            return lastError;
        }

        /// <summary>
        /// The server program's side of a transaction; null when it does not process it.
        /// </summary>
        private static byte[] Serve(string folder, string item, byte[] data, int type)
        {
            try
            {
                byte[] text = data == null ? new byte[0] : data.TakeWhile(b => b != 0).ToArray();
                if (type == XTYP_REQUEST)
                {
                    string file = Find(folder, item);
                    return File.Exists(file) ? File.ReadAllBytes(file).Concat(new byte[] { 0 }).ToArray() : null;
                }
                if (type == XTYP_POKE)
                {
                    File.WriteAllBytes(Find(folder, item), text);
                    return new byte[0];
                }
                if (type == XTYP_EXECUTE)
                {
                    using (FileStream log = new FileStream(Path.Combine(folder, ExecuteLog), FileMode.Append))
                    {
                        log.Write(text, 0, text.Length);
                        log.WriteByte((byte)'\n');
                    }
                    return new byte[0];
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return null;
        }

        /// <summary>
        /// The entry of a folder whose name matches without regard to case, else the path that the
        /// name would have.
        /// </summary>
        private static string Find(string folder, string name)
        {
            if (Directory.Exists(folder))
            {
                foreach (string entry in Directory.GetFileSystemEntries(folder))
                {
                    if (string.Equals(Path.GetFileName(entry), name, StringComparison.OrdinalIgnoreCase))
                        return entry;
                }
            }
            return Path.Combine(folder, name);
        }
    }
}
