// Stand-in for the Grasshopper host: the default layout and drawing of a component with its
// parameters. Only the members the plug-ins call.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.Kernel.Attributes
{
    public class GH_ComponentAttributes : GH_Attributes<IGH_Component>
    {
        private const float ParamWidth = 30;

        protected RectangleF m_innerBounds;

        public GH_ComponentAttributes(IGH_Component owner) : base(owner)
        {
            foreach (var param in owner.Params)
                param.Attributes = new GH_LinkedParamAttributes(param, this);
        }

        protected override void Layout()
        {
            // Sizes are fixed here: a body 60 wide and 20 tall per row of the longer parameter
            // list, so 3 inputs and 1 output give 60 by 60, while Grasshopper sizes a component
            // from its names, icon and parameters.
            m_innerBounds = new RectangleF(Pivot, new SizeF(60, 20 * System.Math.Max(1, System.Math.Max(Owner.Params.Input.Count, Owner.Params.Output.Count))));
            LayoutInputParams(Owner, m_innerBounds);
            LayoutOutputParams(Owner, m_innerBounds);
            Bounds = LayoutBounds(Owner, m_innerBounds);
        }

        private static void LayoutParams(List<IGH_Param> list, float x, RectangleF box)
        {
            for (int i = 0; i < list.Count; i++)
            {
                float height = box.Height / list.Count;
                list[i].Attributes.Bounds = new RectangleF(x, box.Top + i * height, ParamWidth, height);
            }
        }

        public static void LayoutInputParams(IGH_Component owner, RectangleF componentBox)
            => LayoutParams(owner.Params.Input, componentBox.Left - ParamWidth, componentBox);

        public static void LayoutOutputParams(IGH_Component owner, RectangleF componentBox)
            => LayoutParams(owner.Params.Output, componentBox.Right, componentBox);

        public static RectangleF LayoutBounds(IGH_Component owner, RectangleF componentBox)
        {
            return owner.Params.Select(p => p.Attributes.Bounds).Aggregate(componentBox, RectangleF.Union);
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel == GH_CanvasChannel.Wires)
            {
                foreach (var input in Owner.Params.Input)
                    input.Attributes.RenderToCanvas(canvas, channel);
            }
            else if (channel == GH_CanvasChannel.Objects)
            {
                var style = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Normal, Selected, Owner.Locked, Owner.Hidden);
                using (var capsule = GH_Capsule.CreateCapsule(Bounds, GH_Palette.Normal))
                {
                    capsule.Render(graphics, style);
                    graphics.DrawString(Owner.NickName, GH_FontServer.Standard, Brushes.Black, m_innerBounds, GH_TextRenderingConstants.CenterCenter);
                }
                RenderComponentParameters(canvas, graphics, Owner, style);
            }
        }

        /// <summary>Writes each parameter's nickname in its box.</summary>
        public static void RenderComponentParameters(GH_Canvas canvas, Graphics graphics, IGH_Component owner, GH_PaletteStyle style)
        {
            using (var brush = new SolidBrush(style.Text))
                foreach (var param in owner.Params)
                    graphics.DrawString(param.NickName, GH_FontServer.Small, brush, param.Attributes.Bounds, GH_TextRenderingConstants.CenterCenter);
        }

        /// <summary>Components with a variable parameter list draw their editing widgets here; none here.</summary>
        protected void RenderVariableParameterUI(GH_Canvas canvas, Graphics graphics)
        {
        }

        /// <summary>
        /// The display argument is ignored, so every source wire is drawn alike, while in
        /// Grasshopper a faint or hidden wire display changes or suppresses the drawing.
        /// </summary>
        protected void RenderIncomingWires(GH_Painter painter, IEnumerable<IGH_Param> inputs, GH_ParamWireDisplay display)
        {
            foreach (var input in inputs)
                RenderWires(painter.Graphics, input);
        }
    }
}
