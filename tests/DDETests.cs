/*
 * Checks the DDE Request, Poke and Execute jobs against a server that keeps its items as files in
 * one folder per application and topic. Each test makes that folder through Server, runs one job
 * as step markup through Task.Run, then reads back the item file, execute.log or the thrown
 * ActivityException.
 */
using System.Diagnostics;
using System.IO;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Runtime;
using BelveNex.Stubs;
using Xunit;

namespace Tests
{
    public class DDETests
    {
        /// <summary>Starts a stand-in DDE server for the application and topic.</summary>
        private static string Server(string application, string topic)
        {
            // StubsData.Folder builds the path from the parts given, and CreateDirectory does
            // nothing if the folder already exists, so tests can share one application across
            // several topics.
            string folder = StubsData.Folder("dde", application, topic);
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void RequestReadsTheItemIntoTheVariable()
        {
            File.WriteAllText(Path.Combine(Server("Calc", "Sheet1"), "A1"), "42");
            // APPLICATION is lower-case here while the folder was made as Calc, so the read
            // succeeds only if application names are matched regardless of case.
            Task task = new Task().Run("<DDE.Request APPLICATION='calc' TOPIC='Sheet1' ITEM='A1' TIMEOUT='5' RESULT='v' />");
            Assert.Equal("42", task["v"]);
        }

        [Fact]
        public void PokeSetsTheItem()
        {
            string folder = Server("Calc", "Sheet2");
            new Task().Run("<DDE.Poke APPLICATION='Calc' TOPIC='Sheet2' ITEM='B2' DATA='hello' TIMEOUT='5' />");
            Assert.Equal("hello", File.ReadAllText(Path.Combine(folder, "B2")));
        }

        [Fact]
        public void ExecuteHasTheServerRecordTheCommand()
        {
            string folder = Server("Calc", "Sheet3");
            new Task().Run("<DDE.Execute APPLICATION='Calc' TOPIC='Sheet3' COMMAND='[RUN(1)]' TIMEOUT='5' />");
            // Expects the command followed by exactly one newline, one line per Execute.
            Assert.Equal("[RUN(1)]\n", File.ReadAllText(Path.Combine(folder, "execute.log")));
        }

        [Fact]
        public void MissingServerFailsRequestPokeAndExecuteWithTheDDEError()
        {
            ActivityException request = Assert.Throws<ActivityException>(() =>
                new Task().Run("<DDE.Request APPLICATION='NoApp' TOPIC='T' ITEM='A1' TIMEOUT='5' RESULT='v' />"));
            // Each job has its own error code, while all three messages carry the same 0x400A.
            Assert.Equal(DDEErrors.DDEFailedRequest, request.Code);
            Assert.Contains("0x400A", request.Message);

            ActivityException poke = Assert.Throws<ActivityException>(() =>
                new Task().Run("<DDE.Poke APPLICATION='NoApp' TOPIC='T' ITEM='A1' DATA='1' TIMEOUT='5' />"));
            Assert.Equal(DDEErrors.DDEFailedPoke, poke.Code);
            Assert.Contains("0x400A", poke.Message);

            ActivityException execute = Assert.Throws<ActivityException>(() =>
                new Task().Run("<DDE.Execute APPLICATION='NoApp' TOPIC='T' COMMAND='[RUN(1)]' TIMEOUT='5' />"));
            Assert.Equal(DDEErrors.DDEFailedExecute, execute.Code);
            Assert.Contains("0x400A", execute.Message);
        }

        [Fact]
        public void RequestGivesUpWhenTheServerDoesNotAnswerInTime()
        {
            // Reading a named pipe with no writer blocks, as a hung server would.
            string item = Path.Combine(Server("Calc", "Sheet4"), "Slow");
            // WaitForExit makes sure the pipe exists before the job tries to read it; this needs a
            // mkfifo tool on the path.
            Process.Start("mkfifo", item).WaitForExit();
            Stopwatch watch = Stopwatch.StartNew();
            ActivityException e = Assert.Throws<ActivityException>(() =>
                new Task().Run("<DDE.Request APPLICATION='Calc' TOPIC='Sheet4' ITEM='Slow' TIMEOUT='1' RESULT='v' />"));
            Assert.Contains("0x4002", e.Message);
            // With TIMEOUT='1' the job must have waited close to a second, at least 900 ms, yet
            // given up well before five.
            Assert.InRange(watch.ElapsedMilliseconds, 900, 5000);
            // Opening the pipe for writing lets the stand-in's reader finish.
            new FileStream(item, FileMode.Open, FileAccess.Write).Dispose();
        }
    }
}
