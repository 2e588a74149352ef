using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// Number lists to and from text, always in the invariant culture, values separated by spaces.
    /// </summary>
    public static class Parsing
    {
        public static string Decimals2String(IEnumerable<decimal> values)
        {
            if (values == null) return "";
            return string.Join(" ", values.Select(v => v.ToString(CultureInfo.InvariantCulture)));
        }

        public static string Doubles2String(IEnumerable<double> values)
        {
            if (values == null) return "";
            return string.Join(" ", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
        }

        public static IEnumerable<double> StringToDoubles(string line)
        {
            return line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(ParseDouble).ToList();
        }

        /// <summary>
        /// The objectives of each point rounded to the given digits, one point per line.
        /// </summary>
        public static string ObjsToStr(IEnumerable<KeyValuePair<IList<decimal>, IList<double>>> points, int digits)
        {
            return string.Join(Environment.NewLine,
                points.Select(p => string.Join(" ", p.Value.Select(o => Math.Round(o, digits).ToString(CultureInfo.InvariantCulture)))));
        }

        /// <summary>
        /// One number per non-empty line.
        /// </summary>
        public static double[] ParseDoubles(IEnumerable<string> lines)
        {
            return lines.Where(l => !string.IsNullOrWhiteSpace(l)).Select(ParseDouble).ToArray();
        }

        public static double ParseDouble(string text)
        {
            return double.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
