namespace BelveNex.Plugins.Network.Binders.Http
{
    /// <summary>
    /// The settings of an HTTP HEAD: the shared ones.
    /// </summary>
    public class HeadBinder : HttpControlBinder
    {
    }
}
