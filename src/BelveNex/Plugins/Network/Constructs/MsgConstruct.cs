using System;

namespace BelveNex.Plugins.Network.Constructs
{
    /// <summary>
    /// One message to send: the account that signs in, its password, the recipient, the text and
    /// the seconds to wait after the sign-in. Disposing it forgets the password.
    /// </summary>
    public class MsgConstruct : IDisposable
    {
        public string Account { get; set; }

        public string Password { get; set; }

        public string To { get; set; }

        public string Message { get; set; }

        public int Delay { get; set; }

        public void Dispose()
        {
            Password = null;
        }
    }
}
