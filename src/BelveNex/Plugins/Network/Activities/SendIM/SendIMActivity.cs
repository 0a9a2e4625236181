using BelveNex.Plugins.Network.Binders.SendIM;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.SendIM
{
    /// <summary>
    /// Signs in to an instant message service and sends one message.
    /// </summary>
    public class SendIMActivity : Activity<SendIMBinder>
    {
    }
}
