// Stand-in for the host's geometry types: a 2D point, written only from how the Proto B plug-in
// uses it (x/y fields, constructor, ==, !=, subtraction, use as a dictionary key).
using System;

namespace Grasshopper.Kernel.Geometry
{
    /// <summary>
    /// A 2D point. It is a value type, so default(Node2) is (0, 0), and two nodes with the same
    /// coordinates are equal and hash alike.
    /// </summary>
    public readonly struct Node2 : IEquatable<Node2>
    {
        public readonly double x;
        public readonly double y;

        public Node2(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>The vector from b to a.</summary>
        public static Vec2 operator -(Node2 a, Node2 b)
        {
            return new Vec2(a.x - b.x, a.y - b.y);
        }

        /// <summary>Compares coordinates with double ==, so a node holding NaN is never == anything.</summary>
        public static bool operator ==(Node2 a, Node2 b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Node2 a, Node2 b)
        {
            return !(a == b);
        }

        /// <summary>Compares coordinates with double.Equals, so it stays consistent with GetHashCode as dictionaries need.</summary>
        public bool Equals(Node2 other)
        {
            return x.Equals(other.x) && y.Equals(other.y);
        }

        public override bool Equals(object obj)
        {
            return obj is Node2 other && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (Hash(x) * 397) ^ Hash(y);
            }
        }

        // 0.0 and -0.0 are Equal, and so are all NaNs, so they must hash alike.
        private static int Hash(double d)
        {
            if (d == 0) return 0;
            if (double.IsNaN(d)) return double.NaN.GetHashCode();
            return d.GetHashCode();
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }
}
