// Stand-in for the automation engine's plugin contracts (the engine is a host program that
// loads this plugin): IContext, the base exception, the plugin attribute and base class, and
// the enum helpers.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using BelveNex.Utilities.v11;

namespace BelveNex.Plugins
{
    /// <summary>What the engine offers a runtime: encryption with the product's key.</summary>
    public interface IContext
    {
        string Encrypt(string plain);
        string Decrypt(string cipher);
    }

    /// <summary>Base of every error the engine reports to the user.</summary>
    public class BelveNexException : Exception
    {
        public BelveNexException(string message) : base(message) { }
        public BelveNexException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>Names the plugin class that a runtime class belongs to.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public Type DefinedBy { get; set; }
    }

    /// <summary>Base of a plugin's design-time class.</summary>
    public abstract class Plugin
    {
        public abstract string Name { get; }
    }

    /// <summary>A user-facing text for an enum member, read by <see cref="EnumExtensions.GetLabel"/>.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LabelAttribute : Attribute
    {
        public LabelAttribute(string text) { Text = text; }
        public string Text { get; private set; }
    }

    /// <summary>A value that an enum member stands for, read by <see cref="EnumExtensions.GetParameter"/>.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ParameterAttribute : Attribute
    {
        public ParameterAttribute(string value) { Value = value; }
        public string Value { get; private set; }
    }

    public static class EnumExtensions
    {
        /// <summary>The member's label, or its name when it has none.</summary>
        public static string GetLabel(this Enum value)
        {
            LabelAttribute a = Find<LabelAttribute>(value);
            return a != null ? a.Text : value.ToString();
        }

        /// <summary>The member's parameter value, or its name when it has none.</summary>
        public static string GetParameter(this Enum value)
        {
            ParameterAttribute a = Find<ParameterAttribute>(value);
            return a != null ? a.Value : value.ToString();
        }

        private static T Find<T>(Enum value) where T : Attribute
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            return field == null ? null : field.GetCustomAttribute<T>();
        }
    }

    /// <summary>AES with a random key kept in the product's app data folder.</summary>
    internal static class Crypto
    {
        private static byte[] Key()
        {
            string path = Path.Combine(InfoManager.GetProductAppDataFolder(), "master.key");
            if (!File.Exists(path))
            {
                byte[] key = new byte[32];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(key);
                File.WriteAllBytes(path, key);
            }
            return File.ReadAllBytes(path);
        }

        public static string Encrypt(string plain)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key();
                aes.GenerateIV();
                byte[] data = Encoding.UTF8.GetBytes(plain ?? string.Empty);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
                byte[] all = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(all, 0);
                cipher.CopyTo(all, aes.IV.Length);
                return Convert.ToBase64String(all);
            }
        }

        public static string Decrypt(string cipher)
        {
            byte[] all = Convert.FromBase64String(cipher);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key();
                byte[] iv = new byte[16];
                Array.Copy(all, iv, 16);
                aes.IV = iv;
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(all, 16, all.Length - 16));
            }
        }
    }
}
