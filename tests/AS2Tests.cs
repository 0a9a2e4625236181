/*
 * Runs the AS2 actions end to end: each test builds a task script as an XML string, runs it with
 * Task.Run, and checks the files, variables and datasets it leaves. As2Fixture is set up once for
 * the class. It makes a temp folder holding openssl-made certificate and key pairs for me, partner
 * and other, plus a data file, and starts two As2Partner processes: one holding the partner's key
 * and one holding the stranger's. The helpers turn short file names into paths in that folder
 * through the fixture's indexer. Tests chain Create, Send and Verify or Decode in one script, so
 * each step reads the file the step before wrote.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Runtime;
using BelveNex.Stubs;
using MimeKit;
using Org.BouncyCastle.Cms;
using Xunit;

namespace Tests
{
    /// <summary>Certificates made with openssl, and two partner stand-ins: one with the partner's key, one with a stranger's.</summary>
    public class As2Fixture : IDisposable
    {
        /// <summary>
        /// A new GUID per fixture keeps repeated runs from sharing certificates and messages.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "as2-" + Guid.NewGuid().ToString("N"));
        public readonly int Port, StrangerPort;
        private readonly Process partner, stranger;

        public As2Fixture()
        {
            Directory.CreateDirectory(Dir);
            // Each pair lands in Dir, the working directory Run sets, as name.key and name.crt.
            // -nodes leaves the key unencrypted, and the fixture waits for each openssl run before
            // going on.
            foreach (string name in new[] { "me", "partner", "other" })
                Run("openssl", string.Format("req -x509 -newkey rsa:2048 -nodes -keyout {0}.key -out {0}.crt -subj /CN={0} -days 2", name)).WaitForExit();
            // The GUID makes the payload differ per run. The decode test compares bytes exactly,
            // so both the \r\n and \n endings must come back unchanged.
            File.WriteAllText(Path.Combine(Dir, "data.txt"), "ISA*00*invoice 4711*" + Guid.NewGuid() + "\r\nline two\n");
            partner = Start("partner", out Port);
            stranger = Start("other", out StrangerPort);
        }

        public string this[string file] { get { return Path.Combine(Dir, file); } }

        private Process Start(string key, out int port)
        {
            // Binding to port 0 lets the system pick a free port, which is then released for the
            // partner process to listen on.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/As2Partner/bin/Debug/net48/As2Partner.exe"));
            Process process = Run("mono", string.Format("\"{0}\" {1} {2}.crt {2}.key", exe, port, key));
            // Polls up to 100 times, 100 ms apart (about 10 s), until the partner accepts a TCP
            // connection.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            return process;
        }

        private Process Run(string file, string arguments)
        {
            // Output and error are redirected and drained by empty handlers, so the child's pipes
            // are read continuously and cannot fill up.
            ProcessStartInfo info = new ProcessStartInfo(file, arguments) { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            Process process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        public void Dispose()
        {
            partner.Kill();
            stranger.Kill();
        }
    }

    public class AS2Tests : IClassFixture<As2Fixture>
    {
        private readonly As2Fixture f;

        public AS2Tests(As2Fixture fixture)
        {
            f = fixture;
        }

        /// <summary>A Create step for the data file, encrypted for the partner and signed by me as the switches say.</summary>
        private string Create(string message, string id, bool encrypt, bool sign)
        {
            // The message is encrypted with partner.crt and signed with me.crt and me.key, all as
            // paths in the fixture folder.
            return string.Format("<AS2.Create AS2MESSAGE='{0}' DATAFILE='{1}' AS2FROM='me' AS2TO='partner' SUBJECT='Invoice' MESSAGEID='{2}' "
                + "RECEIPT='true' SIGNRECEIPT='true' ENCRYPTMESSAGE='{3}' ENCRYPTIONALGORITHM='AES' KEYBITS='256' SIGNMESSAGE='{4}'>"
                + "<Encrypt CERTIFICATE='{5}' /><Sign CERTIFICATE='{6}' KEY='{7}' /></AS2.Create>",
                f[message], f["data.txt"], id, encrypt.ToString().ToLower(), sign.ToString().ToLower(), f["partner.crt"], f["me.crt"], f["me.key"]);
        }

        private string Send(string message, string receipt, int port)
        {
            return string.Format("<AS2.Send URL='http://127.0.0.1:{0}/as2' AS2MESSAGE='{1}' AS2RECEIPT='{2}' PROXYTYPE='ProxyNoProxy' />", port, f[message], f[receipt]);
        }

        private string Decode(string message, string data, string decryptKey, string verifyCert)
        {
            // message is passed as given rather than through f[], because a test decodes the copy
            // the partner kept outside Dir. decryptKey becomes a path stem that gets .crt and .key
            // appended, so "partner" gives Dir/partner.crt and Dir/partner.key.
            return string.Format("<AS2.Decode AS2MESSAGE='{0}' DATAFILE='{1}' RESULTVARIABLE='ok' RESULTDATASET='r' ERRORDATASET='e'>"
                + "<Decrypt CERTIFICATE='{2}.crt' KEY='{2}.key' /><Verify CERTIFICATE='{3}' /></AS2.Decode>", message, f[data], f[decryptKey], f[verifyCert]);
        }

        private string VerifyStep(string receipt)
        {
            return string.Format("<AS2.Verify AS2RECEIPT='{0}' RESULTVARIABLE='ok' RESULTDATASET='r' ERRORDATASET='e'><Verify CERTIFICATE='{1}' /></AS2.Verify>", f[receipt], f["partner.crt"]);
        }

        [Fact]
        public void CreateWritesEncryptedMessageWithAS2Headers()
        {
            new Task().Run(Create("c.msg", "create-1@me", true, true));
            string text = File.ReadAllText(f["c.msg"]);
            Assert.Contains("AS2-To: partner", text);
            Assert.Contains("Message-ID: <create-1@me>", text);
            Assert.Contains("enveloped-data", text);
            Assert.DoesNotContain("invoice 4711", text);

            // Swaps AES-256 for RC2-128 by replacing text in the script. The base64 body is then
            // decoded to DER to check that the CMS envelope names RC2-CBC (1.2.840.113549.3.2) and
            // that the message still decodes with the partner's key.
            new Task().Run(Create("rc2.msg", "create-2@me", true, true).Replace("'AES' KEYBITS='256'", "'RC2' KEYBITS='128'"));
            MemoryStream der = new MemoryStream();
            ((MimePart)MimeEntity.Load(f["rc2.msg"])).Content.DecodeTo(der);
            Assert.Equal("1.2.840.113549.3.2", new CmsEnvelopedData(der.ToArray()).EncryptionAlgOid);
            Assert.Equal("True", new Task().Run(Decode(f["rc2.msg"], "rc2.txt", "partner", "me.crt"))["ok"]);
        }

        [Fact]
        public void SendKeepsMessageAndWritesReceipt()
        {
            new Task().Run(Create("s.msg", "send-1@me", true, true) + Send("s.msg", "s.mdn", f.Port));
            Assert.Contains("Original-Message-ID: <send-1@me>", File.ReadAllText(f["s.mdn"]));
            Assert.True(File.Exists(StubsData.Folder("as2", "send-1@me.msg")));
        }

        [Fact]
        public void VerifyAcceptsPartnerSignedReceipt()
        {
            Task task = new Task().Run(Create("v.msg", "verify-1@me", true, true) + Send("v.msg", "v.mdn", f.Port) + VerifyStep("v.mdn"));
            Assert.Equal("True", task["ok"]);
            // Column 6 of the Verify result row holds the original message ID in angle brackets.
            Assert.Equal("<verify-1@me>", task.Runtime.Datasets["r"].Rows[0][6]);
            Assert.Empty(task.Runtime.Datasets["e"].Rows);
        }

        [Fact]
        public void DecodeRestoresKeptMessageAndWrongKeyIsReported()
        {
            string kept = StubsData.Folder("as2", "decode-1@me.msg");
            Task task = new Task().Run(Create("d.msg", "decode-1@me", true, true) + Send("d.msg", "d.mdn", f.Port) + Decode(kept, "back.txt", "partner", "me.crt"));
            Assert.Equal("True", task["ok"]);
            Assert.Equal(File.ReadAllBytes(f["data.txt"]), File.ReadAllBytes(f["back.txt"]));
            object[] row = task.Runtime.Datasets["r"].Rows[0];
            // Compares row[0], row[1] and row[3] to row[8]; row[2] is left out.
            Assert.Equal(new object[] { "me", "partner", "Invoice", "<decode-1@me>", "data.txt", true, true, true }, new[] { row[0], row[1], row[3], row[4], row[5], row[6], row[7], row[8] });

            // Decrypting with the stranger's key must fail in the Decryption category and must not
            // leave an output file.
            task = new Task().Run(Decode(kept, "wrong.txt", "other", "me.crt"));
            Assert.Equal("False", task["ok"]);
            Assert.Equal("Decryption", task.Runtime.Datasets["e"].Rows[0][0]);
            Assert.False(File.Exists(f["wrong.txt"]));
        }

        [Fact]
        public void TamperedOrUnsignedMessageIsNotVerified()
        {
            // Signs but does not encrypt, and sends the data as 7-bit text/plain, so the payload
            // stays readable in the file and the next line can change one digit. The leading space
            // keeps the replacement off SIGNRECEIPT='true'.
            new Task().Run(Create("t.msg", "tamper-1@me", false, true).Replace(" RECEIPT='true'", " CONTENTTYPE='text/plain' DATAENCODING='SevenBit' RECEIPT='false'"));
            File.WriteAllText(f["t.msg"], File.ReadAllText(f["t.msg"]).Replace("invoice 4711", "invoice 4712"));
            Task task = new Task().Run(Decode(f["t.msg"], "t.txt", "partner", "me.crt"));
            Assert.Equal("False", task["ok"]);
            // The tampered body must fail as a Signature error with 2 in column 2; the unsigned
            // message below expects 4 there.
            Assert.Equal(new object[] { "Signature", 2 }, new[] { task.Runtime.Datasets["e"].Rows[0][0], task.Runtime.Datasets["e"].Rows[0][2] });

            new Task().Run(Create("n.msg", "unsigned-1@me", false, false));
            task = new Task().Run(Decode(f["n.msg"], "n.txt", "partner", "me.crt"));
            Assert.Equal("False", task["ok"]);
            Assert.Equal(4, task.Runtime.Datasets["e"].Rows[0][2]);
        }

        [Fact]
        public void ReceiptSignedByAnotherKeyIsNotVerified()
        {
            // The stranger's process signs the receipt with other's key, so verifying it against
            // partner.crt must fail as a Certificate error with 3 in column 2.
            Task task = new Task().Run(Create("o.msg", "other-1@me", false, true) + Send("o.msg", "o.mdn", f.StrangerPort) + VerifyStep("o.mdn"));
            Assert.Equal("False", task["ok"]);
            Assert.Equal(new object[] { "Certificate", 3 }, new[] { task.Runtime.Datasets["e"].Rows[0][0], task.Runtime.Datasets["e"].Rows[0][2] });
        }

        [Fact]
        public void UnreachablePartnerEndsInAS2Error()
        {
            new Task().Run(Create("u.msg", "unreach-1@me", false, false));
            // The .invalid top-level domain is reserved and never resolves, so Send cannot connect
            // and must throw ActivityException with AS2Failed.
            ActivityException e = Assert.Throws<ActivityException>(() => new Task().Run(Send("u.msg", "u.mdn", f.Port).Replace("127.0.0.1", "no-partner.invalid")));
            Assert.Equal(AS2Error.AS2Failed, e.Code);
        }
    }
}
