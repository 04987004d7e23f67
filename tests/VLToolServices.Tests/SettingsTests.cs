using System.Linq;
using VLToolServices.Classes_Statiques_Générales;
using Xunit;

namespace VLToolServices.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SetDBVariablesRefusesSettingsWithoutDBTypeOrWithANumberThatDoesNotParse()
        {
            var settings = new[] { ("ConnectionString", "Data Source=x"), ("TempsAvantVerif", "60"), ("PortGrouping", "1"), ("PortVLLamp", "2") };
            TestSettings.Write(settings);
            Assert.False(SettingApplication.SetDBVariables());
            TestSettings.Write(settings.Concat(new[] { ("DBType", "SQLSERVER") }).ToArray());
            Assert.True(SettingApplication.SetDBVariables());
            TestSettings.Write(new[] { ("DBType", "SQLSERVER"), ("PortVLLamp", "lamp") }.Concat(settings).ToArray());
            Assert.False(SettingApplication.SetDBVariables());
        }
    }
}
