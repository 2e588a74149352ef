using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GalapagosComponents;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// Links number sliders and gene pools as variables.
    /// </summary>
    public class VariablesLinker : InputLinker
    {
        /// <summary>
        /// The public overload reads the modifier keys held at the moment of construction. The
        /// internal overload lets the keys be passed in directly.
        /// </summary>
        public VariablesLinker(GH_Canvas canvas, GH_CanvasMouseEvent mouseEvent, OptComponent component)
            : this(canvas, mouseEvent, component, Control.ModifierKeys) { }

        internal VariablesLinker(GH_Canvas canvas, GH_CanvasMouseEvent mouseEvent, OptComponent component, Keys modifiers)
            : base(canvas, mouseEvent, component, modifiers) { }

        /// <summary>
        /// Variable links are kept in the component's VariableGuids list. Set, add and remove all
        /// act on that list.
        /// </summary>
        protected override List<Guid> Links(OptComponent component) => component.VariableGuids;
        protected override PointF Grip => ComponentAttributes.VariablesGrip;
        protected override Pen WirePen => OptComponentAttributes.VariablesWireThick;
        protected override string UndoSet => Resources.OpossumComponent_UndoEvents_SetVariable;
        protected override string UndoAdd => Resources.OpossumComponent_UndoEvents_AddVariable;
        protected override string UndoRemove => Resources.OpossumComponent_UndoEvents_RemoveVariable;

        /// <summary>
        /// Only number sliders and Galapagos gene pools pass. Any other object yields null. Unlike
        /// the simulator linker, this does not check the candidate against the component itself.
        /// </summary>
        protected override IGH_DocumentObject Accept(IGH_DocumentObject candidate)
            => candidate is GH_NumberSlider || candidate is GalapagosGeneListObject ? candidate : null;
    }
}
