namespace BelveNex.Plugins.Network.Data
{
    /// <summary>
    /// A certificate (PEM or DER file) of a partner the message is encrypted for.
    /// </summary>
    public class Encrypt
    {
        public string Certificate { get; set; }
    }
}
