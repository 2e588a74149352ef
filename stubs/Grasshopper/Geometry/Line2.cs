// Stand-in for the host's geometry types: a 2D line segment, written only from how the Proto B
// plug-in uses it (it only constructs segments from two nodes).
namespace Grasshopper.Kernel.Geometry
{
    /// <summary>The segment between two nodes.</summary>
    public readonly struct Line2
    {
        // Proto B never reads the ends back, so they are not exposed.
        private readonly Node2 _from;
        private readonly Node2 _to;

        public Line2(Node2 from, Node2 to)
        {
            _from = from;
            _to = to;
        }
    }
}
