namespace BelveNex.Plugins.Network.Binders.Facebook
{
    /// <summary>
    /// Settings of Update status: the message to post.
    /// </summary>
    public class UpdateStatusBinder : FacebookControlBinder
    {
        public string Message { get; set; }
    }
}
