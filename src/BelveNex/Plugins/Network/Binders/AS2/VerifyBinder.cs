using System.Collections.Generic;
using BelveNex.Plugins.Network.Data;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Binders.AS2
{
    /// <summary>
    /// Settings of the AS2 Verify activity.
    /// </summary>
    public class VerifyBinder : ActivityBinder
    {
        public VerifyBinder()
        {
            VerifyCollection = new List<Verify>();
        }

        /// <summary>The receipt file that AS2 Send wrote.</summary>
        public string AS2Receipt { get; set; }

        public string RAS2Receipt { get { return RFilter(AS2Receipt, "AS2RECEIPT"); } }

        public List<Verify> VerifyCollection { get; set; }

        public string ResultVariable { get; set; }

        public string ResultDataset { get; set; }

        public string ErrorDataset { get; set; }
    }
}
