// Stand-in for the Grasshopper host: data items and data structures. Only the members the
// plug-ins call.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
    }

    public class GH_Number : IGH_Goo
    {
        public GH_Number(double value)
        {
            Value = value;
        }

        public double Value { get; set; }

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>Wraps any object as data, e.g. a component handed on as a model.</summary>
    public class GH_ObjectWrapper : IGH_Goo
    {
        public GH_ObjectWrapper(object value)
        {
            Value = value;
        }

        public object Value { get; set; }
    }
}

namespace Grasshopper.Kernel.Data
{
    public interface IGH_Structure
    {
        IEnumerable<Types.IGH_Goo> AllData(bool skipNulls);
    }

    /// <summary>A flat list of items (the host's trees are not needed here).</summary>
    public class GH_Structure : IGH_Structure
    {
        private readonly List<Types.IGH_Goo> _items = new List<Types.IGH_Goo>();

        public IEnumerable<Types.IGH_Goo> AllData(bool skipNulls) => skipNulls ? _items.Where(i => i != null).ToList() : _items.ToList();

        public void Append(Types.IGH_Goo item) => _items.Add(item);

        public void Clear() => _items.Clear();
    }
}
