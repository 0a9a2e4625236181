/*
 * Checks the Ping step. A loopback address fills both result variables, and a host under the
 * reserved .invalid domain, which never resolves, ends in MachineConError.
 */
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Runtime;
using Xunit;

namespace Tests
{
    public class PingTests
    {
        [Fact]
        public void ReachableHostFillsBothVariables()
        {
            Task task = new Task().Run("<Network.Ping HOST='127.0.0.1' RESULTVARIABLE='ms' IPADDRESSVARIABLE='ip' />");
            Assert.Equal("127.0.0.1", task["ip"]);
            // ms holds the round-trip time as text, so it must parse as a non-negative integer.
            Assert.True(int.Parse(task["ms"]) >= 0);
        }

        [Fact]
        public void UnresolvableHostEndsInPingError()
        {
            ActivityException e = Assert.Throws<ActivityException>(() =>
                new Task().Run("<Network.Ping HOST='no-such-host.invalid' RESULTVARIABLE='ms' />"));
            Assert.Equal(PingError.MachineConError, e.Code);
        }
    }
}
