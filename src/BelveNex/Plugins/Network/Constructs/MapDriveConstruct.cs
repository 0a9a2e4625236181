namespace BelveNex.Plugins.Network.Constructs
{
    /// <summary>
    /// A drive mapping as the drive client takes it.
    /// </summary>
    public class MapDriveConstruct
    {
        /// <summary>
        /// The share, as \\server\share.
        /// </summary>
        public string NetworkPath { get; set; }

        /// <summary>
        /// The drive letter.
        /// </summary>
        public string DriveLetter { get; set; }

        /// <summary>
        /// The user name to log on with; empty for the current user.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// The password to log on with.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Whether the mapping is restored at the next logon.
        /// </summary>
        public bool bReconnect { get; set; }
    }
}
