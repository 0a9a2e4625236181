namespace BelveNex.Plugins.Network.Data
{
    /// <summary>
    /// A certificate (PEM or DER file) and its private key (PEM file) that decrypt a message.
    /// </summary>
    public class Decrypt
    {
        public string Certificate { get; set; }

        public string Key { get; set; }
    }
}
