/*
 * Decodes an AS2 message with a client configured from the binder, then publishes the outcome to
 * the workflow. Decryption and verification certificate entries are evaluated and registered
 * before DecodeMessage runs. The returned MessageDataset then feeds an optional boolean variable,
 * an optional one-row header dataset and an optional error dataset. Only the client setup and the
 * decode are wrapped into an AS2Failed ActivityException; the output steps run afterwards, outside
 * the try.
 */
namespace BelveNex.Plugins.Network.Runtime.Activities.AS2
{
    using System;
    using BelveNex.Plugins.Network;
    using BelveNex.Plugins.Network.AS2;
    using BelveNex.Plugins.Network.Binders.AS2;
    using BelveNex.Plugins.Network.Data;
    using BelveNex.Plugins.Network.Dataset;
    using BelveNex.Plugins.Runtime;
    using BelveNex.Plugins.Types;

    [ActivityRuntime(Executes = typeof(BelveNex.Plugins.Network.Activities.AS2.DecodeActivity))]
    public class DecodeRuntime : ActivityRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            DecodeBinder binder = args.Binder as DecodeBinder;
            Log(Resources.Plugins.Network.R.ActivityRunningAS2Decode, binder.RAS2Message, binder.RDataFile);
            Progress = 30;
            // Declared outside the try so the output steps below can read it; it stays null if
            // DecodeMessage returns null.
            MessageDataset result = null;
            try
            {
                Progress = 50;
                AS2Client client = new AS2Client();
                client.UseEmbeddedCertificates = binder.UseEmbedded;
                client.UseLocalCertificates = binder.UseLocal;
                client.VerifyMessageDigest = binder.VerifyMessageDigest;
                foreach(Decrypt decrypt in binder.DecryptCollection)
                {
                    decrypt.Certificate = Evaluate(decrypt.Certificate);
                    decrypt.Key = Evaluate(decrypt.Key);
                    client.DecryptionCertificates.Add(decrypt);
                }
                foreach (Verify verify in binder.VerifyCollection)
                {
                    verify.Certificate = Evaluate(verify.Certificate);
                    client.MessageVerifyingCertificates.Add(verify);
                }
                result = client.DecodeMessage(binder.AS2Message, binder.DataFile);
                Progress = 70;
                // A null result and a false Result both log the same not-decoded message, and
                // neither one throws.
                if (result != null && result.Result)
                    Log("Message decoded and verified successfully");
                else
                    Log("Message is not decoded/verified");
            }
            catch (Exception e)
            {
                throw new ActivityException(Actions.AS2Error.AS2Failed, Resources.Plugins.Network.R.ErrorAS2Failed_f, e.Message);
            }
            if (!string.IsNullOrEmpty(binder.ResultVariable))
            {
                // With a null result the variable is left untouched rather than set to false.
                if (result != null)
                    UpdateVariable(binder.ResultVariable, result.Result);
            }
            if (!string.IsNullOrEmpty(binder.ResultDataset))
            {
                // The dataset is created even when result is null, in which case it has these nine
                // columns and no rows.
                DataSet dataset = new DataSet(new[] {"AS2From", "AS2To", "Date", "Subject", "MessageID", "FileName", "ReceiptRequest", "Encryption", "Signature"});
                if (result != null)
                {
                    dataset.Rows.Add(dataset.CreateRow(result.AS2From, result.AS2To, result.Date, result.Subject, result.MessageId, result.FileName, result.ReceiptEnabled, result.EncryptionEnabled, result.SignatureEnabled));
                }
                CreateDataset(binder.ResultDataset, dataset);
            }
            Progress = 80;
            if (!string.IsNullOrEmpty(binder.ErrorDataset))
            {
                // For example, a result with two ErrorData entries yields two rows of Type,
                // Summary, Code and Description. No errors, or a null error list, gives an empty
                // dataset with these four columns.
                DataSet dataset = new DataSet(new[] {"Type", "Summary", "Code", "Description"});
                if (result != null && result.Errors != null && result.Errors.Count > 0)
                {
                    foreach (ErrorData ed in result.Errors)
                    {
                        dataset.Rows.Add(dataset.CreateRow(ed.Type, ed.Summary, ed.Code, ed.Description));
                    }
                }
                CreateDataset(binder.ErrorDataset, dataset);
            }
            Progress = 90;
        }
    }
}
