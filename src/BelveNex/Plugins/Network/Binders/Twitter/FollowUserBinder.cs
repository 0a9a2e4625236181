namespace BelveNex.Plugins.Network.Binders.Twitter
{
    /// <summary>
    /// Settings of FollowUser: the user to follow.
    /// </summary>
    public class FollowUserBinder : TwitterControlBinder
    {
        public string User { get; set; }

        /// <summary>
        /// The user evaluated; required.
        /// </summary>
        public string RUser
        {
            get { return RFilter(User, "USER"); }
        }
    }
}
