/*
 * Maps ConsoleColor values to RGB triples and back. Create looks a console colour up in a fixed
 * table. ConvertToClosesConsoleColor searches every ConsoleColor for the one nearest a given RGB
 * value, measuring against System.Drawing named colours rather than that table, so a round trip
 * can land on a different member.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Belmeto.Terminal
{
    public struct RgbConsoleColor : IRgbColor
    {
        private static readonly Dictionary<ConsoleColor, RgbConsoleColor> ConsoleColorMatrix = new Dictionary<ConsoleColor, RgbConsoleColor>
        {
            {ConsoleColor.Black, new RgbConsoleColor(0, 0, 0)},
            {ConsoleColor.DarkBlue, new RgbConsoleColor(0, 0, 139)},
            {ConsoleColor.DarkGreen, new RgbConsoleColor(0, 100, 0)},
            {ConsoleColor.DarkCyan, new RgbConsoleColor(0, 139, 139)},
            {ConsoleColor.DarkRed, new RgbConsoleColor(139, 0, 0)},
            {ConsoleColor.DarkMagenta, new RgbConsoleColor(139, 0, 139)},
            {ConsoleColor.DarkYellow, new RgbConsoleColor(255, 165, 0)},
            {ConsoleColor.Gray, new RgbConsoleColor(128, 128, 128)},
            {ConsoleColor.DarkGray, new RgbConsoleColor(169, 169, 169)},
            {ConsoleColor.Blue, new RgbConsoleColor(0, 0, 255)},
            {ConsoleColor.Green, new RgbConsoleColor(0, 128, 0)},
            {ConsoleColor.Cyan, new RgbConsoleColor(0, 255, 255)},
            {ConsoleColor.Red, new RgbConsoleColor(255, 0, 0)},
            {ConsoleColor.Magenta, new RgbConsoleColor(255, 0, 255)},
            {ConsoleColor.Yellow, new RgbConsoleColor(255, 255, 0)},
            {ConsoleColor.White, new RgbConsoleColor(255, 255, 255)}
        };
        
        public RgbConsoleColor(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public override string ToString()
        {
            return $"rgb({Red},{Green},{Blue})";
        }

        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }

        public static RgbConsoleColor Create(ConsoleColor color)
        {
            // Throws KeyNotFoundException for any value outside the sixteen table entries, such as
            // an integer cast to ConsoleColor.
            return ConsoleColorMatrix[color];
        }

        public static ConsoleColor ConvertToClosesConsoleColor(byte r, byte g, byte b)
        {
            var best = ConsoleColor.Black;
            var mindist = double.MaxValue;

            foreach (ConsoleColor cc in Enum.GetValues(typeof(ConsoleColor)))
            {
                var name = Enum.GetName(typeof(ConsoleColor), cc);
                // DarkYellow is looked up under the name Orange. Every other member name is passed
                // to Color.FromName as is.
                var c = Color.FromName(name == "DarkYellow" ? "Orange" : name);
                // Uses squared Euclidean distance, which ranks the same as true distance without a
                // square root. For example, (255,0,0) against the named colour Red gives 0.
                var t = Math.Pow(c.R - r, 2.0) + Math.Pow(c.G - g, 2.0) + Math.Pow(c.B - b, 2.0);
                // An exact match returns at once without checking the remaining members.
                if (Math.Abs(t) < double.Epsilon)
                    return cc;
                
                // Strict less-than keeps the earlier member on ties, and the enum is walked in
                // ascending value order.
                if (!(t < mindist))
                    continue;
                
                mindist = t;
                best = cc;
            }

            return best;
        }
    }
}
