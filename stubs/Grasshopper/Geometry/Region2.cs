// Stand-in for the host's geometry types: a closed 2D polygon region, written only from how the
// Proto B plug-in uses it (constructed from corner nodes, then asked whether it contains a node).
using System;

namespace Grasshopper.Kernel.Geometry
{
    /// <summary>The region inside a closed polygon; the last corner joins back to the first.</summary>
    public class Region2
    {
        private readonly Node2[] _corners;

        public Region2(Node2[] corners)
        {
            if (corners == null) throw new ArgumentNullException(nameof(corners));
            _corners = (Node2[])corners.Clone();
        }

        /// <summary>
        /// Even-odd rule: true when a ray from the point crosses the outline an odd number of
        /// times. A point lying exactly on the outline counts as inside.
        /// </summary>
        public bool Contains(Node2 point)
        {
            bool inside = false;
            int n = _corners.Length;
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                Node2 a = _corners[i];
                Node2 b = _corners[j];
                if (OnSegment(point, a, b)) return true;
                if ((a.y > point.y) != (b.y > point.y))
                {
                    double crossX = a.x + (point.y - a.y) * (b.x - a.x) / (b.y - a.y);
                    if (point.x < crossX) inside = !inside;
                }
            }
            return inside;
        }

        private static bool OnSegment(Node2 p, Node2 a, Node2 b)
        {
            double cross = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
            return cross == 0
                && p.x >= Math.Min(a.x, b.x) && p.x <= Math.Max(a.x, b.x)
                && p.y >= Math.Min(a.y, b.y) && p.y <= Math.Max(a.y, b.y);
        }
    }
}
