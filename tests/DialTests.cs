/*
 * Checks the Network.Connect and Network.Disconnect jobs against a dial-up service that keeps its
 * phonebook and open connections as files. The constructor writes a phonebook with the entries
 * Office and Lab before each test, and Open reads the connection list back as tab-separated lines.
 */
using System;
using System.IO;
using System.Linq;
using BelveNex.Stubs;
using Xunit;

namespace Tests
{
    public class DialTests
    {
        public DialTests()
        {
            Directory.CreateDirectory(StubsData.Folder("ras"));
            File.WriteAllText(StubsData.Folder("ras", "rasphone.pbk"), "[Office]\nPhoneNumber=5551234\n\n[Lab]\nPhoneNumber=5550001\n");
        }

        /// <summary>The stand-in's open connections: handle, entry, number, user.</summary>
        private static string[] Open()
        {
            string file = StubsData.Folder("ras", "connections.txt");
            // A missing file counts as no open connections, so Assert.Empty holds after a full
            // hang-up.
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        [Fact]
        public void ConnectDialsThePhonebookEntry()
        {
            new Task().Run("<Network.Connect CONNTYPE='Entry' ENTRY='Office' USERNAME='bob' PASSWORD='pw' />");
            // The entry is resolved to its PhoneNumber from the phonebook, so the line ends with
            // 5551234 and the user.
            Assert.Contains(Open(), c => c.EndsWith("\tOffice\t5551234\tbob"));
        }

        [Fact]
        public void DisconnectHangsUpTheEntryThenAll()
        {
            new Task().Run("<Network.Connect CONNTYPE='Entry' ENTRY='Lab' /><Network.Connect CONNTYPE='Number' NUMBER='5559999' />");
            // ENTRY='lab' in lower case still closes the Lab connection, and the connection
            // dialled by number stays open.
            new Task().Run("<Network.Disconnect DISCTYPE='Entry' ENTRY='lab' />");
            Assert.DoesNotContain(Open(), c => c.Contains("\tLab\t"));
            Assert.Contains(Open(), c => c.Contains("\t5559999\t"));

            new Task().Run("<Network.Disconnect DISCTYPE='All' />");
            Assert.Empty(Open());
        }

        [Fact]
        public void UnknownEntryIsRedialledLoggedAndFails()
        {
            Task task = new Task();
            Exception e = Assert.ThrowsAny<Exception>(() => task.Run("<Network.Connect CONNTYPE='Entry' ENTRY='Nowhere' BREDIALSETTING='true'"
                + " REDIALFREQ='1' REDIALTIME='1' WAITTYPE='Milliseconds' />"));
            Assert.Contains("error 623", e.Message);
            // With REDIALFREQ='1' the failure is logged exactly twice, and no connection line is
            // left for the unknown entry.
            Assert.Equal(2, task.Log.Count(l => l.Contains("error 623")));
            Assert.DoesNotContain(Open(), c => c.Contains("Nowhere"));
        }
    }
}
