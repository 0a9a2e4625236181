using System.Collections.Generic;

namespace BelveNex.Plugins.Network.Dataset
{
    /// <summary>
    /// What decoding an AS2 message found: its fields, how it was protected, and its problems.
    /// </summary>
    public class MessageDataset
    {
        /// <summary>True when the message was decoded and its signature verified.</summary>
        public bool Result { get; set; }

        public string AS2From { get; set; }

        public string AS2To { get; set; }

        public string Date { get; set; }

        public string Subject { get; set; }

        public string MessageId { get; set; }

        public string FileName { get; set; }

        public bool ReceiptEnabled { get; set; }

        public bool EncryptionEnabled { get; set; }

        public bool SignatureEnabled { get; set; }

        public List<ErrorData> Errors { get; set; }
    }
}
