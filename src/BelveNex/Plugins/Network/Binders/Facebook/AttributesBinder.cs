using System.Linq;
using BelveNex.Plugins.Network.Actions;

namespace BelveNex.Plugins.Network.Binders.Facebook
{
    /// <summary>
    /// The file attributes a file filter requires or excludes.
    /// </summary>
    public class AttributesBinder
    {
        public FileAttributeState ReadOnly { get; set; }
        public FileAttributeState Archive { get; set; }
        public FileAttributeState System { get; set; }
        public FileAttributeState Hidden { get; set; }
        public FileAttributeState Compression { get; set; }
        public FileAttributeState Encryption { get; set; }

        /// <summary>The attributes that are not ignored, as "Name=State" pairs; empty when all are.</summary>
        public string AttributeFilter
        {
            get
            {
                FileAttributeState[] states = { ReadOnly, Archive, System, Hidden, Compression, Encryption };
                string[] names = { "ReadOnly", "Archive", "System", "Hidden", "Compression", "Encryption" };
                return string.Join(" ", Enumerable.Range(0, names.Length)
                    .Where(i => states[i] != FileAttributeState.Ignore).Select(i => names[i] + "=" + states[i]));
            }
        }
    }
}
