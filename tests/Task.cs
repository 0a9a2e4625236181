using System.Collections.Generic;
using System.Xml.Linq;
using BelveNex.Plugins.Network.Runtime;

namespace Tests
{
    /// <summary>Runs task steps through the plugin's runtime, as RunTask does.</summary>
    public class Task
    {
        public readonly NetworkPluginRuntime Runtime = new NetworkPluginRuntime();
        public readonly List<string> Log = new List<string>();

        public Task()
        {
            Runtime.LogWritten += Log.Add;
        }

        /// <summary>Runs each step of a &lt;Task&gt; element's text in turn.</summary>
        public Task Run(string steps)
        {
            foreach (XElement step in XElement.Parse("<Task>" + steps + "</Task>").Elements())
                Runtime.Execute(step);
            return this;
        }

        public string this[string variable]
        {
            get { return Runtime.Variables[variable]; }
        }
    }
}
