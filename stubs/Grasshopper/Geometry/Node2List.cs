// Stand-in for the host's geometry types: an ordered list of 2D points, written only from how
// the Proto B plug-in uses it (Append, Count, indexer, ToArray, enumeration).
using System.Collections;
using System.Collections.Generic;

namespace Grasshopper.Kernel.Geometry
{
    /// <summary>An ordered list of nodes; a node's index is its position in the list.</summary>
    public class Node2List : IEnumerable<Node2>
    {
        private readonly List<Node2> _nodes = new List<Node2>();

        public int Count => _nodes.Count;

        public Node2 this[int index] => _nodes[index];

        /// <summary>Adds the node at the end, so its index is the previous Count.</summary>
        public void Append(Node2 node)
        {
            _nodes.Add(node);
        }

        public Node2[] ToArray()
        {
            return _nodes.ToArray();
        }

        public IEnumerator<Node2> GetEnumerator()
        {
            return _nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
