namespace BelveNex.Plugins.Network.Data
{
    /// <summary>
    /// A certificate (PEM or DER file) that a signature is checked against.
    /// </summary>
    public class Verify
    {
        public string Certificate { get; set; }
    }
}
