// Stand-in for an AS2 trading partner's server: listens on 127.0.0.1, keeps each message it
// receives under STUBS_DATA/as2 (HTTP headers, an empty line, then the body, as an AS2 message
// file) and answers with a receipt (MDN) computed from the message: original message id and the
// MIC of the received content, signed when the message asks and the partner has a key. With its
// key it also decrypts the message to compute the MIC.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using BelveNex.Stubs;
using MimeKit;
using MimeKit.Cryptography;
using MimeKit.Utils;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Utilities.Collections;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace As2Partner
{
    public static class Program
    {
        private static X509Certificate certificate;
        private static AsymmetricKeyParameter key;

        /// <summary>Usage: As2Partner PORT [CERTIFICATE.pem KEY.pem]</summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: As2Partner PORT [CERTIFICATE.pem KEY.pem]");
                return 2;
            }
            if (args.Length > 2)
            {
                certificate = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(File.ReadAllBytes(args[1]));
                using (StreamReader reader = File.OpenText(args[2]))
                {
                    object item = new PemReader(reader).ReadObject();
                    key = item is AsymmetricCipherKeyPair ? ((AsymmetricCipherKeyPair)item).Private : (AsymmetricKeyParameter)item;
                }
            }
            Directory.CreateDirectory(StubsData.Folder("as2"));
            HttpListener listener = new HttpListener();
            // Listens only on the loopback address over plain HTTP. A trading partner's AS2
            // server, by contrast, is reached by the sender over the network.
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("AS2 partner listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
            }
        }

        private static void Handle(HttpListenerContext http)
        {
            MemoryStream data = new MemoryStream();
            StringBuilder head = new StringBuilder();
            foreach (string name in http.Request.Headers.AllKeys)
                head.Append(name).Append(": ").Append(http.Request.Headers[name]).Append("\r\n");
            byte[] bytes = Encoding.UTF8.GetBytes(head.Append("\r\n").ToString());
            data.Write(bytes, 0, bytes.Length);
            http.Request.InputStream.CopyTo(data);
            string id = http.Request.Headers["Message-ID"] ?? MimeUtils.GenerateMessageId();
            string file = Path.Combine(StubsData.Folder("as2"), Regex.Replace(id.Trim('<', '>'), "[^A-Za-z0-9.@_-]", "_") + ".msg");
            File.WriteAllBytes(file, data.ToArray());
            Console.WriteLine("received " + id + " into " + file);

            data.Position = 0;
            MimeEntity message = MimeEntity.Load(data);
            if (!message.Headers.Contains(HeaderId.DispositionNotificationTo))
            {
                http.Response.Close();
                return;
            }
            MimeEntity receipt = Receipt(message);
            string url = message.Headers["Receipt-Delivery-Option"];
            if (string.IsNullOrEmpty(url))
            {
                Answer(receipt, http.Response);
                return;
            }
            http.Response.Close();
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.Proxy = null;
            byte[] body = Write(receipt, (name, value) =>
            {
                if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) request.ContentType = value;
                else if (name.Equals("Date", StringComparison.OrdinalIgnoreCase) && DateUtils.TryParse(value, out DateTimeOffset date)) request.Date = date.UtcDateTime;
                else if (!WebHeaderCollection.IsRestricted(name)) request.Headers[name] = value;
            });
            using (Stream stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);
            request.GetResponse().Close();
        }

        /// <summary>The MDN for a message: decrypted with the partner's key to compute the MIC, signed when asked.</summary>
        private static MimeEntity Receipt(MimeEntity message)
        {
            string options = message.Headers["Disposition-Notification-Options"] ?? string.Empty;
            Match micalg = Regex.Match(options, @"signed-receipt-micalg\s*=\s*(?:required|optional)\s*,\s*([^,;\s]+)", RegexOptions.IgnoreCase);
            string algorithm = micalg.Success ? micalg.Groups[1].Value.ToLowerInvariant() : "sha1";
            string disposition = "automatic-action/MDN-sent-automatically; processed";
            string mic = null;
            using (PartnerContext context = new PartnerContext())
            {
                MimeEntity content = message;
                ApplicationPkcs7Mime encrypted = message as ApplicationPkcs7Mime;
                if (encrypted != null && encrypted.SecureMimeType == SecureMimeType.EnvelopedData)
                {
                    try
                    {
                        content = Org.BouncyCastle.Utilities.Properties.WithThreadProperty(Org.BouncyCastle.Utilities.Properties.CmsAllowLenientRsaPkcs1, "true", () => encrypted.Decrypt(context));
                    }
                    catch (Exception)
                    {
                        content = null;
                        disposition = "automatic-action/MDN-sent-automatically; processed/error: decryption-failed";
                    }
                }
                // The stub never checks the signature of a signed message, so the disposition
                // stays 'processed' whatever the signature holds. An AS2 receiver, by contrast,
                // reports a failed signature or integrity check in the disposition.
                if (content != null)
                {
                    MultipartSigned signed = content as MultipartSigned;
                    MemoryStream canonical = new MemoryStream();
                    FormatOptions format = FormatOptions.Default.Clone();
                    format.NewLineFormat = NewLineFormat.Dos;
                    (signed != null ? signed[0] : content).WriteTo(format, canonical);
                    using (HashAlgorithm hash = HashAlgorithm.Create(algorithm.Replace("-", string.Empty).ToUpperInvariant()))
                        mic = Convert.ToBase64String(hash.ComputeHash(canonical.ToArray())) + ", " + algorithm;
                }

                MultipartReport report = new MultipartReport("disposition-notification");
                report.Add(new TextPart("plain") { Text = "The message " + message.Headers[HeaderId.MessageId] + " was received; disposition: " + disposition });
                MessageDispositionNotification mdn = new MessageDispositionNotification();
                mdn.Fields.Add("Reporting-UA", "As2Partner stand-in");
                mdn.Fields.Add("Original-Recipient", "rfc822; " + message.Headers["AS2-To"]);
                mdn.Fields.Add("Final-Recipient", "rfc822; " + message.Headers["AS2-To"]);
                mdn.Fields.Add("Original-Message-ID", message.Headers[HeaderId.MessageId]);
                mdn.Fields.Add("Disposition", disposition);
                if (mic != null)
                    mdn.Fields.Add("Received-Content-MIC", mic);
                report.Add(mdn);
                MimeEntity receipt = report;
                if (options.IndexOf("signed-receipt-protocol", StringComparison.OrdinalIgnoreCase) >= 0 && key != null)
                {
                    CmsSigner signer = new CmsSigner(certificate, key);
                    signer.DigestAlgorithm = algorithm.Contains("256") ? DigestAlgorithm.Sha256 : algorithm.Contains("512") ? DigestAlgorithm.Sha512 : DigestAlgorithm.Sha1;
                    receipt = MultipartSigned.Create(context, signer, report);
                }
                receipt.Headers.Insert(0, new Header("AS2-Version", "1.2"));
                receipt.Headers.Insert(1, new Header("AS2-From", message.Headers["AS2-To"]));
                receipt.Headers.Insert(2, new Header("AS2-To", message.Headers["AS2-From"]));
                receipt.Headers.Insert(3, new Header("Message-ID", "<" + MimeUtils.GenerateMessageId() + ">"));
                receipt.Headers.Insert(4, new Header("Subject", "Receipt for " + message.Headers[HeaderId.MessageId]));
                receipt.Headers.Insert(5, new Header("Date", DateUtils.FormatDate(DateTimeOffset.Now)));
                return receipt;
            }
        }

        private static void Answer(MimeEntity receipt, HttpListenerResponse response)
        {
            byte[] body = Write(receipt, (name, value) =>
            {
                if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) response.ContentType = value;
                else response.Headers[name] = value;
            });
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        /// <summary>Hands the entity's top headers to a sink (unfolded) and returns its body.</summary>
        private static byte[] Write(MimeEntity entity, Action<string, string> header)
        {
            MemoryStream stream = new MemoryStream();
            FormatOptions format = FormatOptions.Default.Clone();
            format.NewLineFormat = NewLineFormat.Dos;
            entity.WriteTo(format, stream);
            byte[] all = stream.ToArray();
            int end = Encoding.ASCII.GetString(all).IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4;
            foreach (Header h in entity.Headers)
                header(h.Field, Regex.Replace(Encoding.UTF8.GetString(h.RawValue), @"\r?\n(?=[ \t])", string.Empty).Trim());
            return all.Skip(end).ToArray();
        }

        /// <summary>An S/MIME context that finds the partner's own key for decryption.</summary>
        private class PartnerContext : TemporarySecureMimeContext
        {
            protected override AsymmetricKeyParameter GetPrivateKey(ISelector<X509Certificate> selector)
            {
                return key != null && selector.Match(certificate) ? key : base.GetPrivateKey(selector);
            }
        }
    }
}
