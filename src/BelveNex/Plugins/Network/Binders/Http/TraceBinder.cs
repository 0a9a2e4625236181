namespace BelveNex.Plugins.Network.Binders.Http
{
    /// <summary>
    /// The settings of an HTTP TRACE: the shared ones.
    /// </summary>
    public class TraceBinder : HttpControlBinder
    {
    }
}
