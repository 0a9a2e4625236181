using System.Globalization;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Binders.SendIM
{
    /// <summary>
    /// The settings of a Send IM step.
    /// </summary>
    public class SendIMBinder : ActivityBinder
    {
        public ServiceType ServiceType { get; set; }

        /// <summary>The account that sends, user@domain.</summary>
        public string Username { get; set; }

        public string Password { get; set; }

        /// <summary>The recipient's address, user@domain.</summary>
        public string To { get; set; }

        public string Message { get; set; }

        /// <summary>Seconds to wait between the sign-in and the message.</summary>
        public string Delay { get; set; }

        /// <summary>Whether the service's port is tried before the sign-in.</summary>
        public bool IsCheckPort { get; set; }

        public string RUsername
        {
            get { return RFilter(Username, "USERNAME"); }
        }

        public string RTo
        {
            get { return RFilter(To, "TO"); }
        }

        /// <summary>The evaluated delay in seconds; none given is 0.</summary>
        public int RDelay
        {
            get
            {
                string value = Evaluate(Delay);
                return string.IsNullOrEmpty(value) ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
