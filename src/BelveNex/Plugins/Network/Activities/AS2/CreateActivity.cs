using BelveNex.Plugins.Network.Binders.AS2;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.AS2
{
    /// <summary>
    /// Writes an AS2 message file from a data file, signed and encrypted as the step says.
    /// </summary>
    public class CreateActivity : Activity<CreateBinder>
    {
    }
}
