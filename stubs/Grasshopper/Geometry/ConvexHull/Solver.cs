// Stand-in for the host's geometry types: the convex hull of 2D nodes, written only from how the
// Proto B plug-in uses it (Compute(nodes, indicesOut), checked for success).
using System;
using System.Collections.Generic;

namespace Grasshopper.Kernel.Geometry.ConvexHull
{
    /// <summary>Convex hull by Andrew's monotone chain.</summary>
    public static class Solver
    {
        /// <summary>
        /// Clears indicesOut and fills it with the indices of the hull corners, in counter-clockwise
        /// order when y points up (clockwise on a y-down canvas), starting at the node with the
        /// smallest x (then smallest y). Nodes lying on a hull edge and repeated nodes are left
        /// out. Returns false, leaving indicesOut empty, when there are not at least 3
        /// non-collinear nodes.
        /// </summary>
        public static bool Compute(Node2List nodes, List<int> indicesOut)
        {
            if (nodes == null) throw new ArgumentNullException(nameof(nodes));
            if (indicesOut == null) throw new ArgumentNullException(nameof(indicesOut));
            indicesOut.Clear();

            var order = new List<int>();
            for (int i = 0; i < nodes.Count; i++) order.Add(i);
            SortByXThenY(nodes, order);

            List<int> lower = Chain(nodes, order, false);
            order.Reverse();
            List<int> upper = Chain(nodes, order, false);

            // Each chain ends where the other starts, so the last entry of each is dropped.
            if (lower.Count + upper.Count - 2 < 3) return false;
            indicesOut.AddRange(lower.GetRange(0, lower.Count - 1));
            indicesOut.AddRange(upper.GetRange(0, upper.Count - 1));
            return true;
        }

        internal static void SortByXThenY(Node2List nodes, List<int> indices)
        {
            indices.Sort((i, j) =>
            {
                int c = nodes[i].x.CompareTo(nodes[j].x);
                return c != 0 ? c : nodes[i].y.CompareTo(nodes[j].y);
            });
        }

        /// <summary>
        /// One half of the monotone chain over indices already sorted by x then y (or the reverse):
        /// every right turn is removed, and straight-on points too unless keepCollinear.
        /// </summary>
        internal static List<int> Chain(Node2List nodes, List<int> sortedIndices, bool keepCollinear)
        {
            var chain = new List<int>();
            foreach (int index in sortedIndices)
            {
                while (chain.Count >= 2)
                {
                    double turn = Cross(nodes[chain[chain.Count - 2]], nodes[chain[chain.Count - 1]], nodes[index]);
                    if (turn < 0 || (turn == 0 && !keepCollinear)) chain.RemoveAt(chain.Count - 1);
                    else break;
                }
                chain.Add(index);
            }
            return chain;
        }

        // Positive when o -> a -> b turns left (counter-clockwise with y up).
        private static double Cross(Node2 o, Node2 a, Node2 b)
        {
            return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
        }
    }
}
