using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Binders.Facebook
{
    /// <summary>
    /// Settings of End session: the session to remove.
    /// </summary>
    public class EndSessionBinder : ActivityBinder
    {
        public string SessionName { get; set; }
    }
}
