/*
 * Checks when the service accepts or refuses the settings written to its config file, and that a
 * stored value survives XML special characters.
 */
using System.Linq;
using VLToolServices.Classes_Statiques_Générales;
using VLToolServices.XML;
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
            // PortVLLamp now appears twice; the expected refusal shows that the first, unparsable
            // entry is the one read.
            TestSettings.Write(new[] { ("DBType", "SQLSERVER"), ("PortVLLamp", "lamp") }.Concat(settings).ToArray());
            Assert.False(SettingApplication.SetDBVariables());
        }

        [Fact]
        public void UpdateAttributeValueStoresAValueHoldingAmpersandAndAngleBracketsAsText()
        {
            TestSettings.Write(("ConnectionString", "Data Source=x"));
            // Written through Config and read back unchanged, so &, < and > have to be stored as
            // text.
            Assert.True(Config.UpdateAttributeValue("ConnectionString", "Data Source=a&b<c>"));
            Assert.Equal("Data Source=a&b<c>", Config.GetAttributeValue("ConnectionString"));
        }
    }
}
