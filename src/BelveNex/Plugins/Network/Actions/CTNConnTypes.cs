namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// What the connect step dials: a phonebook entry or a phone number.
    /// </summary>
    public enum CTNConnTypes
    {
        Entry,
        Number
    }
}
