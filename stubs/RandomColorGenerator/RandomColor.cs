// Stand-in for the RandomColorGenerator library: a random colour for a colour scheme and a luminosity.
// The project asks for any hue (ColorScheme.Random) in a light tone (Luminosity.Light), so those are the
// members it holds: a random hue with low saturation and high brightness.
using System;
using System.Drawing;

namespace RandomColorGenerator
{
    public enum ColorScheme
    {
        /// <summary>Any hue.</summary>
        Random
    }

    public enum Luminosity
    {
        /// <summary>Pale and bright: saturation 20-55 %, brightness 85-100 %.</summary>
        Light
    }

    public static class RandomColor
    {
        static readonly Random random = new Random();

        public static Color GetColor(ColorScheme scheme, Luminosity luminosity)
        {
            double hue = random.Next(360);
            double saturation = 0.20 + random.NextDouble() * 0.35;
            double brightness = 0.85 + random.NextDouble() * 0.15;
            return FromHsb(hue, saturation, brightness);
        }

        /// <summary>The colour of a hue (degrees), saturation and brightness (0 to 1).</summary>
        static Color FromHsb(double hue, double saturation, double brightness)
        {
            double chroma = brightness * saturation;
            double x = chroma * (1 - Math.Abs(hue / 60 % 2 - 1));
            double r = 0, g = 0, b = 0;
            switch ((int)(hue / 60))
            {
                case 0: r = chroma; g = x; break;
                case 1: r = x; g = chroma; break;
                case 2: g = chroma; b = x; break;
                case 3: g = x; b = chroma; break;
                case 4: r = x; b = chroma; break;
                default: r = chroma; b = x; break;
            }
            double m = brightness - chroma;
            return Color.FromArgb((int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
        }
    }
}
