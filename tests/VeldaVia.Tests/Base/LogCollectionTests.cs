using System;
using System.IO;
using VeldaVia.IO;
using Xunit;

namespace VeldaVia.Tests.Base
{
    public class LogCollectionTests
    {
        [Fact]
        public void WriteToFile_WritesEveryLogAndAppends()
        {
            var logs = new LogCollection();
            logs.AddLog("plain message", LogLevel.Info);
            logs.AddLog("roads", "7", "feature message", LogLevel.Warning);
            logs.AddLog("failed message", new InvalidOperationException("boom"), LogLevel.Error);
            logs.AddLog("rivers", "3", "feature failure", new IOException("disk"), LogLevel.Debug);

            // SearchLog matches part of a message, not only a whole one.
            Assert.True(logs.SearchLog("feature mess"));
            Assert.False(logs.SearchLog("absent"));

            string path = Path.GetTempFileName();
            try
            {
                logs.WriteToFile(path);
                logs.WriteToFile(path);
                string[] lines = File.ReadAllLines(path);
                Assert.Equal(8, lines.Length);
                // Only the ends of lines are compared; what comes before the tab is not checked.
                Assert.EndsWith("\tInfo:plain message", lines[0]);
                Assert.EndsWith("\tWarning:feature message\tLayer:roads\tFID:7", lines[1]);
                // A log with an exception shows the exception's message instead of its own.
                Assert.EndsWith("\tError:\tException:boom", lines[2]);
                // Layer and FID follow the message and come before the exception.
                Assert.EndsWith("\tDebug:\tLayer:rivers\tFID:3\tException:disk", lines[3]);
                Assert.Equal(lines[1], lines[5]);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
