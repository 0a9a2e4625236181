namespace BelveNex.Resources.Plugins.Network
{
    /// <summary>
    /// The plugin's texts, one partial file per area.
    /// </summary>
    public static partial class R
    {
        public static string ActivityResultEmpty = "The result is empty.";
    }
}
