/*
 * Lets a wire dragged from the component's objective grip link numeric params as objectives. It
 * gives InputLinker the component's ObjectiveGuids, the objective grip, the wire pen and the undo
 * names. Only Param_Number objects are accepted, whether the hit test finds a free param or a
 * component's output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// Links numeric params, on the canvas or a component's output, as objectives.
    /// </summary>
    public class ObjectiveLinker : InputLinker
    {
        /// <summary>
        /// Reads the modifier keys held at this moment, so the keys down at mouse down pick the
        /// kind of edit.
        /// </summary>
        public ObjectiveLinker(GH_Canvas canvas, GH_CanvasMouseEvent mouseEvent, OptComponent component)
            : this(canvas, mouseEvent, component, Control.ModifierKeys) { }

        /// <summary>
        /// Takes the modifiers as given instead of reading the keyboard.
        /// </summary>
        internal ObjectiveLinker(GH_Canvas canvas, GH_CanvasMouseEvent mouseEvent, OptComponent component, Keys modifiers)
            : base(canvas, mouseEvent, component, modifiers) { }

        protected override List<Guid> Links(OptComponent component) => component.ObjectiveGuids;
        protected override PointF Grip => ComponentAttributes.ObjectiveGrip;
        protected override Pen WirePen => OptComponentAttributes.ObjectiveWireThick;
        protected override string UndoSet => Resources.OpossumComponent_UndoEvents_SetObjective;
        protected override string UndoAdd => Resources.OpossumComponent_UndoEvents_AddObjective;
        protected override string UndoRemove => Resources.OpossumComponent_UndoEvents_RemoveObjective;

        protected override IGH_DocumentObject Accept(IGH_DocumentObject candidate)
            => candidate is Param_Number ? candidate : null;
    }
}
