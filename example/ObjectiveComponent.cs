using System;
using Grasshopper.Kernel;

namespace Opossum.Example
{
    /// <summary>
    /// The user's definition: two objectives of three numbers (x, y and a whole n).
    /// f1 = (x - 1)^2 + (y + 2)^2 + (n - 3)^2 has its minimum 0 at (1, -2, 3);
    /// f2 = (x + 1)^2 + y^2 + n has its minimum 0 at (-1, 0, 0).
    /// </summary>
    public class ObjectiveComponent : GH_Component
    {
        public ObjectiveComponent() : base("Objectives", "Objectives", "Two objectives of x, y and n", "Maths", "Script")
        {
            NewInstanceGuid();
        }

        public override Guid ComponentGuid => new Guid("4f6f1d1e-3a55-4c3b-8f7e-2b9c0d5e6a71");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("x", "x", "First number", GH_ParamAccess.item);
            pManager.AddNumberParameter("y", "y", "Second number", GH_ParamAccess.item);
            pManager.AddNumberParameter("n", "n", "Whole number", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("f1", "f1", "First objective", GH_ParamAccess.item);
            pManager.AddNumberParameter("f2", "f2", "Second objective", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            double x = 0, y = 0, n = 0;
            if (!da.GetData(0, ref x) || !da.GetData(1, ref y) || !da.GetData(2, ref n))
                return;
            da.SetData(0, (x - 1) * (x - 1) + (y + 2) * (y + 2) + (n - 3) * (n - 3));
            da.SetData(1, (x + 1) * (x + 1) + y * y + n);
        }
    }
}
