using System.Collections.Generic;

namespace BelveNex.Plugins.Network.Dataset
{
    /// <summary>
    /// What verifying a receipt (MDN) found: its fields and its problems.
    /// </summary>
    public class ReceiptDataset
    {
        /// <summary>True when the receipt's signature was verified and it reports no error.</summary>
        public bool Result { get; set; }

        public string AS2From { get; set; }

        public string AS2To { get; set; }

        public string Date { get; set; }

        public string Subject { get; set; }

        /// <summary>The human-readable part of the receipt.</summary>
        public string Text { get; set; }

        public string MessageId { get; set; }

        public string OriginalMessageId { get; set; }

        public string OriginalRecipient { get; set; }

        public string FinalRecipient { get; set; }

        public List<ErrorData> Errors { get; set; }
    }
}
