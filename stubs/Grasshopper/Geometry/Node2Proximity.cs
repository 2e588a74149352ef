// Stand-in for the host's geometry types: a nearest-node query, written only from how the
// Proto B plug-in uses it (built from a search node, solved by Node2Tree, then NearestPoint and
// IndexList are read).
using System.Collections.Generic;

namespace Grasshopper.Kernel.Geometry
{
    /// <summary>
    /// Asks for the nodes nearest to a search node. After Node2Tree.SolveProximity, NearestPoint
    /// holds the index of the nearest node and IndexList the indices of up to maxCount nearest
    /// nodes, nearest first.
    /// </summary>
    public class Node2Proximity
    {
        internal readonly Node2 SearchNode;
        internal readonly int MaxCount;

        /// <param name="searchNode">The node to search around.</param>
        /// <param name="option">Proto B always passes 0; this stand-in keeps no meaning for it.</param>
        /// <param name="maxCount">How many nearest indices to collect; 1 when omitted.</param>
        public Node2Proximity(Node2 searchNode, int option, int maxCount = 1)
        {
            SearchNode = searchNode;
            MaxCount = maxCount;
        }

        /// <summary>Index of the nearest node, or -1 before solving or when there are no nodes.</summary>
        public int NearestPoint { get; internal set; } = -1;

        /// <summary>Indices of the nearest nodes, nearest first; empty before solving.</summary>
        public List<int> IndexList { get; internal set; } = new List<int>();
    }
}
