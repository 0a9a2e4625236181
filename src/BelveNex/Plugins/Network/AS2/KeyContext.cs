using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelveNex.Resources.Plugins.Network;
using MimeKit.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Utilities.Collections;
using Org.BouncyCastle.X509;

namespace BelveNex.Plugins.Network.AS2
{
    /// <summary>
    /// An S/MIME context that lives as long as one job: the certificates and private keys come
    /// from files the step names, nothing is kept on disk.
    /// </summary>
    internal class KeyContext : TemporarySecureMimeContext
    {
        private readonly List<KeyValuePair<X509Certificate, AsymmetricKeyParameter>> keys = new List<KeyValuePair<X509Certificate, AsymmetricKeyParameter>>();

        /// <summary>Makes a private key available for decryption.</summary>
        public void AddKey(X509Certificate certificate, AsymmetricKeyParameter key)
        {
            keys.Add(new KeyValuePair<X509Certificate, AsymmetricKeyParameter>(certificate, key));
        }

        /// <summary>Encrypts with this algorithm alone, not the strongest one the context would prefer.</summary>
        public void EnableOnly(EncryptionAlgorithm algorithm)
        {
            Enable(algorithm);
            EncryptionAlgorithmRank = new[] { algorithm };
        }

        protected override AsymmetricKeyParameter GetPrivateKey(ISelector<X509Certificate> selector)
        {
            foreach (KeyValuePair<X509Certificate, AsymmetricKeyParameter> pair in keys)
            {
                if (selector.Match(pair.Key))
                    return pair.Value;
            }
            return base.GetPrivateKey(selector);
        }

        /// <summary>The certificates of a PEM or DER file, the first one first.</summary>
        public static X509Certificate[] ReadCertificates(string path)
        {
            return new X509CertificateParser().ReadCertificates(File.ReadAllBytes(path)).ToArray();
        }

        /// <summary>The private key of a PEM file (PKCS#1 or PKCS#8, not encrypted).</summary>
        public static AsymmetricKeyParameter ReadKey(string path)
        {
            using (StreamReader reader = File.OpenText(path))
            {
                object item;
                PemReader pem = new PemReader(reader);
                while ((item = pem.ReadObject()) != null)
                {
                    AsymmetricCipherKeyPair pair = item as AsymmetricCipherKeyPair;
                    if (pair != null)
                        return pair.Private;
                    AsymmetricKeyParameter key = item as AsymmetricKeyParameter;
                    if (key != null && key.IsPrivate)
                        return key;
                }
            }
            throw new InvalidDataException(string.Format(R.ErrorAS2NoKey_f, path));
        }
    }
}
