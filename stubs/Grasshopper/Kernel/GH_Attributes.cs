// Stand-in for the Grasshopper host: attributes, which place, draw and answer the mouse for a
// document object. Only the members the plug-ins call.
using System;
using System.Drawing;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.Kernel
{
    public interface IGH_Attributes
    {
        RectangleF Bounds { get; set; }
        PointF Pivot { get; set; }
        bool Selected { get; set; }
        IGH_Attributes Parent { get; set; }
        IGH_DocumentObject DocObject { get; }
        PointF InputGrip { get; }
        PointF OutputGrip { get; }
        void ExpireLayout();
        void PerformLayout();
        void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel);
        bool IsPickRegion(PointF point);
        bool IsTooltipRegion(PointF point);
        void SetupTooltip(PointF point, GH_TooltipDisplayEventArgs e);
        GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e);
    }

    public abstract class GH_Attributes<T> : IGH_Attributes where T : IGH_DocumentObject
    {
        private bool _layoutExpired = true;
        private RectangleF _bounds;

        protected GH_Attributes(T owner)
        {
            Owner = owner;
        }

        public T Owner { get; }
        public IGH_DocumentObject DocObject => Owner;
        public IGH_Attributes Parent { get; set; }
        public PointF Pivot { get; set; }
        public bool Selected { get; set; }

        public RectangleF Bounds
        {
            get { return _bounds; }
            set { _bounds = value; }
        }

        public virtual PointF InputGrip => new PointF(Bounds.Left, Bounds.Top + Bounds.Height / 2);
        public virtual PointF OutputGrip => new PointF(Bounds.Right, Bounds.Top + Bounds.Height / 2);

        public virtual void ExpireLayout() => _layoutExpired = true;

        public void PerformLayout()
        {
            Layout();
            _layoutExpired = false;
        }

        protected virtual void Layout()
        {
            Bounds = new RectangleF(Pivot, new SizeF(50, 20));
        }

        public void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel)
        {
            if (_layoutExpired)
                PerformLayout();
            Render(canvas, canvas.Graphics, channel);
        }

        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
        }

        public virtual bool IsPickRegion(PointF point) => Bounds.Contains(point);

        public virtual bool IsTooltipRegion(PointF point) => Bounds.Contains(point);

        public virtual void SetupTooltip(PointF point, GH_TooltipDisplayEventArgs e)
        {
            e.Title = Owner.Name;
            e.Text = Owner.Description;
        }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;

        /// <summary>Draws a wire from each source's output grip to the target's input grip.</summary>
        protected static void RenderWires(Graphics graphics, IGH_Param target)
        {
            foreach (var source in target.Sources)
            {
                PointF a = source.Attributes.OutputGrip, b = target.Attributes.InputGrip;
                float dx = Math.Max(20f, Math.Abs(b.X - a.X) / 2);
                // Every wire gets the same translucent black pen, while Grasshopper varies a
                // wire's look with selection and the state of its data.
                using (var pen = new Pen(Color.FromArgb(150, Color.Black), 2f))
                    graphics.DrawBezier(pen, a, new PointF(a.X + dx, a.Y), new PointF(b.X - dx, b.Y), b);
            }
        }
    }
}

namespace Grasshopper.Kernel.Attributes
{
    /// <summary>A parameter drawn on its own as a small capsule with its nickname.</summary>
    public class GH_FloatingParamAttributes : GH_Attributes<IGH_Param>
    {
        public GH_FloatingParamAttributes(IGH_Param owner) : base(owner)
        {
        }

        protected override void Layout()
        {
            Bounds = new RectangleF(Pivot, new SizeF(Math.Max(50, 7 * (Label ?? "").Length + 16), 20));
        }

        private string Label => (Owner as GH_Param)?.DisplayText ?? Owner.NickName;

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel == GH_CanvasChannel.Wires)
                RenderWires(graphics, Owner);
            if (channel != GH_CanvasChannel.Objects)
                return;
            using (var capsule = GH_Capsule.CreateCapsule(Bounds, GH_Palette.Normal))
            {
                capsule.Render(graphics, Selected, false, false);
                graphics.DrawString(Label, GH_FontServer.Standard, Brushes.Black, Bounds, GH_TextRenderingConstants.CenterCenter);
            }
        }
    }

    /// <summary>A component's input or output, laid out and drawn by its component.</summary>
    public class GH_LinkedParamAttributes : GH_Attributes<IGH_Param>
    {
        public GH_LinkedParamAttributes(IGH_Param owner, IGH_Attributes parent) : base(owner)
        {
            Parent = parent;
        }

        protected override void Layout()
        {
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel == GH_CanvasChannel.Wires)
                RenderWires(graphics, Owner);
        }
    }
}
