using System;
using System.Linq;
using System.Text;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Resources.Plugins.Network;
using BelveNex.Stubs.Windows;

namespace BelveNex.Plugins.Network.Core
{
    /// <summary>
    /// A DDE client: each call holds one conversation with the server of an application and
    /// topic, exchanging text, and waits for the server's answer no longer than the timeout.
    /// </summary>
    public class DDEClient
    {
        /// <summary>
        /// Reads the item's value into Result.
        /// </summary>
        public void Request(DDEConstruct input)
        {
            byte[] reply = Transact(input, input.Item, null, Ddeml.XTYP_REQUEST);
            input.Result = Encoding.Default.GetString(reply.TakeWhile(b => b != 0).ToArray());
        }

        /// <summary>
        /// Sets the item's value to Data.
        /// </summary>
        public void Poke(DDEConstruct input)
        {
            Transact(input, input.Item, Text(input.Data), Ddeml.XTYP_POKE);
        }

        /// <summary>
        /// Has the server run Command.
        /// </summary>
        public void Execute(DDEConstruct input)
        {
            Transact(input, null, Text(input.Command), Ddeml.XTYP_EXECUTE);
        }

        private static byte[] Text(string value)
        {
            return Encoding.Default.GetBytes(value + "\0");
        }

        /// <summary>
        /// Connects, runs one transaction within the timeout and disconnects; a failure throws
        /// with the DDE error.
        /// </summary>
        private static byte[] Transact(DDEConstruct input, string item, byte[] data, int type)
        {
            IntPtr conversation = Ddeml.DdeConnect(input.Application, input.Topic);
            if (conversation == IntPtr.Zero)
            {
                throw new InvalidOperationException(string.Format(R.ErrorDDENoServer_f,
                    input.Application, input.Topic, Ddeml.DdeGetLastError()));
            }
            try
            {
                byte[] reply = Ddeml.DdeClientTransaction(data, conversation, item, type, input.Timeout * 1000);
                if (reply == null)
                {
                    int error = Ddeml.DdeGetLastError();
                    throw new InvalidOperationException(error == Ddeml.DMLERR_NOTPROCESSED
                        ? string.Format(R.ErrorDDENotProcessed_f, item ?? input.Command, error)
                        : string.Format(R.ErrorDDETimeout_f, input.Timeout, error));
                }
                return reply;
            }
            finally
            {
                Ddeml.DdeDisconnect(conversation);
            }
        }
    }
}
