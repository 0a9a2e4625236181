namespace BelveNex.Plugins.Network.Binders.Http
{
    /// <summary>
    /// The settings of an HTTP OPTIONS: the shared ones.
    /// </summary>
    public class OptionsBinder : HttpControlBinder
    {
    }
}
