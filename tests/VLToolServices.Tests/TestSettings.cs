/*
 * Every call overwrites the whole file, so any setting not passed is gone.
 */
using System.IO;
using System.Linq;
using VLToolServices.XML;

namespace VLToolServices.Tests
{
    /// <summary>Writes the service's settings file, where Config reads it.</summary>
    internal static class TestSettings
    {
        public static void Write(params (string name, string value)[] settings)
        {
            File.WriteAllText(typeof(Config).Assembly.Location + ".config",
                "<configuration>" + string.Concat(settings.Select(s => "<setting name=\"" + s.name + "\"><value>" + s.value + "</value></setting>")) + "</configuration>");
        }
    }
}
