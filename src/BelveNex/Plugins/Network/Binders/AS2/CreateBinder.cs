using System.Collections.Generic;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Data;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Binders.AS2
{
    /// <summary>
    /// Settings of the AS2 Create activity. Encodings and digests are bare option names: header
    /// encoding None, Base64 or QuotedPrintable; data, signature and encryption encodings Base64,
    /// Binary, SevenBit, EightBit or QuotedPrintable; digests MD5, SHA1, SHA256, SHA384, SHA512.
    /// </summary>
    public class CreateBinder : ActivityBinder
    {
        public CreateBinder()
        {
            HeaderEncoding = "Base64";
            DataEncoding = "Base64";
            ContentType = "application/octet-stream";
            DigestAlgorithm = "SHA256";
            EncryptionAlgorithm = EncryptionAlgorithm.TripleDES;
            KeyBits = "192";
            EncryptionEncoding = "Base64";
            SignDigestAlgorithm = "SHA256";
            SignEncoding = "Base64";
            EncryptCollection = new List<Encrypt>();
            SignCollection = new List<Sign>();
        }

        /// <summary>The AS2 message file to write.</summary>
        public string AS2Message { get; set; }

        public string RAS2Message { get { return RFilter(AS2Message, "AS2MESSAGE"); } }

        public string DataFile { get; set; }

        public string RDataFile { get { return RFilter(DataFile, "DATAFILE"); } }

        public string AS2From { get; set; }

        public string RAS2From { get { return RFilter(AS2From, "AS2FROM"); } }

        public string AS2To { get; set; }

        public string RAS2To { get { return RFilter(AS2To, "AS2TO"); } }

        public string Subject { get; set; }

        public string MessageID { get; set; }

        public string Charset { get; set; }

        public string HeaderEncoding { get; set; }

        public string DataEncoding { get; set; }

        public DatePart MessageDate { get; set; }

        public bool HasMessageDate { get { return DatePart.IsSet(MessageDate); } }

        /// <summary>The file name the partner is given.</summary>
        public string SendAs { get; set; }

        public string ContentType { get; set; }

        public DatePart DateCreated { get; set; }

        public bool HasDateCreated { get { return DatePart.IsSet(DateCreated); } }

        public DatePart DateModified { get; set; }

        public bool HasDateModified { get { return DatePart.IsSet(DateModified); } }

        /// <summary>Asks the partner for a receipt.</summary>
        public bool Receipt { get; set; }

        /// <summary>Where the partner posts the receipt later; empty asks for it in the answer.</summary>
        public string AsyncURL { get; set; }

        public bool SignReceipt { get; set; }

        public string DigestAlgorithm { get; set; }

        public bool DigestAlgoRequired { get; set; }

        public bool DigestAlgoOnly { get; set; }

        public bool SignProtocolRequired { get; set; }

        public bool EncryptMessage { get; set; }

        public EncryptionAlgorithm EncryptionAlgorithm { get; set; }

        /// <summary>Key length of RC2 (40, 64, 128) or AES (128, 192, 256).</summary>
        public string KeyBits { get; set; }

        public string EncryptionEncoding { get; set; }

        public bool SignMessage { get; set; }

        public string SignDigestAlgorithm { get; set; }

        public string SignEncoding { get; set; }

        public DatePart SignDate { get; set; }

        public bool HasSignDate { get { return DatePart.IsSet(SignDate); } }

        public bool IncludeCertChain { get; set; }

        public List<Encrypt> EncryptCollection { get; set; }

        public List<Sign> SignCollection { get; set; }
    }
}
