/*
 * Runs network drive steps through Task and checks their effect on the mappings file that Mappings
 * reads from StubsData's drives folder. In that file each line holds a drive, a remote path, a
 * persistent flag and a user, split by tabs. The constructor creates the shares, files, public
 * folder that the path in Map names before any test runs.
 */
using System.IO;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Runtime;
using BelveNex.Stubs;
using Xunit;

namespace Tests
{
    public class NetworkDriveTests
    {
        public NetworkDriveTests()
        {
            Directory.CreateDirectory(StubsData.Folder("shares", "files", "public"));
        }

        /// <summary>The stand-in's mappings: drive, remote path, persistent, user.</summary>
        private static string[] Mappings()
        {
            string file = StubsData.Folder("drives", "mappings.txt");
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        private static string Map(string letter)
        {
            return @"<Network.MapNetworkDrive NETWORKPATH='\\files\public' DRIVELETTER='" + letter + "' BRECONNECT='true' />";
        }

        [Fact]
        public void MapRecordsTheMapping()
        {
            new Task().Run(Map("M"));
            // Assert.Contains needs a whole line to match: drive, path, yes from
            // BRECONNECT='true', and an empty user field, each followed by a tab.
            Assert.Contains("M:\t\\\\files\\public\tyes\t", Mappings());
        }

        [Fact]
        public void DisconnectRemovesTheMapping()
        {
            // The mapping uses N but the disconnect names N:, so both letter forms refer to the
            // same drive.
            new Task().Run(Map("N") + "<Network.DisconnectNetworkDrive DRIVELETTER='N:' />");
            Assert.DoesNotContain(Mappings(), m => m.StartsWith("N:"));
        }

        [Fact]
        public void MappingAnAssignedLetterFails()
        {
            new Task().Run(Map("O"));
            // The second mapping uses lowercase o, so the check for an already assigned letter
            // ignores case.
            ActivityException e = Assert.Throws<ActivityException>(() => new Task().Run(Map("o")));
            Assert.Equal(MapDriveErrors.AssignedDrive, e.Code);
        }

        [Fact]
        public void DisconnectingAnUnmappedDriveFails()
        {
            ActivityException e = Assert.Throws<ActivityException>(() =>
                new Task().Run("<Network.DisconnectNetworkDrive DRIVELETTER='Q' />"));
            Assert.Equal(MapDriveErrors.NetworkDriveDoesNotExist, e.Code);
        }
    }
}
