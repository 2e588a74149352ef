using System;
using System.Globalization;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// One design variable: a number slider or one gene of a gene pool, with its bounds.
    /// </summary>
    public class Variable
    {
        public readonly decimal LowerB;
        public readonly decimal UpperB;
        public readonly bool Integer;

        public Variable(decimal lowerB, decimal upperB, bool integer)
        {
            LowerB = lowerB;
            UpperB = upperB;
            Integer = integer;
        }

        /// <summary>
        /// A value inside the bounds; whole for integer variables.
        /// </summary>
        public decimal RandomValue(Random rand)
        {
            if (Integer)
                return rand.Next((int)LowerB, (int)UpperB + 1);
            return LowerB + (UpperB - LowerB) * (decimal)rand.NextDouble();
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} [{1}, {2}]", Integer ? "integer" : "real", LowerB, UpperB);
        }
    }
}
