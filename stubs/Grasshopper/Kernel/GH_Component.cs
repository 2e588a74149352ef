// Stand-in for the Grasshopper host: components with input and output parameters. Only the
// members the plug-ins call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public interface IGH_Component : IGH_DocumentObject
    {
        GH_ComponentParamServer Params { get; }
        bool Locked { get; set; }
        bool Hidden { get; set; }
        bool Obsolete { get; }
        System.Drawing.Bitmap Icon_24x24 { get; }
    }

    public class GH_ComponentParamServer : IEnumerable<IGH_Param>
    {
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();

        public IEnumerator<IGH_Param> GetEnumerator() => Input.Concat(Output).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class GH_ParamManager
    {
        private readonly GH_Component _owner;
        private readonly List<IGH_Param> _list;

        internal GH_ParamManager(GH_Component owner, List<IGH_Param> list)
        {
            _owner = owner;
            _list = list;
        }

        /// <summary>
        /// The access argument is ignored here, while Grasshopper keeps it as the parameter's
        /// access.
        /// </summary>
        private int Add(GH_Param param, string name, string nickname, string description, GH_ParamAccess access)
        {
            param.Name = name;
            param.NickName = nickname;
            param.Description = description;
            param.Owner = _owner;
            _list.Add(param);
            return _list.Count - 1;
        }

        public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access)
            => Add(new Param_GenericObject(), name, nickname, description, access);

        public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access)
            => Add(new Param_Number(), name, nickname, description, access);
    }

    public class GH_InputParamManager : GH_ParamManager
    {
        internal GH_InputParamManager(GH_Component owner) : base(owner, owner.Params.Input) { }
    }

    public class GH_OutputParamManager : GH_ParamManager
    {
        internal GH_OutputParamManager(GH_Component owner) : base(owner, owner.Params.Output) { }
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool SetData(int index, object data);
    }

    /// <summary>Reads the first item of an input and writes the single item of an output.</summary>
    internal class GH_DataAccess : IGH_DataAccess
    {
        private readonly GH_Component _component;

        public GH_DataAccess(GH_Component component)
        {
            _component = component;
        }

        public bool GetData<T>(int index, ref T destination)
        {
            var item = _component.Params.Input[index].VolatileData.AllData(true).FirstOrDefault();
            object value = item is GH_ObjectWrapper wrapper ? wrapper.Value : item is GH_Number number ? (object)number.Value : item;
            // After unwrapping, only an exact type match succeeds, so a number read into an int
            // destination returns false, while Grasshopper would try to convert it.
            if (!(value is T))
                return false;
            destination = (T)value;
            return true;
        }

        public bool SetData(int index, object data)
        {
            IGH_Goo goo = data as IGH_Goo;
            if (goo == null)
                goo = data is double d ? new GH_Number(d) : (IGH_Goo)new GH_ObjectWrapper(data);
            ((GH_Param)_component.Params.Output[index]).SetData(new[] { goo });
            return true;
        }
    }

    public abstract class GH_Component : GH_ActiveObject, IGH_Component
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public GH_ComponentParamServer Params { get; } = new GH_ComponentParamServer();

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        public override void CreateAttributes()
        {
            m_attributes = new GH_ComponentAttributes(this);
        }

        /// <summary>Inputs gather their sources' data; a locked component outputs nothing.</summary>
        internal override void Solve()
        {
            foreach (GH_Param input in Params.Input)
                input.Solve();
            foreach (GH_Param output in Params.Output)
                output.SetData(new IGH_Goo[0]);
            // SolveInstance runs once per solution here, while Grasshopper runs it once for each
            // matched set of input items.
            if (!Locked)
                SolveInstance(new GH_DataAccess(this));
        }
    }
}
