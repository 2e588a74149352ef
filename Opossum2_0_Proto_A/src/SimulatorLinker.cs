using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// Links a component's param; its component is the simulator.
    /// </summary>
    public class SimulatorLinker : InputLinker
    {
        /// <summary>
        /// The public overload reads the modifier keys held at the moment of construction. The
        /// internal overload lets the keys be passed in directly.
        /// </summary>
        public SimulatorLinker(GH_Canvas canvas, GH_CanvasMouseEvent mouseEvent, OptComponent component)
            : this(canvas, mouseEvent, component, Control.ModifierKeys) { }

        internal SimulatorLinker(GH_Canvas canvas, GH_CanvasMouseEvent mouseEvent, OptComponent component, Keys modifiers)
            : base(canvas, mouseEvent, component, modifiers) { }

        /// <summary>
        /// Simulator links are kept in the component's SimulatorGuids list. Set, add and remove all
        /// act on that list.
        /// </summary>
        protected override List<Guid> Links(OptComponent component) => component.SimulatorGuids;
        protected override PointF Grip => ComponentAttributes.SimulatorGrip;
        protected override Pen WirePen => OptComponentAttributes.SimulatorWireThick;
        protected override string UndoSet => Resources.OpossumComponent_UndoEvents_SetSimulator;
        protected override string UndoAdd => Resources.OpossumComponent_UndoEvents_AddSimulator;
        protected override string UndoRemove => Resources.OpossumComponent_UndoEvents_RemoveSimulator;

        /// <summary>
        /// Accepts only a param whose parent is a component other than the one being linked, so a
        /// component cannot pick one of its own params. Anything else yields null.
        /// </summary>
        protected override IGH_DocumentObject Accept(IGH_DocumentObject candidate)
            => candidate is IGH_Param param && param.Attributes.Parent?.DocObject is IGH_Component && param.Attributes.Parent.DocObject != Component ? candidate : null;
    }
}
