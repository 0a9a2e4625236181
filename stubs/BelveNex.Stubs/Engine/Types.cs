// Stand-in for the automation engine's dataset type (the engine is a host program).
using System.Collections.Generic;

namespace BelveNex.Plugins.Types
{
    /// <summary>A table of rows under named columns.</summary>
    public class DataSet
    {
        public DataSet(string[] columns)
        {
            Columns = new List<string>(columns);
            Rows = new List<object[]>();
        }

        public List<string> Columns { get; private set; }

        public List<object[]> Rows { get; private set; }

        /// <summary>A row whose values follow the column order.</summary>
        public object[] CreateRow(params object[] values)
        {
            return values;
        }
    }
}
