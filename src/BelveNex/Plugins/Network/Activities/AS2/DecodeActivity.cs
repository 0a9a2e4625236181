using BelveNex.Plugins.Network.Binders.AS2;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.AS2
{
    /// <summary>
    /// Decrypts and verifies an incoming AS2 message into a data file.
    /// </summary>
    public class DecodeActivity : Activity<DecodeBinder>
    {
    }
}
