using BelveNex.Plugins.Network.Binders.AS2;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.AS2
{
    /// <summary>
    /// Posts an AS2 message file to a trading partner and keeps the partner's receipt.
    /// </summary>
    public class SendActivity : Activity<SendBinder>
    {
    }
}
