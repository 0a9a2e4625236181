/*
 * Builds AS2 message files with MimeKit by signing the content part, then encrypting the result,
 * and puts the AS2 and MIME headers on top of that entity, so one file holds both the HTTP headers
 * and the body. SendMessage splits such a file at its first empty line, turns the top headers into
 * HTTP request headers, posts the body and stores the answer's headers and body as a receipt file.
 * DecodeMessage and VerifyReceipt load these files back, decrypt with the decryption keys and
 * check signatures, gathering decryption, signature and receipt problems as ErrorData rows. The
 * five certificate lists and three flags are state that callers fill before these calls; each call
 * opens its own KeyContext.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Plugins.Network.Data;
using BelveNex.Plugins.Network.Dataset;
using BelveNex.Resources.Plugins.Network;
using MimeKit;
using MimeKit.Cryptography;
using MimeKit.Utils;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Security;
using BcCertificate = Org.BouncyCastle.X509.X509Certificate;
using Header = MimeKit.Header;

namespace BelveNex.Plugins.Network.AS2
{
    /// <summary>
    /// Creates, sends, decodes and verifies AS2 messages and receipts (MDN) with MimeKit's S/MIME.
    /// A message file is a MIME entity whose top headers are the AS2 headers that go over HTTP;
    /// a receipt file is the partner's answer, its HTTP headers then its body.
    /// </summary>
    public class AS2Client
    {
        /// <summary>
        /// Every entry becomes a recipient, so the holder of any one of their keys can decrypt.
        /// Only the first certificate read from each entry's file is used.
        /// </summary>
        public List<Encrypt> EncryptionCertificates { get; } = new List<Encrypt>();

        /// <summary>
        /// Only the first entry is used for signing; the rest are ignored.
        /// </summary>
        public List<Sign> SignatureCertificates { get; } = new List<Sign>();

        /// <summary>
        /// Each entry's first certificate and its key are added to the decoding context, so a
        /// message encrypted to any of them can be opened.
        /// </summary>
        public List<Decrypt> DecryptionCertificates { get; } = new List<Decrypt>();

        /// <summary>
        /// Besides giving trusted signers, this list decides whether an unsigned message is an
        /// error: with any entry here, a message without a signature gets error code 4.
        /// </summary>
        public List<Verify> MessageVerifyingCertificates { get; } = new List<Verify>();

        /// <summary>
        /// Works like the message list, but for receipts, which are always checked with a digest
        /// check and never trust embedded or local certificates.
        /// </summary>
        public List<Verify> ReceiptVerifyingCertificates { get; } = new List<Verify>();

        /// <summary>Decode trusts the certificate that a message's signature carries.</summary>
        public bool UseEmbeddedCertificates { get; set; }

        /// <summary>Decode trusts the certificates of the user's certificate store.</summary>
        public bool UseLocalCertificates { get; set; }

        /// <summary>Decode checks that the content matches the signature's digest.</summary>
        public bool VerifyMessageDigest { get; set; }

        /// <summary>Writes the AS2 message file from the data file: signed, then encrypted, as the construct says.</summary>
        public void CreateMessage(string messageFile, string dataFile, MessageConstruct message)
        {
            // An empty content type falls back to application/octet-stream; a malformed one makes
            // ContentType.Parse throw before any file is written.
            MimePart part = new MimePart(ContentType.Parse(string.IsNullOrEmpty(message.ContentType) ? "application/octet-stream" : message.ContentType));
            if (!string.IsNullOrEmpty(message.Charset))
                part.ContentType.Charset = message.Charset;
            part.Content = new MimeContent(new MemoryStream(File.ReadAllBytes(dataFile)));
            // Encoding throws ArgumentException for an unknown option and also for "default", so
            // DataEncoding must name a concrete MimeKit encoding, e.g. "dteBase64".
            part.ContentTransferEncoding = Encoding(message.DataEncoding);
            part.ContentDisposition = new ContentDisposition(ContentDisposition.Attachment);
            // Without a file name in the construct, the data file's own name is used.
            part.FileName = string.IsNullOrEmpty(message.FileName) ? Path.GetFileName(dataFile) : message.FileName;
            if (message.SetFileCreated)
                part.ContentDisposition.CreationDate = message.FileCreated;
            if (message.SetFileModified)
                part.ContentDisposition.ModificationDate = message.FileModified;
            // entity is always the outermost layer so far. Signing wraps the plain part and
            // encryption wraps whatever is there, so a message that is both is signed first and
            // then encrypted.
            MimeEntity entity = part;
            using (KeyContext context = new KeyContext())
            {
                if (message.SignatureEnabled)
                {
                    Sign sign = SignatureCertificates.FirstOrDefault();
                    if (sign == null)
                        throw new InvalidOperationException(R.ErrorAS2NoSignCertificate);
                    BcCertificate[] chain = KeyContext.ReadCertificates(sign.Certificate);
                    // With SignatureIncludeChain off, only the first certificate of the file goes
                    // into the signature.
                    CmsSigner signer = new CmsSigner(message.SignatureIncludeChain ? chain : chain.Take(1), KeyContext.ReadKey(sign.Key));
                    // Digest throws for an unknown name and for None, so a digest must always be
                    // named.
                    signer.DigestAlgorithm = Digest(message.SignatureDigestAlgorithm);
                    // The signing-time attribute uses SignatureTime converted to UTC.
                    if (message.SetSignatureTime)
                    {
                        // The signing-time attribute given here is kept; without one the time of signing is used.
                        Asn1EncodableVector attributes = new Asn1EncodableVector(new Org.BouncyCastle.Asn1.Cms.Attribute(CmsAttributes.SigningTime, new DerSet(new Time(message.SignatureTime.ToUniversalTime()))));
                        signer.SignedAttributes = new AttributeTable(attributes);
                    }
                    MultipartSigned signed = MultipartSigned.Create(context, signer, entity);
                    ((MimePart)signed[1]).ContentTransferEncoding = Encoding(message.SignatureEncoding);
                    entity = signed;
                }
                if (message.EncryptionEnabled)
                {
                    if (EncryptionCertificates.Count == 0)
                        throw new InvalidOperationException(R.ErrorAS2NoEncryptCertificate);
                    // RC2 and AES take the key size, e.g. "Aes" with 256 bits becomes Aes256;
                    // other algorithms ignore the bits.
                    EncryptionAlgorithm algorithm = Algorithm(message.EncryptionAlgorithm, message.EncryptionBitsInKey);
                    context.EnableOnly(algorithm);
                    CmsRecipientCollection recipients = new CmsRecipientCollection();
                    foreach (Encrypt encrypt in EncryptionCertificates)
                    {
                        CmsRecipient recipient = new CmsRecipient(KeyContext.ReadCertificates(encrypt.Certificate)[0]);
                        // Each recipient lists only the chosen algorithm, so the content key is
                        // encrypted with that algorithm for every recipient.
                        recipient.EncryptionAlgorithms = new[] { algorithm };
                        recipients.Add(recipient);
                    }
                    ApplicationPkcs7Mime encrypted = ApplicationPkcs7Mime.Encrypt(context, recipients, entity);
                    encrypted.ContentTransferEncoding = Encoding(message.EncryptionEncoding);
                    entity = encrypted;
                }
            }

            // Headers are collected in order and then inserted at the top of the entity, ahead of
            // its own MIME headers. SendMessage later sends them as HTTP headers.
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
            Action<string, string> add = (name, value) => headers.Add(new KeyValuePair<string, string>(name, value));
            add("AS2-Version", "1.2");
            add("AS2-From", message.AS2From);
            add("AS2-To", message.AS2To);
            // A given ID has its angle brackets trimmed and then put back, so "<a@b>" and "a@b"
            // both become "<a@b>". Without an ID, MimeKit generates one.
            add("Message-ID", "<" + (string.IsNullOrEmpty(message.MessageID) ? MimeUtils.GenerateMessageId() : message.MessageID.Trim('<', '>')) + ">");
            add("Subject", EncodeHeader(message.Subject ?? string.Empty, message.HeaderEncoding, message.Charset));
            add("Date", DateUtils.FormatDate(message.SetAS2MessageDate ? new DateTimeOffset(message.Date) : DateTimeOffset.Now));
            add("MIME-Version", "1.0");
            if (message.ReceiptEnabled)
            {
                // With an asynchronous receipt the header names the receipt URL; otherwise it
                // names the sender's AS2 name.
                add("Disposition-Notification-To", message.AsyncReceipt ? message.ReceiptURL : message.AS2From);
                if (message.ReceiptSigned)
                {
                    string micalg = MicAlg(message.ReceiptDigestAlgorithm);
                    // Unless only the chosen digest is asked for, sha-256 and sha1 are added as
                    // fallbacks and Distinct drops repeats. For example, "sha-256" gives
                    // "sha-256,sha1" and "sha-512" gives "sha-512,sha-256,sha1".
                    if (!message.ReceiptDigestAlgorithmOnly)
                        micalg = string.Join(",", new[] { micalg, "sha-256", "sha1" }.Distinct());
                    // For example, with both parts required and sha1 alone, the value is
                    // "signed-receipt-protocol=required,pkcs7-signature;
                    // signed-receipt-micalg=required,sha1".
                    add("Disposition-Notification-Options", string.Format("signed-receipt-protocol={0},pkcs7-signature; signed-receipt-micalg={1},{2}",
                        message.ReceiptSignatureProtocolRequired ? "required" : "optional", message.ReceiptDigestAlgorithmRequired ? "required" : "optional", micalg));
                }
                if (message.AsyncReceipt)
                    add("Receipt-Delivery-Option", message.ReceiptURL);
            }
            // Inserting at index i keeps the collected order at the top, before the entity's own
            // headers.
            for (int i = 0; i < headers.Count; i++)
            {
                // SetRawValue makes the value be written exactly as built, without MimeKit's own
                // encoding or folding. That is why the raw bytes must carry the leading space and
                // the closing CRLF.
                Header header = new Header(headers[i].Key, "-");
                header.SetRawValue(System.Text.Encoding.UTF8.GetBytes(" " + headers[i].Value + "\r\n"));
                entity.Headers.Insert(i, header);
            }
            using (FileStream stream = File.Create(messageFile))
                entity.WriteTo(Format(), stream);
        }

        /// <summary>Posts the message file, its top headers as HTTP headers, and writes the answer to the receipt file.</summary>
        public void SendMessage(string url, string messageFile, string receiptFile, AS2Construct construct)
        {
            byte[] data = File.ReadAllBytes(messageFile);
            // The headers end at the first empty line; without one, everything counts as headers
            // and the body is empty.
            int body = BodyStart(data);
            HeaderList headers = HeaderList.Load(new MemoryStream(data, 0, body));
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            foreach (Header header in headers)
            {
                string value = Raw(header);
                // Content-Type and Date go through their properties, because HttpWebRequest
                // refuses them in Headers. Other restricted headers are not sent.
                if (header.Id == HeaderId.ContentType)
                    request.ContentType = value;
                else if (header.Id == HeaderId.Date)
                {
                    DateTimeOffset date;
                    // A Date header that does not parse is dropped rather than sent.
                    if (DateUtils.TryParse(value, out date))
                        request.Date = date.LocalDateTime;
                }
                else if (!WebHeaderCollection.IsRestricted(header.Field))
                    request.Headers[header.Field] = value;
            }
            // Basic authentication encodes "username:password" as UTF-8 and then Base64.
            if (construct.AuthenticationType == Actions.AuthenticationType.Basic)
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(construct.Username + ":" + construct.Password));
            // Timeout is in seconds and sets both the request and read/write timeouts, e.g. 30
            // gives 30000 ms. Zero or less keeps the defaults.
            if (construct.Timeout > 0)
                request.Timeout = request.ReadWriteTimeout = construct.Timeout * 1000;
            request.UserAgent = construct.UserAgent;
            if (construct.IgnoreServerCertificate)
                request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            // The client certificate is loaded from the file the construct names, using the
            // passphrase.
            if (!string.IsNullOrEmpty(construct.Certificate))
                request.ClientCertificates.Add(new X509Certificate2(construct.Certificate, construct.Passphrase));
            // A null proxy means a direct connection.
            request.Proxy = Proxy(construct.Proxy);
            // Only the body is posted; the header block before it already went as HTTP headers.
            request.ContentLength = data.Length - body;
            using (Stream stream = request.GetRequestStream())
                stream.Write(data, body, data.Length - body);
            // GetResponse throws a WebException for an error status, so in that case no receipt
            // file is created.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (FileStream file = File.Create(receiptFile))
            {
                // The receipt file is laid out as a MIME entity, with header lines, an empty line
                // and then the body, so VerifyReceipt can load it with MimeEntity.Load.
                StringBuilder text = new StringBuilder();
                foreach (string name in response.Headers.AllKeys)
                    text.Append(name).Append(": ").Append(response.Headers[name]).Append("\r\n");
                byte[] head = System.Text.Encoding.UTF8.GetBytes(text.Append("\r\n").ToString());
                file.Write(head, 0, head.Length);
                using (Stream stream = response.GetResponseStream())
                    stream.CopyTo(file);
            }
        }

        /// <summary>Decrypts and verifies a message file; the content goes to the data file when nothing is wrong.</summary>
        public MessageDataset DecodeMessage(string messageFile, string dataFile)
        {
            MimeEntity entity = MimeEntity.Load(messageFile);
            // A file without top headers throws at once rather than returning an error row.
            if (entity.Headers.Count == 0)
                throw new FormatException(R.ErrorAS2NoHeaders);
            MessageDataset result = new MessageDataset();
            result.Errors = new List<ErrorData>();
            result.AS2From = entity.Headers["AS2-From"];
            result.AS2To = entity.Headers["AS2-To"];
            result.Date = entity.Headers[HeaderId.Date];
            result.Subject = entity.Headers[HeaderId.Subject];
            result.MessageId = entity.Headers[HeaderId.MessageId];
            result.ReceiptEnabled = entity.Headers.Contains(HeaderId.DispositionNotificationTo);
            using (KeyContext context = new KeyContext())
            {
                foreach (Decrypt decrypt in DecryptionCertificates)
                    context.AddKey(KeyContext.ReadCertificates(decrypt.Certificate)[0], KeyContext.ReadKey(decrypt.Key));
                // trusted serves both as the list of accepted signers and as certificates imported
                // into the context, so signatures can find them.
                List<BcCertificate> trusted = Trusted(context, MessageVerifyingCertificates);
                if (UseLocalCertificates)
                {
                    // With UseLocalCertificates, every certificate in the current user's My and
                    // AddressBook stores joins the trusted list and the context.
                    foreach (StoreName name in new[] { StoreName.My, StoreName.AddressBook })
                    {
                        X509Store store = new X509Store(name, StoreLocation.CurrentUser);
                        store.Open(OpenFlags.ReadOnly);
                        foreach (X509Certificate2 certificate in store.Certificates)
                        {
                            trusted.Add(DotNetUtilities.FromX509Certificate(certificate));
                            context.Import(trusted[trusted.Count - 1]);
                        }
                        store.Close();
                    }
                }
                ApplicationPkcs7Mime encrypted = entity as ApplicationPkcs7Mime;
                // Only enveloped data is decrypted; other pkcs7-mime types pass on unchanged to
                // the signature check.
                if (encrypted != null && encrypted.SecureMimeType == SecureMimeType.EnvelopedData)
                {
                    result.EncryptionEnabled = true;
                    try
                    {
                        // RC2 keys have no fixed size, so BouncyCastle unwraps them only when leniency is allowed.
                        entity = Org.BouncyCastle.Utilities.Properties.WithThreadProperty(Org.BouncyCastle.Utilities.Properties.CmsAllowLenientRsaPkcs1, "true", () => encrypted.Decrypt(context));
                    }
                    catch (Exception e)
                    {
                        // On failure the dataset returns at once: Result keeps its default false,
                        // no signature is checked and no data file is written.
                        result.Errors.Add(new ErrorData("Decryption", R.ErrorAS2DecryptionFailed, 1, e.Message));
                        return result;
                    }
                }
                MultipartSigned signed = entity as MultipartSigned;
                if (signed != null)
                {
                    result.SignatureEnabled = true;
                    // With UseEmbeddedCertificates the trusted list is passed as null, so any
                    // signer certificate is accepted and only the digest check, if enabled, can
                    // fail.
                    Check(signed.Verify(context), UseEmbeddedCertificates ? null : trusted, VerifyMessageDigest, result.Errors);
                    // Part 0 of a multipart/signed is the signed content, which replaces the
                    // entity for the steps below.
                    entity = signed[0];
                }
                else if (MessageVerifyingCertificates.Count > 0)
                    result.Errors.Add(new ErrorData("Signature", R.ErrorAS2NotSigned, 4, R.ErrorAS2NotSigned));
            }
            // If the remaining content is not a single MIME part, such as a multipart, FileName
            // stays null, Result stays false and no data file is written.
            MimePart part = entity as MimePart;
            if (part != null)
            {
                result.FileName = part.FileName;
                // The data file is written only when no error row was added.
                result.Result = result.Errors.Count == 0;
                if (result.Result)
                {
                    using (FileStream stream = File.Create(dataFile))
                        part.Content.DecodeTo(stream);
                }
            }
            return result;
        }

        /// <summary>Verifies a receipt file's signature against the receipt verifying certificates and reads its fields.</summary>
        public ReceiptDataset VerifyReceipt(string receiptFile)
        {
            MimeEntity entity = MimeEntity.Load(receiptFile);
            ReceiptDataset result = new ReceiptDataset();
            result.Errors = new List<ErrorData>();
            result.AS2From = entity.Headers["AS2-From"];
            result.AS2To = entity.Headers["AS2-To"];
            result.Date = entity.Headers[HeaderId.Date];
            result.Subject = entity.Headers[HeaderId.Subject];
            result.MessageId = entity.Headers[HeaderId.MessageId];
            MultipartSigned signed = entity as MultipartSigned;
            if (signed != null)
            {
                using (KeyContext context = new KeyContext())
                    Check(signed.Verify(context), Trusted(context, ReceiptVerifyingCertificates), true, result.Errors);
                entity = signed[0];
            }
            else if (ReceiptVerifyingCertificates.Count > 0)
                result.Errors.Add(new ErrorData("Signature", R.ErrorAS2NotSigned, 4, R.ErrorAS2NotSigned));
            MultipartReport report = entity as MultipartReport;
            // The disposition notification is looked for among the direct parts of a
            // multipart/report; any other content type has none.
            MessageDispositionNotification mdn = report == null ? null : report.OfType<MessageDispositionNotification>().FirstOrDefault();
            if (mdn == null)
            {
                // The error row carries the MIME type that was found instead, e.g. "text/plain".
                result.Errors.Add(new ErrorData("Receipt", R.ErrorAS2NotReceipt, 5, entity.ContentType.MimeType));
                return result;
            }
            // The first text part of the report, usually the human-readable explanation, becomes
            // Text; without one, Text is null.
            TextPart text = report.OfType<TextPart>().FirstOrDefault();
            result.Text = text == null ? null : text.Text;
            result.OriginalMessageId = mdn.Fields["Original-Message-ID"];
            result.OriginalRecipient = mdn.Fields["Original-Recipient"];
            result.FinalRecipient = mdn.Fields["Final-Recipient"];
            string disposition = mdn.Fields["Disposition"] ?? string.Empty;
            // Matches a slash followed by error, failed or failure, case-insensitively. For
            // example, "automatic-action/MDN-sent-automatically; processed/error:
            // decryption-failed" adds code 6, while "...; processed" alone passes.
            if (Regex.IsMatch(disposition, @"/\s*(error|failed|failure)", RegexOptions.IgnoreCase))
                result.Errors.Add(new ErrorData("Receipt", R.ErrorAS2ReceiptDisposition, 6, disposition));
            result.Result = result.Errors.Count == 0;
            return result;
        }

        /// <summary>The certificates of the Verify items, also made known to the context so that signatures find them.</summary>
        private static List<BcCertificate> Trusted(KeyContext context, List<Verify> items)
        {
            List<BcCertificate> trusted = new List<BcCertificate>();
            foreach (Verify verify in items)
            {
                // Every certificate in each file is trusted, not only the first one.
                foreach (BcCertificate certificate in KeyContext.ReadCertificates(verify.Certificate))
                {
                    trusted.Add(certificate);
                    context.Import(certificate);
                }
            }
            return trusted;
        }

        /// <summary>Adds an error row for each signer that is not trusted (null trusts any found) and each signature that does not match.</summary>
        private static void Check(DigitalSignatureCollection signatures, List<BcCertificate> trusted, bool digest, List<ErrorData> errors)
        {
            foreach (IDigitalSignature signature in signatures)
            {
                SecureMimeDigitalCertificate signer = signature.SignerCertificate as SecureMimeDigitalCertificate;
                // Code 3 is for a signer that is missing, or that is not in a non-null trusted
                // list. The detail gives the signer's subject name when it is known.
                if (signer == null || (trusted != null && !trusted.Contains(signer.Certificate)))
                    errors.Add(new ErrorData("Certificate", R.ErrorAS2SignerUnknown, 3, signer == null ? R.ErrorAS2SignerUnknown : signer.Certificate.SubjectDN.ToString()));
                // Without the digest check, or without a signer certificate, the signature itself
                // is not verified.
                if (!digest || signer == null)
                    continue;
                // Verify(true) checks only the signature over the content, not the certificate
                // chain; trust in the signer comes from the list check above.
                try
                {
                    ((SecureMimeDigitalSignature)signature).Verify(true);
                }
                catch (Exception e)
                {
                    // A signature that does not match adds code 2, with the exception's message as
                    // the detail.
                    errors.Add(new ErrorData("Signature", R.ErrorAS2SignatureInvalid, 2, e.Message));
                }
            }
        }

        private static IWebProxy Proxy(ProxyConstruct proxy)
        {
            // A null construct counts as no proxy.
            switch (proxy == null ? Actions.ProxyType.ProxyNoProxy : proxy.Type)
            {
                case Actions.ProxyType.Custom:
                    // The custom proxy gets credentials only when a user name is set.
                    WebProxy custom = new WebProxy(proxy.Server, proxy.Port);
                    if (!string.IsNullOrEmpty(proxy.Username))
                        custom.Credentials = new NetworkCredential(proxy.Username, proxy.Password);
                    return custom;
                case Actions.ProxyType.DefaultSystem:
                case Actions.ProxyType.DefaultWinHTTP:
                    // Both default choices use the system proxy.
                    return WebRequest.GetSystemWebProxy();
                default:
                    return null;
            }
        }

        /// <summary>The header's value as written, unfolded.</summary>
        private static string Raw(Header header)
        {
            // Folded lines are joined by removing a line break that is followed by a space or tab,
            // then the value is trimmed. For example, " text/plain;\r\n\tcharset=x\r\n" becomes
            // "text/plain;\tcharset=x".
            return Regex.Replace(System.Text.Encoding.UTF8.GetString(header.RawValue), @"\r?\n(?=[ \t])", string.Empty).Trim();
        }

        /// <summary>Where the body starts: after the first empty line.</summary>
        private static int BodyStart(byte[] data)
        {
            // Looks for LF LF or LF CR LF. For example, in "A: b\r\n\r\nbody" the LF at index 5 is
            // followed by CR and LF, so the body starts at 8.
            for (int i = 0; i + 1 < data.Length; i++)
            {
                if (data[i] == '\n' && data[i + 1] == '\n')
                    return i + 2;
                if (data[i] == '\n' && data[i + 1] == '\r' && i + 2 < data.Length && data[i + 2] == '\n')
                    return i + 3;
            }
            return data.Length;
        }

        private static FormatOptions Format()
        {
            // The default options are cloned so that the shared instance is not changed.
            FormatOptions options = FormatOptions.Default.Clone();
            options.NewLineFormat = NewLineFormat.Dos;
            return options;
        }

        /// <summary>The option name after a parameter prefix such as "dte", in lower case.</summary>
        private static string Option(string parameter, string prefix)
        {
            string value = parameter ?? string.Empty;
            // Null counts as empty. The prefix is removed only on an exact, case-sensitive match
            // before the value is lowercased, so "dteBase64" and "Base64" both give "base64".
            return (value.StartsWith(prefix, StringComparison.Ordinal) ? value.Substring(prefix.Length) : value).ToLowerInvariant();
        }

        private static ContentEncoding Encoding(string parameter)
        {
            ContentEncoding encoding;
            // "default" is rejected on its own, because it would otherwise parse as MimeKit's
            // Default encoding.
            if (Option(parameter, "dte") == "default" || !Enum.TryParse(Option(parameter, "dte"), true, out encoding))
                throw new ArgumentException(string.Format(R.ErrorAS2UnknownOption_f, parameter));
            return encoding;
        }

        private static DigestAlgorithm Digest(string parameter)
        {
            DigestAlgorithm digest;
            // None parses but is rejected, since signing needs a real digest.
            if (!Enum.TryParse(Option(parameter, "sda"), true, out digest) || digest == DigestAlgorithm.None)
                throw new ArgumentException(string.Format(R.ErrorAS2UnknownOption_f, parameter));
            return digest;
        }

        /// <summary>The micalg name of a digest, e.g. "sha-256" or "sha1".</summary>
        private static string MicAlg(string parameter)
        {
            string name = Digest(parameter).ToString().ToLowerInvariant();
            // For example, Sha256 gives "sha256" and then "sha-256", and Sha384 gives "sha-384";
            // sha1 and md5 keep their names.
            return name == "sha1" || name == "md5" ? name : name.Replace("sha", "sha-");
        }

        /// <summary>The algorithm by its name; RC2 and AES take the key bits after the name.</summary>
        private static EncryptionAlgorithm Algorithm(string name, int bits)
        {
            EncryptionAlgorithm algorithm;
            // The names must match exactly, e.g. "Aes" with 128 gives "Aes128". Other names, such
            // as "TripleDes", are parsed without bits.
            string full = name == "RC2" || name == "Aes" ? name + bits : name;
            if (!Enum.TryParse(full, true, out algorithm))
                throw new ArgumentException(string.Format(R.ErrorAS2UnknownOption_f, full));
            return algorithm;
        }

        /// <summary>A header text in the header encoding ("hteBase64", "hteQuotedPrintable" or "hteNone") when it is not plain ASCII.</summary>
        private static string EncodeHeader(string text, string parameter, string charset)
        {
            string option = Option(parameter, "hte");
            // ASCII text is returned unchanged whatever the option; "none" also passes non-ASCII
            // text as it is.
            if (text.All(c => c < 128) || option == "none")
                return text;
            // Without a charset, UTF-8 is used; an unknown charset name makes GetEncoding throw.
            System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(string.IsNullOrEmpty(charset) ? "utf-8" : charset);
            byte[] bytes = encoding.GetBytes(text);
            if (option == "base64")
                return "=?" + encoding.WebName + "?B?" + Convert.ToBase64String(bytes) + "?=";
            // Any other option, such as "hteDefault", throws.
            if (option != "quotedprintable")
                throw new ArgumentException(string.Format(R.ErrorAS2UnknownOption_f, parameter));
            StringBuilder q = new StringBuilder("=?" + encoding.WebName + "?Q?");
            foreach (byte b in bytes)
                q.Append(b == ' ' ? "_" : char.IsLetterOrDigit((char)b) && b < 128 ? ((char)b).ToString() : "=" + b.ToString("X2"));
            return q.Append("?=").ToString();
        }
    }
}
