/*
 * Drives the lamp listener over TCP with one-letter status messages after an address and a bar,
 * and checks what the lamp prints into the captured console output. Every test first calls Start,
 * which rewrites the settings but opens the listeners only once.
 */
using System.Threading;
using Xunit;

namespace VLToolServices.Tests
{
    public class LampTests
    {
        [Fact]
        public void StatusOverTcpLightsTheLampInTheIniColour()
        {
            TestService.Start("SQLSERVER", "Data Source=127.0.0.1,1;Encrypt=false");
            // R is expected to light the lamp red at brightness 50, and C at 15 must then leave
            // "lamp: off" as the last printed line.
            Assert.Equal("SUCCESS", TestService.Send(TestService.PortVLLamp, "127.0.0.1|R"));
            Assert.Contains("lamp: on Color3 red, brightness 50", TestService.LampOutput.ToString());
            Assert.Equal("SUCCESS", TestService.Send(TestService.PortVLLamp, "127.0.0.1|C"));
            Assert.EndsWith("lamp: off\n", TestService.LampOutput.ToString().Replace("\r", ""));
        }

        [Fact]
        public void WatchClosesTheLampWhileNoVLClientRuns()
        {
            TestService.Start("SQLSERVER", "Data Source=127.0.0.1,1;Encrypt=false");
            Assert.Equal("SUCCESS", TestService.Send(TestService.PortVLLamp, "127.0.0.1|R"));
            // Remember the current output length so only lines printed after this R are searched.
            int start = TestService.LampOutput.ToString().Length;
            // A watch cancelled by an earlier C ends only after its 15 s sleep, and no new one
            // starts before: E, which leaves the lamp as it is, asks for the watch again.
            for (int wait = 0; !TestService.LampOutput.ToString().Substring(start).Contains("lamp: off") && wait < 35; wait++)
            {
                Thread.Sleep(1000);
                TestService.Send(TestService.PortVLLamp, "127.0.0.1|E");
            }
            Assert.Contains("lamp: off", TestService.LampOutput.ToString().Substring(start));
        }

        [Fact]
        public void UnknownStatusAnswersError()
        {
            TestService.Start("SQLSERVER", "Data Source=127.0.0.1,1;Encrypt=false");
            // Z is not one of the statuses the listener knows.
            Assert.Equal("ERROR", TestService.Send(TestService.PortVLLamp, "127.0.0.1|Z"));
        }
    }
}
