using System;

namespace BelveNex.Plugins.Network.Constructs
{
    /// <summary>
    /// Everything that makes up an AS2 message: its headers, the data part, the receipt request,
    /// encryption and signature. Encodings and digests are the client's parameter names:
    /// "hte" (header encoding), "dte" (data encoding) and "sda" (digest algorithm) before the
    /// option name, e.g. "dteBase64" or "sdaSHA256".
    /// </summary>
    public class MessageConstruct
    {
        public string AS2From { get; set; }

        public string AS2To { get; set; }

        public string Subject { get; set; }

        /// <summary>The message id; empty makes one.</summary>
        public string MessageID { get; set; }

        public string Charset { get; set; }

        public string HeaderEncoding { get; set; }

        public string DataEncoding { get; set; }

        /// <summary>Date takes the place of the time of creation.</summary>
        public bool SetAS2MessageDate { get; set; }

        public DateTime Date { get; set; }

        /// <summary>The file name the partner is given; empty gives the data file's name.</summary>
        public string FileName { get; set; }

        public string ContentType { get; set; }

        public bool SetFileCreated { get; set; }

        public DateTime FileCreated { get; set; }

        public bool SetFileModified { get; set; }

        public DateTime FileModified { get; set; }

        public bool ReceiptEnabled { get; set; }

        public bool AsyncReceipt { get; set; }

        /// <summary>Where an asynchronous receipt is to be posted.</summary>
        public string ReceiptURL { get; set; }

        public bool ReceiptSigned { get; set; }

        public string ReceiptDigestAlgorithm { get; set; }

        public bool ReceiptDigestAlgorithmRequired { get; set; }

        /// <summary>Offers the partner the receipt digest algorithm alone, no fallback.</summary>
        public bool ReceiptDigestAlgorithmOnly { get; set; }

        public bool ReceiptSignatureProtocolRequired { get; set; }

        public bool EncryptionEnabled { get; set; }

        /// <summary>The algorithm's parameter name, see <see cref="Actions.EncryptionAlgorithm"/>.</summary>
        public string EncryptionAlgorithm { get; set; }

        public int EncryptionBitsInKey { get; set; }

        public string EncryptionEncoding { get; set; }

        public bool SignatureEnabled { get; set; }

        public string SignatureDigestAlgorithm { get; set; }

        public string SignatureEncoding { get; set; }

        public bool SetSignatureTime { get; set; }

        public DateTime SignatureTime { get; set; }

        /// <summary>Puts every certificate of the signing certificate's file into the signature.</summary>
        public bool SignatureIncludeChain { get; set; }
    }
}
