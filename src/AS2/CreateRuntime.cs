/*
 * Builds an AS2 message from the activity's binder settings and hands it to
 * AS2Client.CreateMessage together with the binder's message and data file values. ExecuteStep
 * copies each binder option into a MessageConstruct. Optional dates become a flag and value pair.
 * Each encryption and signing certificate entry is evaluated and registered with a new client. Any
 * failure in the build and create steps surfaces as a single ActivityException carrying the
 * AS2Failed code and the original message text.
 */
namespace BelveNex.Plugins.Network.Runtime.Activities.AS2
{
    using System;
    using BelveNex.Plugins.Network;
    using BelveNex.Plugins.Network.AS2;
    using BelveNex.Plugins.Network.Binders.AS2;
    using BelveNex.Plugins.Network.Constructs;
    using BelveNex.Plugins.Network.Data;
    using BelveNex.Plugins.Runtime;

    [ActivityRuntime(Executes = typeof(BelveNex.Plugins.Network.Activities.AS2.CreateActivity))]
    public class CreateRuntime : ActivityRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            CreateBinder binder = args.Binder as CreateBinder;

            Log(Resources.Plugins.Network.R.ActivityRunningAS2Create, binder.RAS2Message, binder.RDataFile);
            Progress = 30;
            try
            {
                MessageConstruct message = new MessageConstruct();
                message.AS2From = binder.RAS2From;
                message.AS2To = binder.RAS2To;
                message.Subject = binder.Subject;
                message.MessageID = binder.MessageID;
                message.Charset = binder.Charset;
                // The header encoding, data encoding, digest algorithm and encoding values are
                // stored with a fixed text prefix put in front of the binder value, so the binder
                // holds only the part that follows the prefix.
                message.HeaderEncoding = "hte" + binder.HeaderEncoding;
                message.DataEncoding = "dte" + binder.DataEncoding;
                // Each optional date is applied only when its Has flag is set, and the matching
                // Set flag on the construct is raised together with the value. A date text that
                // Convert.ToDateTime cannot parse throws inside the try and is reported as
                // AS2Failed.
                if (binder.HasMessageDate)
                {
                    message.SetAS2MessageDate = true;
                    message.Date = Convert.ToDateTime(binder.MessageDate.DateTimeExpression);
                }
                message.FileName = binder.SendAs;
                message.ContentType = binder.ContentType;
                if (binder.HasDateCreated)
                {
                    message.SetFileCreated = true;
                    message.FileCreated = Convert.ToDateTime(binder.DateCreated.DateTimeExpression);
                }
                if (binder.HasDateModified)
                {
                    message.SetFileModified = true;
                    message.FileModified = Convert.ToDateTime(binder.DateModified.DateTimeExpression);
                }
                message.ReceiptEnabled = binder.Receipt;
                // A non-empty async URL switches the receipt to asynchronous delivery at that URL.
                // Otherwise the URL is cleared and the receipt stays synchronous.
                if (!string.IsNullOrEmpty(binder.AsyncURL))
                {
                    message.AsyncReceipt = true;
                    message.ReceiptURL = binder.AsyncURL;
                }
                else
                {
                    message.ReceiptURL = string.Empty;
                    message.AsyncReceipt = false;
                }
                message.ReceiptSigned = binder.SignReceipt;
                message.ReceiptDigestAlgorithm = "sda" + binder.DigestAlgorithm;
                message.ReceiptDigestAlgorithmRequired = binder.DigestAlgoRequired;
                message.ReceiptDigestAlgorithmOnly = binder.DigestAlgoOnly;
                message.ReceiptSignatureProtocolRequired = binder.SignProtocolRequired;
                message.EncryptionEnabled = binder.EncryptMessage;
                message.EncryptionAlgorithm = binder.EncryptionAlgorithm.GetParameter();
                // KeyBits goes through Convert.ToInt32, so a non-numeric key size also ends up in
                // the catch below.
                message.EncryptionBitsInKey = Convert.ToInt32(binder.KeyBits);
                message.EncryptionEncoding = "dte" + binder.EncryptionEncoding;
                message.SignatureEnabled = binder.SignMessage;
                message.SignatureDigestAlgorithm = "sda" + binder.SignDigestAlgorithm;
                message.SignatureEncoding = "dte" + binder.SignEncoding;
                if (binder.HasSignDate)
                {
                    message.SetSignatureTime = true;
                    message.SignatureTime = Convert.ToDateTime(binder.SignDate.DateTimeExpression);
                }
                message.SignatureIncludeChain = binder.IncludeCertChain;
                Progress = 60;
                AS2Client client = new AS2Client();
                // Evaluate resolves each certificate expression, and for signing entries the key
                // expression too. The result is written back into the binder's own entry before
                // that entry is added to the client.
                foreach (Encrypt encrypt in binder.EncryptCollection)
                {
                    encrypt.Certificate = Evaluate(encrypt.Certificate);
                    client.EncryptionCertificates.Add(encrypt);
                }
                foreach (Sign sign in binder.SignCollection)
                {
                    sign.Certificate = Evaluate(sign.Certificate);
                    sign.Key = Evaluate(sign.Key);
                    client.SignatureCertificates.Add(sign);
                }
                client.CreateMessage(binder.AS2Message, binder.DataFile, message);
                Progress = 80;
            }
            catch (Exception e)
            {
                // Only e.Message is passed on, so the original exception's type and stack trace
                // are not carried into the ActivityException.
                throw new ActivityException(Actions.AS2Error.AS2Failed, Resources.Plugins.Network.R.ErrorAS2Failed_f, e.Message);
            }
            Progress = 90;
        }
    }
}
