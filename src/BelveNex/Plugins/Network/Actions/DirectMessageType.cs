namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// Which direct messages GetDirectMessages reads: those the user received or sent.
    /// </summary>
    public enum DirectMessageType
    {
        Received,
        Sent
    }
}
