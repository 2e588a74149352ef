// Stand-in for the Grasshopper host: the canvas control. It paints each document object through
// its attributes, channel by channel, and routes the mouse to ActiveInteraction or to the object
// under the cursor, selecting on click and showing tooltips. Only the members the plug-ins call.
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.Kernel;

namespace Grasshopper.GUI.Canvas
{
    public enum GH_CanvasChannel { First, Groups, Wires, Objects, Overlay, Last }

    public class GH_CanvasMouseEvent
    {
        public GH_CanvasMouseEvent(Point controlLocation, PointF canvasLocation, MouseButtons button)
        {
            ControlLocation = controlLocation;
            CanvasLocation = canvasLocation;
            Button = button;
        }

        public Point ControlLocation { get; }
        public PointF CanvasLocation { get; }
        public MouseButtons Button { get; }
    }

    public class GH_Viewport
    {
        private readonly Control _control;

        internal GH_Viewport(Control control)
        {
            _control = control;
        }

        /// <summary>Canvas and control coordinates are the same here.</summary>
        public bool IsVisible(ref RectangleF box, float margin)
        {
            var visible = RectangleF.Inflate(_control.ClientRectangle, margin, margin);
            return visible.IntersectsWith(box);
        }
    }

    public class GH_Painter
    {
        internal GH_Painter(GH_Canvas canvas)
        {
            Canvas = canvas;
        }

        public GH_Canvas Canvas { get; }
        public Graphics Graphics => Canvas.Graphics;
    }

    public delegate void CanvasPostPaintObjectsEventHandler(GH_Canvas sender);

    public class GH_Canvas : Control
    {
        private static readonly GH_CanvasChannel[] Channels =
            { GH_CanvasChannel.First, GH_CanvasChannel.Groups, GH_CanvasChannel.Wires, GH_CanvasChannel.Objects, GH_CanvasChannel.Overlay, GH_CanvasChannel.Last };

        private readonly ToolTip _toolTip = new ToolTip();
        private string _toolTipText;

        public GH_Canvas()
        {
            DoubleBuffered = true;
            BackColor = Color.FromArgb(212, 208, 200);
            Viewport = new GH_Viewport(this);
            Painter = new GH_Painter(this);
        }

        public GH_Document Document { get; set; }
        public IGH_MouseInteraction ActiveInteraction { get; set; }
        public GH_Viewport Viewport { get; }
        public GH_Painter Painter { get; }
        public GH_CanvasMode DrawingMode => GH_CanvasMode.Control;

        /// <summary>The graphics being painted on, during a paint only.</summary>
        public Graphics Graphics { get; private set; }

        public event CanvasPostPaintObjectsEventHandler CanvasPostPaintObjects;

        public void SetSmartTextRenderingHint()
        {
            Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Document == null)
                return;
            Graphics = e.Graphics;
            try
            {
                foreach (var channel in Channels)
                    foreach (var obj in Document.Objects)
                        obj.Attributes.RenderToCanvas(this, channel);
                CanvasPostPaintObjects?.Invoke(this);
            }
            finally
            {
                Graphics = null;
            }
        }

        /// <summary>The topmost object whose pick region holds the point.</summary>
        public IGH_DocumentObject ObjectAt(PointF point)
        {
            return Document?.Objects.Reverse().FirstOrDefault(o => o.Attributes.IsPickRegion(point));
        }

        private static GH_CanvasMouseEvent Convert(MouseEventArgs e) => new GH_CanvasMouseEvent(e.Location, e.Location, e.Button);

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            var ce = Convert(e);
            if (ActiveInteraction != null)
            {
                ActiveInteraction.RespondToMouseDown(this, ce);
                return;
            }
            var obj = ObjectAt(ce.CanvasLocation);
            if (e.Button == MouseButtons.Left && Document != null)
            {
                foreach (var other in Document.Objects)
                    other.Attributes.Selected = other == obj;
            }
            obj?.Attributes.RespondToMouseDown(this, ce);
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var ce = Convert(e);
            if (ActiveInteraction != null)
            {
                ActiveInteraction.RespondToMouseMove(this, ce);
                Invalidate();
                return;
            }
            var obj = ObjectAt(ce.CanvasLocation);
            if (obj == null || obj.Attributes.RespondToMouseMove(this, ce) != GH_ObjectResponse.Handled)
                Cursor = Cursors.Default;
            ShowTooltip(obj, ce.CanvasLocation);
        }

        private void ShowTooltip(IGH_DocumentObject obj, PointF point)
        {
            string text = null;
            if (obj != null && obj.Attributes.IsTooltipRegion(point))
            {
                var args = new GH_TooltipDisplayEventArgs();
                obj.Attributes.SetupTooltip(point, args);
                text = string.Join(Environment.NewLine, new[] { args.Title, args.Text, args.Description }.Where(s => !string.IsNullOrEmpty(s)));
            }
            if (text == _toolTipText)
                return;
            _toolTipText = text;
            _toolTip.SetToolTip(this, text);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            var ce = Convert(e);
            if (ActiveInteraction != null)
            {
                if (ActiveInteraction.RespondToMouseUp(this, ce) == GH_ObjectResponse.Release)
                    ActiveInteraction = null;
            }
            else
                ObjectAt(ce.CanvasLocation)?.Attributes.RespondToMouseUp(this, ce);
            Invalidate();
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            var ce = Convert(e);
            ObjectAt(ce.CanvasLocation)?.Attributes.RespondToMouseDoubleClick(this, ce);
            Invalidate();
        }
    }
}
