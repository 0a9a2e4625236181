namespace BelveNex.Plugins.Network.Data
{
    /// <summary>
    /// A form field that an HTTP POST sends; name and value may hold expressions.
    /// </summary>
    public class Field
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
