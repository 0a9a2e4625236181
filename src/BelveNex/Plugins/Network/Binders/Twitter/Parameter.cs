namespace BelveNex.Plugins.Network.Binders.Twitter
{
    /// <summary>
    /// One name/value parameter of a Twitter request (count, since_id, screen_name, ...); a step
    /// gives it as a &lt;Parameter NAME="..." VALUE="..." /&gt; child.
    /// </summary>
    public class Parameter
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
