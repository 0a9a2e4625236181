/*
 * Adds the AS2 texts to the shared partial class R: progress lines for creating, sending, decoding
 * and verifying messages and receipts, and the errors those steps can report.
 */
namespace BelveNex.Resources.Plugins.Network
{
    public static partial class R
    {
        public static string ActivityRunningAS2Create = "Creating the AS2 message {0} from {1}.";
        /// <summary>
        /// Needs three arguments: {0} the message, {1} where it is sent and {2} where the receipt
        /// goes. If string.Format gets fewer than three, it throws FormatException.
        /// </summary>
        public static string ActivityRunningAS2Send = "Sending the AS2 message {0} to {1}; the receipt goes to {2}.";
        public static string ActivityRunningAS2Decode = "Decoding the AS2 message {0} into {1}.";
        public static string ActivityRunningAS2Verify = "Verifying the AS2 receipt {0}.";
        /// <summary>
        /// Wraps another text: {0} takes the inner reason, so a signature failure would read 'The
        /// AS2 activity failed: The signature does not match the content.'
        /// </summary>
        public static string ErrorAS2Failed_f = "The AS2 activity failed: {0}";
        public static string ErrorAS2NoSignCertificate = "Signing needs a Sign certificate and key.";
        public static string ErrorAS2NoEncryptCertificate = "Encryption needs at least one Encrypt certificate.";
        public static string ErrorAS2NoKey_f = "The file {0} holds no private key.";
        public static string ErrorAS2UnknownOption_f = "'{0}' is not a known option.";
        public static string ErrorAS2DecryptionFailed = "The message could not be decrypted.";
        public static string ErrorAS2SignatureInvalid = "The signature does not match the content.";
        public static string ErrorAS2SignerUnknown = "The signer's certificate is not one of the trusted certificates.";
        public static string ErrorAS2NotSigned = "The message or receipt is not signed.";
        public static string ErrorAS2NoHeaders = "Failed to parse entity headers: the file holds none.";
        public static string ErrorAS2NotReceipt = "The file is not a receipt (MDN).";
        public static string ErrorAS2ReceiptDisposition = "The partner reports a problem with the message.";
    }
}
