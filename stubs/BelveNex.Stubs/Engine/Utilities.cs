// Stand-in for the automation engine's utility library (the engine is a host program): the
// default settings, string helpers and the product's app data folder.
using System;
using System.IO;

namespace BelveNex.Utilities.v10
{
    /// <summary>The product's stored defaults.</summary>
    public static class DefaultSettings
    {
        public static readonly ProxySettings Proxy = new ProxySettings();
    }

    /// <summary>How the product reaches the web by default.</summary>
    public enum DefaultProxyType
    {
        DefaultSystem,
        ProxyNoProxy
    }

    /// <summary>The default proxy: none unless the product was set up with one.</summary>
    public class ProxySettings
    {
        public string Hostname { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public DefaultProxyType Type { get; set; }
    }

    public static class StringExtensions
    {
        /// <summary>The enum member named by the text, ignoring case, or the fallback.</summary>
        public static T StringToEnum<T>(this string text, T fallback) where T : struct
        {
            T value;
            return Enum.TryParse(text, true, out value) ? value : fallback;
        }
    }
}

namespace BelveNex.Utilities.v11
{
    public static class InfoManager
    {
        /// <summary>The product's app data folder: BELVENEX_APPDATA, else under the user's application data.</summary>
        public static string GetProductAppDataFolder()
        {
            string folder = Environment.GetEnvironmentVariable("BELVENEX_APPDATA");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BelveNex");
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
