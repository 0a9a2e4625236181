namespace BelveNex.Plugins.Network.Binders.Http
{
    /// <summary>
    /// The settings of an HTTP GET: besides the shared ones, the file that receives the body.
    /// </summary>
    public class GetBinder : HttpControlBinder
    {
        public string File { get; set; }

        public bool OverwriteFile { get; set; }
    }
}
