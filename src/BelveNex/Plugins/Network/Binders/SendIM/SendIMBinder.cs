using System.Globalization;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Runtime;
using BelveNex.Resources.Plugins.Network;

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
                if (string.IsNullOrEmpty(value))
                {
                    return 0;
                }
                int seconds;
                if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
                {
                    throw new ActivityException(SendIMError.InvalidDelay, R.ErrorSendIMInvalidDelay_f, value);
                }
                return seconds;
            }
        }
    }
}
