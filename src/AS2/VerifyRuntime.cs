/*
 * Verifies an AS2 receipt against the certificates listed in the binder and publishes the outcome.
 * Each verifying certificate entry is evaluated, written back and registered before VerifyReceipt
 * runs. The returned ReceiptDataset then feeds an optional boolean variable, an optional one-row
 * receipt dataset and an optional error dataset. Only client setup and verification are wrapped
 * into an AS2Failed ActivityException.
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

    [ActivityRuntime(Executes = typeof(BelveNex.Plugins.Network.Activities.AS2.VerifyActivity))]
    public class VerifyRuntime : ActivityRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyBinder binder = args.Binder as VerifyBinder;
            Log(Resources.Plugins.Network.R.ActivityRunningAS2Verify, binder.RAS2Receipt);
            Progress = 30;
            // Kept outside the try for the output steps; it remains null when VerifyReceipt
            // returns null.
            ReceiptDataset result = null;
            try
            {
                Progress = 50;
                AS2Client client = new AS2Client();
                foreach (Verify verify in binder.VerifyCollection)
                {
                    verify.Certificate = Evaluate(verify.Certificate);
                    client.ReceiptVerifyingCertificates.Add(verify);
                }
                result = client.VerifyReceipt(binder.AS2Receipt);
                Progress = 70;
                if (result != null && result.Result)
                    Log("Receipt is verified successfully");
                else
                    Log("Receipt is not verified");
            }
            catch (Exception e)
            {
                throw new ActivityException(Actions.AS2Error.AS2Failed, Resources.Plugins.Network.R.ErrorAS2Failed_f, e.Message);
            }
            if (!string.IsNullOrEmpty(binder.ResultVariable))
            {
                // A null result leaves the variable unchanged instead of writing false.
                if (result != null)
                    UpdateVariable(binder.ResultVariable, result.Result);
            }
            if (!string.IsNullOrEmpty(binder.ResultDataset))
            {
                // The receipt dataset always has these nine columns, including the original
                // message ID and recipients, and it is empty when result is null.
                DataSet dataset = new DataSet(new[] {"AS2From", "AS2To", "Date", "Subject", "Text", "MessageID", "OriginalMessageID", "OriginalRecipient", "FinalRecipient"});
                if (result != null)
                {
                    dataset.Rows.Add(dataset.CreateRow(result.AS2From, result.AS2To, result.Date, result.Subject, result.Text, result.MessageId, result.OriginalMessageId, result.OriginalRecipient, result.FinalRecipient));
                }
                CreateDataset(binder.ResultDataset, dataset);
            }
            Progress = 80;
            if (!string.IsNullOrEmpty(binder.ErrorDataset))
            {
                DataSet dataset = new DataSet(new[] {"Type", "Summary", "Code", "Description"});
                // Each ErrorData entry becomes one row. A null or empty error list still creates
                // the dataset with its four columns and no rows.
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
