namespace BelveNex.Plugins.Network.Data
{
    /// <summary>
    /// The certificate (PEM or DER file, with its chain) and private key (PEM file) that sign a message.
    /// </summary>
    public class Sign
    {
        public string Certificate { get; set; }

        public string Key { get; set; }
    }
}
