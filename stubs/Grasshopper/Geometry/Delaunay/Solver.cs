// Stand-in for the host's geometry types: Delaunay connectivity of 2D nodes, written only from how
// the Proto B plug-in uses it (Solve_Connectivity(nodes, tolerance, includeConvexHullEdges), then
// GetConnections per node index).
using System;
using System.Collections.Generic;
using HullSolver = Grasshopper.Kernel.Geometry.ConvexHull.Solver;

namespace Grasshopper.Kernel.Geometry.Delaunay
{
    /// <summary>Delaunay triangulation by plain Bowyer–Watson insertion.</summary>
    public static class Solver
    {
        // Half-size of the enclosing super triangle, in multiples of the nodes' bounding-box size.
        private const double SuperTriangleScale = 100.0;

        /// <summary>
        /// Triangulates the nodes and returns, for each node index, the indices of the nodes it
        /// shares a triangle edge with. A node within <paramref name="tolerance"/> of an earlier
        /// node is left out and gets no neighbours. With <paramref name="includeConvexHullEdges"/>
        /// every edge along the convex hull is added as well, in case the finite super triangle
        /// left one out.
        /// </summary>
        public static Connectivity Solve_Connectivity(Node2List nodes, double tolerance, bool includeConvexHullEdges)
        {
            if (nodes == null) throw new ArgumentNullException(nameof(nodes));
            int n = nodes.Count;

            var used = new List<int>();
            for (int i = 0; i < n; i++)
            {
                bool repeated = false;
                foreach (int k in used)
                {
                    if ((nodes[i] - nodes[k]).Length() <= tolerance) { repeated = true; break; }
                }
                if (!repeated) used.Add(i);
            }

            var neighbours = new HashSet<int>[n];
            for (int i = 0; i < n; i++) neighbours[i] = new HashSet<int>();

            if (used.Count >= 2)
            {
                foreach (int[] t in Triangulate(nodes, used))
                {
                    AddEdge(neighbours, n, t[0], t[1]);
                    AddEdge(neighbours, n, t[1], t[2]);
                    AddEdge(neighbours, n, t[2], t[0]);
                }
            }

            if (includeConvexHullEdges)
            {
                var order = new List<int>(used);
                HullSolver.SortByXThenY(nodes, order);
                List<int> lower = HullSolver.Chain(nodes, order, true);
                order.Reverse();
                List<int> upper = HullSolver.Chain(nodes, order, true);
                for (int i = 1; i < lower.Count; i++) AddEdge(neighbours, n, lower[i - 1], lower[i]);
                for (int i = 1; i < upper.Count; i++) AddEdge(neighbours, n, upper[i - 1], upper[i]);
            }

            var connections = new List<int>[n];
            for (int i = 0; i < n; i++)
            {
                connections[i] = new List<int>(neighbours[i]);
                connections[i].Sort();
            }
            return new Connectivity(connections);
        }

        // Adds the edge a-b both ways, unless one end is a super-triangle corner (index >= n).
        private static void AddEdge(HashSet<int>[] neighbours, int n, int a, int b)
        {
            if (a >= n || b >= n || a == b) return;
            neighbours[a].Add(b);
            neighbours[b].Add(a);
        }

        /// <summary>
        /// Bowyer–Watson: start with one large triangle around all nodes (corners n, n+1, n+2),
        /// and for each node remove the triangles whose circumcircle holds it and join it to the
        /// outline of the hole. Triangles are kept counter-clockwise (y up). Returns all final
        /// triangles, including those that touch the super triangle.
        /// </summary>
        private static List<int[]> Triangulate(Node2List nodes, List<int> used)
        {
            int n = nodes.Count;
            var px = new double[n + 3];
            var py = new double[n + 3];
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (int i in used)
            {
                px[i] = nodes[i].x;
                py[i] = nodes[i].y;
                minX = Math.Min(minX, px[i]); maxX = Math.Max(maxX, px[i]);
                minY = Math.Min(minY, py[i]); maxY = Math.Max(maxY, py[i]);
            }
            double size = Math.Max(maxX - minX, maxY - minY);
            if (size <= 0) size = 1;
            double midX = (minX + maxX) / 2, midY = (minY + maxY) / 2, r = SuperTriangleScale * size;
            px[n] = midX - r; py[n] = midY - r;
            px[n + 1] = midX + r; py[n + 1] = midY - r;
            px[n + 2] = midX; py[n + 2] = midY + r;

            var triangles = new List<int[]> { new[] { n, n + 1, n + 2 } };
            var holeEdges = new List<long>();
            var holeEdgeSet = new HashSet<long>();
            long stride = n + 3;

            foreach (int p in used)
            {
                holeEdges.Clear();
                holeEdgeSet.Clear();
                int kept = 0;
                for (int t = 0; t < triangles.Count; t++)
                {
                    int[] tri = triangles[t];
                    if (InCircumcircle(px, py, tri, p))
                    {
                        for (int e = 0; e < 3; e++)
                        {
                            long key = tri[e] * stride + tri[(e + 1) % 3];
                            holeEdges.Add(key);
                            holeEdgeSet.Add(key);
                        }
                    }
                    else
                    {
                        triangles[kept++] = tri;
                    }
                }
                triangles.RemoveRange(kept, triangles.Count - kept);

                // An edge shared by two removed triangles appears once each way and lies inside the
                // hole; the others form its outline, which p closes into new triangles.
                foreach (long key in holeEdges)
                {
                    int a = (int)(key / stride), b = (int)(key % stride);
                    if (!holeEdgeSet.Contains(b * stride + a)) triangles.Add(new[] { a, b, p });
                }
            }
            return triangles;
        }

        // True when node p lies strictly inside the circumcircle of the counter-clockwise triangle.
        private static bool InCircumcircle(double[] px, double[] py, int[] tri, int p)
        {
            double ax = px[tri[0]] - px[p], ay = py[tri[0]] - py[p];
            double bx = px[tri[1]] - px[p], by = py[tri[1]] - py[p];
            double cx = px[tri[2]] - px[p], cy = py[tri[2]] - py[p];
            double det = (ax * ax + ay * ay) * (bx * cy - cx * by)
                       - (bx * bx + by * by) * (ax * cy - cx * ay)
                       + (cx * cx + cy * cy) * (ax * by - bx * ay);
            return det > 0;
        }
    }
}
