// Stand-in for the Grasshopper host: parameters, which hold data and take it from their sources.
// Only the members the plug-ins call.
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item, list, tree }

    public interface IGH_Param : IGH_DocumentObject
    {
        List<IGH_Param> Sources { get; }
        IGH_Structure VolatileData { get; }
        void AddSource(IGH_Param source);
        void RemoveAllSources();
    }

    /// <summary>
    /// A parameter: floating on the canvas (top level) or an input or output of a component.
    /// </summary>
    public abstract class GH_Param : GH_ActiveObject, IGH_Param
    {
        private readonly GH_Structure _data = new GH_Structure();

        protected GH_Param(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            NewInstanceGuid();
        }

        public List<IGH_Param> Sources { get; } = new List<IGH_Param>();
        public IGH_Structure VolatileData => _data;

        /// <summary>The component this parameter belongs to, or null for a floating one.</summary>
        public IGH_Component Owner { get; internal set; }

        public string ImpliedNickName => string.IsNullOrEmpty(NickName) ? Name : NickName;

        /// <summary>The text the canvas shows for a floating parameter.</summary>
        public virtual string DisplayText => NickName;

        public override GH_Document OnPingDocument() => Owner?.OnPingDocument() ?? base.OnPingDocument();

        public void AddSource(IGH_Param source)
        {
            if (!Sources.Contains(source))
                Sources.Add(source);
        }

        public void RemoveAllSources() => Sources.Clear();

        public override void CreateAttributes()
        {
            m_attributes = new GH_FloatingParamAttributes(this);
        }

        /// <summary>Replaces the data with the given items.</summary>
        public void SetData(IEnumerable<Types.IGH_Goo> items)
        {
            _data.Clear();
            foreach (var item in items)
                _data.Append(item);
        }

        /// <summary>Collects the data of all sources; a parameter without sources keeps its own.</summary>
        internal override void Solve()
        {
            if (Sources.Count > 0)
                SetData(Sources.SelectMany(s => s.VolatileData.AllData(true)).ToList());
        }
    }

    public abstract class GH_Param<T> : GH_Param where T : Types.IGH_Goo
    {
        protected GH_Param(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
        }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    public class Param_GenericObject : GH_Param<Types.IGH_Goo>
    {
        public Param_GenericObject() : base("Generic Data", "Data", "Contains a collection of generic data", "Params", "Primitive")
        {
        }

        public override Guid ComponentGuid => new Guid("8ec86459-bf01-4409-baee-174d0d2b13d0");
    }

    public class Param_Number : GH_Param<Types.GH_Number>
    {
        public Param_Number() : base("Number", "Num", "Contains a collection of floating point numbers", "Params", "Primitive")
        {
        }

        public override Guid ComponentGuid => new Guid("3e8ca6be-fda8-4aaf-b5c0-3c54c8bb7312");
    }
}
