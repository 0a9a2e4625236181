using BelveNex.Plugins.Network.Binders.Facebook;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Facebook
{
    /// <summary>
    /// Posts a status message to the user's feed or to a page.
    /// </summary>
    public class UpdateStatusActivity : Activity<UpdateStatusBinder>
    {
    }
}
