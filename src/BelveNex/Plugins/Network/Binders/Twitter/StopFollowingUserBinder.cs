namespace BelveNex.Plugins.Network.Binders.Twitter
{
    /// <summary>
    /// Settings of StopFollowingUser: the user to stop following.
    /// </summary>
    public class StopFollowingUserBinder : TwitterControlBinder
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
