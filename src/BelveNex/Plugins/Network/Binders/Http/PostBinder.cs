using System.Collections.Generic;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Data;

namespace BelveNex.Plugins.Network.Binders.Http
{
    /// <summary>
    /// The settings of an HTTP POST: the data or file, the form fields and where they go.
    /// </summary>
    public class PostBinder : HttpControlBinder
    {
        public PostBinder()
        {
            FieldsCollection = new List<Field>();
        }

        /// <summary>The body for content, else the path of the file to send.</summary>
        public string Data { get; set; }

        public PostType Type { get; set; }

        /// <summary>The form field name that the file goes under.</summary>
        public string FileField { get; set; }

        /// <summary>Puts the fields in the address instead of the body.</summary>
        public bool QueryString { get; set; }

        /// <summary>The &lt;Field&gt; children.</summary>
        public List<Field> FieldsCollection { get; set; }
    }
}
