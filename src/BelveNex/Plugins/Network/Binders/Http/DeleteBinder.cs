namespace BelveNex.Plugins.Network.Binders.Http
{
    /// <summary>
    /// The settings of an HTTP DELETE: the shared ones.
    /// </summary>
    public class DeleteBinder : HttpControlBinder
    {
    }
}
