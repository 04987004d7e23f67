using System;
using VLLampAPI;

namespace VLLampExample
{
    /// <summary>
    /// Short example of VLLampAPI: a VLLight set from VLLampAPI.ini, then one call for each word of
    /// the command line (log, pause, record, huisclos, message, close, brightness N,
    /// color SLOT NAME), printed with its result.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            VLLight light = new VLLight(true);
            for (int i = 0; i < args.Length; i++)
            {
                string call = args[i];
                bool result;
                switch (args[i])
                {
                    case "log": result = light.setLightToLog(); break;
                    case "pause": result = light.setLightToPause(); break;
                    case "record": result = light.setLightToRecording(); break;
                    case "huisclos": result = light.setLightToHuisClos(); break;
                    case "message": result = light.setLightToMessage(); break;
                    case "close": result = light.closeLight(); break;
                    case "brightness":
                        call += " " + args[++i];
                        result = light.setLightBrightness(int.Parse(args[i]));
                        break;
                    case "color":
                        call += " " + args[i + 1] + " " + args[i + 2];
                        result = light.setColorSlotColor(int.Parse(args[++i]), args[++i]);
                        break;
                    default:
                        Console.WriteLine("unknown word: " + args[i]);
                        return;
                }
                Console.WriteLine(call + ": " + result);
            }
        }
    }
}
