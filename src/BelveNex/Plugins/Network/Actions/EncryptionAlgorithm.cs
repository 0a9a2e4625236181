namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// Content encryption algorithm of an AS2 message; the parameter is the algorithm's name for
    /// the AS2 client, which adds the key bits for RC2 and AES.
    /// </summary>
    public enum EncryptionAlgorithm
    {
        [Parameter("TripleDes")]
        TripleDES,
        [Parameter("Des")]
        DES,
        [Parameter("RC2")]
        RC2,
        [Parameter("Aes")]
        AES
    }
}
