using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.Kernel;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// Drags a wire from one of the component's grips; on release over a fitting object it changes
    /// the links. The modifiers held at mouse down choose how, as RespondToMouseMove's cursors
    /// announce: none replaces the links, Shift adds, Ctrl removes, Ctrl+Shift moves all links to
    /// another Opossum component.
    /// </summary>
    public abstract class InputLinker : GH_AbstractInteraction
    {
        protected readonly OptComponent Component;
        protected readonly OptComponentAttributes ComponentAttributes;
        private readonly Keys _modifiers;
        private PointF _cursor;

        protected InputLinker(GH_Canvas canvas, GH_CanvasMouseEvent mouseEvent, OptComponent component, Keys modifiers)
            : base(canvas, mouseEvent)
        {
            Component = component;
            ComponentAttributes = (OptComponentAttributes)component.Attributes;
            _modifiers = modifiers & (Keys.Shift | Keys.Control);
            _cursor = mouseEvent.CanvasLocation;
            canvas.CanvasPostPaintObjects += RenderWire;
        }

        /// <summary>The component's links this linker edits.</summary>
        protected abstract List<Guid> Links(OptComponent component);

        /// <summary>The grip the wire leaves from.</summary>
        protected abstract PointF Grip { get; }

        protected abstract Pen WirePen { get; }

        /// <summary>The object to link for the object under the cursor, or null when it does not fit.</summary>
        protected abstract IGH_DocumentObject Accept(IGH_DocumentObject candidate);

        protected abstract string UndoSet { get; }
        protected abstract string UndoAdd { get; }
        protected abstract string UndoRemove { get; }

        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            _cursor = e.CanvasLocation;
            sender.Invalidate();
            return GH_ObjectResponse.Handled;
        }

        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            sender.CanvasPostPaintObjects -= RenderWire;
            var doc = Component.OnPingDocument();
            var candidate = doc == null ? null : ObjectAt(doc, e.CanvasLocation);
            var links = Links(Component);

            if (_modifiers == (Keys.Shift | Keys.Control))
            {
                if (candidate is OptComponent other && other != Component)
                {
                    Component.RecordUndoEvent(UndoSet);
                    var otherLinks = Links(other);
                    otherLinks.AddRange(links.Where(id => !otherLinks.Contains(id)).ToList());
                    links.Clear();
                    other.Attributes.ExpireLayout();
                }
            }
            else if (Accept(candidate) is IGH_DocumentObject target)
            {
                var id = target.InstanceGuid;
                switch (_modifiers)
                {
                    case Keys.Control:
                        Component.RecordUndoEvent(UndoRemove);
                        links.Remove(id);
                        break;
                    case Keys.Shift:
                        Component.RecordUndoEvent(UndoAdd);
                        if (!links.Contains(id)) links.Add(id);
                        break;
                    default:
                        Component.RecordUndoEvent(UndoSet);
                        links.Clear();
                        links.Add(id);
                        break;
                }
            }
            ComponentAttributes.ExpireLayout();
            Instances.InvalidateCanvas();
            return GH_ObjectResponse.Release;
        }

        /// <summary>
        /// The topmost object under the point: a component's param when the point is on one,
        /// else the object itself.
        /// </summary>
        private static IGH_DocumentObject ObjectAt(GH_Document doc, PointF point)
        {
            foreach (var obj in doc.Objects.Reverse())
            {
                if (obj is IGH_Component component)
                {
                    var param = component.Params.FirstOrDefault(p => p.Attributes.Bounds.Contains(point));
                    if (param != null) return param;
                }
                if (obj.Attributes.IsPickRegion(point)) return obj;
            }
            return null;
        }

        private void RenderWire(GH_Canvas canvas)
        {
            var grip = Grip;
            using (var path = new GraphicsPath())
            {
                path.AddBezier(grip, new PointF((grip.X + _cursor.X) / 2, grip.Y), new PointF((grip.X + _cursor.X) / 2, _cursor.Y), _cursor);
                canvas.Graphics.DrawPath(WirePen, path);
            }
        }
    }
}
