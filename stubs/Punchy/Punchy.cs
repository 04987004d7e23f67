// Stand-in for the USB status lamp's SDK (a device, not rebuilt here): one lamp that keeps its
// brightness and the colour of each slot, and prints every change on standard output.
using System;
using System.Collections.Generic;
using System.Drawing;
using Punchy.Constants;

namespace Punchy.Constants
{
    public enum ColorSlot { Color1, Color2, Color3, Color4, Color5, Color6 }
}

namespace Punchy
{
    public static class API
    {
        private static readonly Light attached = new Light();

        public static IEnumerable<Light> GetLights()
        {
            return new[] { attached };
        }

        public class Light
        {
            private readonly Color[] colors = new Color[6];
            private byte brightness = 100;

            public void SetBrightness(byte value)
            {
                brightness = value;
                Console.WriteLine("lamp: brightness " + value);
            }

            public void SaveColor(Color color, ColorSlot slot)
            {
                colors[(int)slot] = color;
                Console.WriteLine("lamp: " + slot + " = " + color.Name.ToLower());
            }

            public void TurnOn(ColorSlot slot)
            {
                Console.WriteLine("lamp: on " + slot + " " + colors[(int)slot].Name.ToLower() + ", brightness " + brightness);
            }

            public void TurnOff()
            {
                Console.WriteLine("lamp: off");
            }
        }
    }
}
