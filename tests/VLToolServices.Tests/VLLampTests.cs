/*
 * Checks how the lamp API reads VLLampAPI.ini, both key parsing in IniFile and how configured
 * colours and brightness reach the printed lamp commands.
 */
using System.IO;
using VLLampAPI;
using Xunit;

namespace VLToolServices.Tests
{
    public class VLLampTests
    {
        // Runs the test with VLLampAPI.ini replaced by the given lines.
        private static void WithIni(string[] lines, System.Action test)
        {
            string shipped = IniFile.strIniFilePath;
            // The path is a static field, so pointing it at a temp file redirects every IniFile
            // read; finally restores it and deletes the file even when an assertion fails.
            IniFile.strIniFilePath = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(IniFile.strIniFilePath, lines);
                test();
            }
            finally
            {
                File.Delete(IniFile.strIniFilePath);
                IniFile.strIniFilePath = shipped;
            }
        }

        [Fact]
        public void ConfiguredColoursReachTheLampAndAucuneKeepsItsSlotDark()
        {
            WithIni(new[] { "intensite=70", "logcolor=aucune", "pausecolor=orange", "recordcolor=purple", "restrictioncolor=cyan" }, () =>
            {
                VLLight light = new VLLight(true);
                Assert.True(light.LightSet);
                // Taken after construction, so only the output of the two calls below is examined.
                int start = TestService.LampOutput.ToString().Length;
                Assert.True(light.setLightToRecording());
                // Log is set to aucune: the call still reports success, yet nothing may light as
                // Color1.
                Assert.True(light.setLightToLog());
                string output = TestService.LampOutput.ToString().Substring(start);
                Assert.Contains("lamp: on Color3 purple, brightness 70", output);
                Assert.DoesNotContain("on Color1", output);
            });
        }

        [Fact]
        public void IniFileSkipsCommentedLinesTrimsValuesReadsOuiNonAndGivesEmptyForMissingKeys()
        {
            // The ; line is skipped, oui and non come back as true and false, a missing key gives
            // an empty string, and spaces around = are dropped while Cyan is lowercased.
            WithIni(new[] { "; intensite=10", "intensite=20", "pausecolor=oui", "logcolor=non", "restrictioncolor = Cyan" }, () =>
            {
                Assert.Equal("20", IniFile.GetAttributeValueIni("intensite"));
                Assert.Equal("true", IniFile.GetAttributeValueIni("pausecolor"));
                Assert.Equal("false", IniFile.GetAttributeValueIni("logcolor"));
                Assert.Equal("", IniFile.GetAttributeValueIni("recordcolor"));
                Assert.Equal("cyan", IniFile.GetAttributeValueIni("restrictioncolor"));
            });
        }
    }
}
