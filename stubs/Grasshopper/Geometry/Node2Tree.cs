// Stand-in for the host's geometry types: a search structure over a Node2List, written only from
// how the Proto B plug-in uses it (constructed from a list, RecreateTree, SolveProximity).
using System;
using System.Linq;

namespace Grasshopper.Kernel.Geometry
{
    /// <summary>
    /// Answers nearest-node queries over a Node2List. This stand-in builds no tree: each query
    /// sorts all nodes by distance.
    /// </summary>
    public class Node2Tree
    {
        private readonly Node2List _nodes;

        public Node2Tree(Node2List nodes)
        {
            _nodes = nodes ?? throw new ArgumentNullException(nameof(nodes));
        }

        /// <summary>
        /// There is no tree to rebuild, because queries read the list directly, so the arguments
        /// (Proto B passes 1.0, false, 1) are ignored.
        /// </summary>
        public void RecreateTree(double value, bool flag, int number)
        {
        }

        /// <summary>
        /// Sets the query's NearestPoint to the index of the nearest node, and its IndexList to the
        /// indices of up to maxCount nearest nodes, nearest first (equal distances keep list order).
        /// </summary>
        public void SolveProximity(Node2Proximity proximity)
        {
            if (proximity == null) throw new ArgumentNullException(nameof(proximity));
            Node2 s = proximity.SearchNode;
            var byDistance = Enumerable.Range(0, _nodes.Count)
                .OrderBy(i => (_nodes[i] - s).Length())
                .ToList();
            proximity.NearestPoint = byDistance.Count > 0 ? byDistance[0] : -1;
            proximity.IndexList = byDistance.Take(Math.Max(proximity.MaxCount, 0)).ToList();
        }
    }
}
