/*
 * Converts between Grasshopper 2D nodes and vectors and WPF points and vectors, and adds a dot
 * product for Vec2.
 */
using Grasshopper;
using Grasshopper.Kernel.Geometry;
using System.Windows;

namespace Opossum2_0_Proto_B
{
	internal static class Extensions
	{
		public static Node2 ToNode2(this Point pt)
		{
			return new Node2(pt.X, pt.Y);
		}

		public static Point ToWpfPoint(this Node2 nd)
		{
			return new Point(nd.x, nd.y);
		}

		public static Vector ToWpfVector(this Node2 nd)
		{
			return new Vector(nd.x, nd.y);
		}

		public static Vector ToWpfVector(this Vec2 vec)
		{
			return new Vector(vec.x, vec.y);
		}

		/// <summary>
		/// Dot product, e.g. (1,2) and (3,4) give 3 + 8 = 11.
		/// </summary>
		public static double Multiply(this Vec2 v1, Vec2 v2)
		{
			return v1.x * v2.x + v1.y * v2.y;
		}
	}
}
