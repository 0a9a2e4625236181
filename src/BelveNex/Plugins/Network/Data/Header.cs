namespace BelveNex.Plugins.Network.Data
{
    /// <summary>
    /// A header that an HTTP step sends; name and value may hold expressions.
    /// </summary>
    public class Header
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
