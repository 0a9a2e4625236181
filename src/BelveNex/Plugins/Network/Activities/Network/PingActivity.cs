using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Network
{
    /// <summary>
    /// Pings a host; its runtime reads the step's parameters directly.
    /// </summary>
    public class PingActivity : Activity
    {
    }
}
