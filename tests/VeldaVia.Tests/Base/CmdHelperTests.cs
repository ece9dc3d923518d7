using System.Threading.Tasks;
using VeldaVia.IO.Base;
using Xunit;

namespace VeldaVia.Tests.Base
{
    public class CmdHelperTests
    {
        [Fact]
        public void RunCmd_ReturnsTheProcessOutput()
        {
            Assert.Equal("hello world\n", CmdHelper.RunCmd("/bin/echo", "hello world"));
        }

        [Fact]
        public void RunCmd_ReturnsErrorTextOnlyWhenOutputIsBlank()
        {
            // When the process writes only to stderr, that text is returned instead of the empty
            // output.
            Assert.Equal("oops\n", CmdHelper.RunCmd("/bin/sh", "-c \"echo oops 1>&2\""));
            // When both streams have text, only stdout comes back.
            Assert.Equal("out\n", CmdHelper.RunCmd("/bin/sh", "-c \"echo out; echo oops 1>&2\""));
            // A process that writes nothing gives an empty string, not null.
            Assert.Equal("", CmdHelper.RunCmd("/bin/true", ""));
        }

        // A child that writes more than a pipe holds to stderr before its output still finishes.
        [Fact]
        public void RunCmd_ReadsAFullErrorStreamWhileWaitingForOutput()
        {
            // This runs on another task so that a deadlock fails the test after 20 seconds instead
            // of hanging the whole run.
            var run = Task.Run(() => CmdHelper.RunCmd("/bin/sh", "-c \"yes | head -c 200000 1>&2; echo out\""));
            Assert.True(run.Wait(20000));
            Assert.Equal("out\n", run.Result);
        }
    }
}
