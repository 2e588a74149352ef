// Stand-in for the Grasshopper host: the number slider, a floating parameter holding one number.
// Only the members the plug-ins call.
using System;
using System.Globalization;
using Grasshopper.GUI.Base;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Special
{
    public class GH_NumberSlider : GH_Param<GH_Number>
    {
        public static readonly Guid SliderGuid = new Guid("57da07bd-ecab-415d-9d86-af36d7073abc");

        public GH_NumberSlider() : base("Number Slider", "Slider", "Numeric slider for single values", "Params", "Input")
        {
        }

        public override Guid ComponentGuid => SliderGuid;

        public GH_SliderBase Slider { get; } = new GH_SliderBase();

        public override string DisplayText => $"{ImpliedNickName} {Slider.Value.ToString(CultureInfo.InvariantCulture)}";

        /// <summary>Sets the value; the document recomputes on its next solution.</summary>
        public void SetSliderValue(decimal value)
        {
            Slider.Value = value;
            Attributes.ExpireLayout();
            ExpireSolution(false);
        }

        internal override void Solve()
        {
            SetData(new[] { new GH_Number((double)Slider.Value) });
        }
    }
}
