using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Binders.Http
{
    /// <summary>
    /// The settings of ending an HTTP session.
    /// </summary>
    public class ClearBinder : ActivityBinder
    {
        /// <summary>Deletes the session's stored sign-in token first.</summary>
        public bool RemovePersist { get; set; }
    }
}
