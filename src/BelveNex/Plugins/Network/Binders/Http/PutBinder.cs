using BelveNex.Plugins.Network.Actions;

namespace BelveNex.Plugins.Network.Binders.Http
{
    /// <summary>
    /// The settings of an HTTP PUT: the data, or the file it names.
    /// </summary>
    public class PutBinder : HttpControlBinder
    {
        public string Data { get; set; }

        public string RData
        {
            get { return Evaluate(Data); }
        }

        public PutType Type { get; set; }
    }
}
