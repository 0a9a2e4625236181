using BelveNex.Plugins.Network.Actions;

namespace BelveNex.Plugins.Network.Binders.Http
{
    /// <summary>
    /// The settings of an HTTP PATCH: the data, or the file it names, and whether the step's own
    /// settings or a session's are used.
    /// </summary>
    public class PatchBinder : HttpControlBinder
    {
        public string Data { get; set; }

        public string RData
        {
            get { return Evaluate(Data); }
        }

        public PatchType Type { get; set; }

        public Provider Provider { get; set; }

        /// <summary>The session used with <see cref="Actions.Provider.Session"/>.</summary>
        public string SessionName { get; set; }
    }
}
