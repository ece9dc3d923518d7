using System.Reflection;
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
            Assert.Equal("oops\n", CmdHelper.RunCmd("/bin/sh", "-c \"echo oops 1>&2\""));
            Assert.Equal("out\n", CmdHelper.RunCmd("/bin/sh", "-c \"echo out; echo oops 1>&2\""));
            Assert.Equal("", CmdHelper.RunCmd("/bin/true", ""));
        }

        // A child that writes more than a pipe holds to stderr before its output still finishes.
        [Fact]
        public void RunCmd_ReadsAFullErrorStreamWhileWaitingForOutput()
        {
            var run = Task.Run(() => CmdHelper.RunCmd("/bin/sh", "-c \"yes | head -c 200000 1>&2; echo out\""));
            Assert.True(run.Wait(20000));
            Assert.Equal("out\n", run.Result);
        }

        // RunCmd1 hands its command to the shell at CmdPath (cmd.exe on Windows, sh here); a
        // failing command's long error text must not keep it waiting.
        [Fact]
        public void RunCmd1_ReadsAFullErrorStreamOfAFailingCommand()
        {
            string output = null;
            WithShell(() => CmdHelper.RunCmd1("-c \"echo out; yes | head -c 200000 1>&2; exit 1\"", out output));
            Assert.StartsWith("outy\n", output);
            Assert.True(output.Length > 200000);
        }

        // The quoted program path and its arguments make one command line for the shell.
        [Fact]
        public void RunCmd_WithAQuotedProgram_PassesItTheArguments()
        {
            string output = null;
            WithShell(() => CmdHelper.RunCmd("\"/bin/echo\"", "hello world", out output));
            Assert.Equal("hello world\n", output);
        }

        private static void WithShell(System.Action run)
        {
            var cmdPath = typeof(CmdHelper).GetField("CmdPath", BindingFlags.NonPublic | BindingFlags.Static);
            var windowsShell = cmdPath.GetValue(null);
            cmdPath.SetValue(null, "/bin/sh");
            try
            {
                Assert.True(Task.Run(run).Wait(20000));
            }
            finally
            {
                cmdPath.SetValue(null, windowsShell);
            }
        }
    }
}
