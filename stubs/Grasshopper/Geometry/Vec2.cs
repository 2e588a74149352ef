// Stand-in for the host's geometry types: a 2D vector, written only from how the Proto B plug-in
// uses it (the result of Node2 - Node2, its x/y fields and Length()).
using System;

namespace Grasshopper.Kernel.Geometry
{
    /// <summary>A 2D vector, as given by subtracting one Node2 from another.</summary>
    public readonly struct Vec2
    {
        public readonly double x;
        public readonly double y;

        internal Vec2(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>Euclidean length, e.g. 5 for (3, 4).</summary>
        public double Length()
        {
            return Math.Sqrt(x * x + y * y);
        }
    }
}
