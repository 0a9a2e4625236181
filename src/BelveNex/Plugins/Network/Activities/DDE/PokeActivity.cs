using BelveNex.Plugins.Network.Binders.DDE;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.DDE
{
    /// <summary>
    /// Sends data to an item of a DDE server.
    /// </summary>
    public class PokeActivity : Activity<PokeBinder>
    {
    }
}
