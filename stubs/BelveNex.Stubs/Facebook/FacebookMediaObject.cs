// Stand-in for the Facebook client library's upload part (the library is not served by any
// registry): a file sent with a graph call.
namespace Facebook
{
    /// <summary>A file's bytes and name, as a parameter of a Post.</summary>
    public class FacebookMediaObject
    {
        private byte[] value;

        public string FileName { get; set; }

        public FacebookMediaObject SetValue(byte[] bytes)
        {
            value = bytes;
            return this;
        }

        public byte[] GetValue()
        {
            return value;
        }
    }
}
