/*
 * Adds the DDE error texts to R. An {n:X4} placeholder prints an integer as at least four
 * upper-case hex digits, so 255 gives 00FF.
 */
namespace BelveNex.Resources.Plugins.Network
{
    public static partial class R
    {
        public static string ErrorDDEFailed_f = "The DDE call failed: {0}";
        public static string ErrorDDENoServer_f = "no DDE server answers for application '{0}', topic '{1}' (DDE error 0x{2:X4}).";
        public static string ErrorDDENotProcessed_f = "the DDE server did not process the item or command '{0}' (DDE error 0x{1:X4}).";
        public static string ErrorDDETimeout_f = "the DDE server did not answer within {0} seconds (DDE error 0x{1:X4}).";
    }
}
