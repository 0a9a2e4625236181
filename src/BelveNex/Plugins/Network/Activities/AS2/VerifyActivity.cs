using BelveNex.Plugins.Network.Binders.AS2;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.AS2
{
    /// <summary>
    /// Verifies a receipt (MDN) that a trading partner sent back.
    /// </summary>
    public class VerifyActivity : Activity<VerifyBinder>
    {
    }
}
