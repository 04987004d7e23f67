using Xunit;

namespace VLToolServices.Tests
{
    public class LampTests
    {
        [Fact]
        public void StatusOverTcpLightsTheLampInTheIniColour()
        {
            TestService.Start("SQLSERVER", "Data Source=127.0.0.1,1;Encrypt=false");
            Assert.Equal("SUCCESS", TestService.Send(TestService.PortVLLamp, "127.0.0.1|R"));
            Assert.Contains("lamp: on Color3 red, brightness 50", TestService.LampOutput.ToString());
            Assert.Equal("SUCCESS", TestService.Send(TestService.PortVLLamp, "127.0.0.1|C"));
            Assert.EndsWith("lamp: off\n", TestService.LampOutput.ToString().Replace("\r", ""));
        }

        [Fact]
        public void UnknownStatusAnswersError()
        {
            TestService.Start("SQLSERVER", "Data Source=127.0.0.1,1;Encrypt=false");
            Assert.Equal("ERROR", TestService.Send(TestService.PortVLLamp, "127.0.0.1|Z"));
        }
    }
}
