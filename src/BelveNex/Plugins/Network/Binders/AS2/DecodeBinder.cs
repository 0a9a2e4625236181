using System.Collections.Generic;
using BelveNex.Plugins.Network.Data;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Binders.AS2
{
    /// <summary>
    /// Settings of the AS2 Decode activity.
    /// </summary>
    public class DecodeBinder : ActivityBinder
    {
        public DecodeBinder()
        {
            VerifyMessageDigest = true;
            DecryptCollection = new List<Decrypt>();
            VerifyCollection = new List<Verify>();
        }

        public string AS2Message { get; set; }

        public string RAS2Message { get { return RFilter(AS2Message, "AS2MESSAGE"); } }

        /// <summary>The file that receives the message's content.</summary>
        public string DataFile { get; set; }

        public string RDataFile { get { return RFilter(DataFile, "DATAFILE"); } }

        /// <summary>Trusts the certificate the signature carries.</summary>
        public bool UseEmbedded { get; set; }

        /// <summary>Trusts the certificates of the user's certificate store.</summary>
        public bool UseLocal { get; set; }

        /// <summary>Checks that the content matches the signature's digest.</summary>
        public bool VerifyMessageDigest { get; set; }

        public List<Decrypt> DecryptCollection { get; set; }

        public List<Verify> VerifyCollection { get; set; }

        public string ResultVariable { get; set; }

        public string ResultDataset { get; set; }

        public string ErrorDataset { get; set; }
    }
}
