namespace BelveNex.Plugins.Network.Data
{
    /// <summary>
    /// A cookie that an HTTP step sends; name and value may hold expressions.
    /// </summary>
    public class Cookie
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
