// Stand-in for the host's geometry types: the neighbour lists of a triangulation, written only
// from how the Proto B plug-in uses it (GetConnections(index)).
using System.Collections.Generic;

namespace Grasshopper.Kernel.Geometry.Delaunay
{
    /// <summary>For each node index, the indices of the nodes it shares an edge with.</summary>
    public class Connectivity
    {
        private readonly List<int>[] _connections;

        internal Connectivity(List<int>[] connections)
        {
            _connections = connections;
        }

        /// <summary>The neighbours of node <paramref name="index"/>, in ascending index order.</summary>
        public List<int> GetConnections(int index)
        {
            return _connections[index];
        }
    }
}
