using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Opossum2_0_Proto_B
{
    /// <summary>
    /// Draws the component as a fixed-size capsule with a single input grip, an icon and a label,
    /// and handles rewiring and double-click.
    /// </summary>
    internal class VisualizationComponentAttributes_Old : Grasshopper.Kernel.Attributes.GH_ComponentAttributes
    {
        #region Custom Bounds
        /// <summary>
        /// Gets the bounding box used to draw the Input text.
        /// </summary>
        public RectangleF GetInputParamBox()
        {
            // The label box is 60 by 20 and vertically centred, 5 units in from the left edge.
            RectangleF rec = new RectangleF();
            rec.Width = 60;
            rec.Height = 20;
            rec.X = Bounds.Left + 5;
            rec.Y = Bounds.Top + (Bounds.Height / 2) - 10;
            return rec;
        }

        /// <summary>
        /// Gets the point at which the input wire should be anchored.
        /// </summary>
        public PointF GetInputGrip()
        {
            PointF pt = new PointF();
            pt.X = Bounds.Left;
            // Places the grip at the vertical middle of the left edge, where the capsule draws its
            // input grip.
            pt.Y = Bounds.Top + (Bounds.Height / 2);
            return pt;
        }
        #endregion

        public VisualizationComponentAttributes_Old(VisualizationComponent owner) : base(owner)
        {
        }

        #region Overriding methods
        protected override void Layout()
        {
            base.Layout();

            float width = 140;
            float height = 70;
            Bounds = new System.Drawing.RectangleF(Pivot.X, Pivot.Y, width, height);
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            switch (channel)
            {
                case GH_CanvasChannel.Wires:
                    // Only incoming wires are drawn on the wire channel, since the component has
                    // no outputs.
                    base.RenderIncomingWires(canvas.Painter, Owner.Params.Input, GH_ParamWireDisplay.@default);
                    break;

                case GH_CanvasChannel.Objects:

                    // Define a suitable render mode:
                    graphics.SmoothingMode = SmoothingMode.HighQuality;

                    // Define a default capsule for this component:
                    // That is a visual box and a set of Input & Output grips including all rendering methods.

                    // The default string format designates text alignment (centered, ...)
                    StringFormat format_input = GH_TextRenderingConstants.NearCenter;
                    StringFormat format_Num = GH_TextRenderingConstants.FarCenter;

                    GH_Palette palette = GH_Palette.Normal;

                    // Create implied style from system style, region:
                    GH_PaletteStyle style = GH_CapsuleRenderEngine.GetImpliedStyle(palette, this);

                    // Create a new capsule with region and palette:
                    GH_Capsule capsule = GH_Capsule.CreateCapsule(Bounds, palette);
                    // The jagged right edge shows that the component has no output side.
                    capsule.SetJaggedEdges(left: false, right: true);
                    capsule.AddInputGrip(GetInputGrip());

                    // Render the capsule to screen:
                    capsule.Render(graphics, style);

                    // Render component icon:
                    RectangleF rec = new RectangleF();
                    rec.Height = 32;
                    rec.Width = 32;
                    // Centres the 32 by 32 icon inside the bounds.
                    rec.X = Bounds.Left + (Bounds.Width / 2) - (rec.Width / 2);
                    rec.Y = Bounds.Top + (Bounds.Height / 2) - (rec.Height / 2);

                    capsule.RenderEngine.RenderIcon(graphics, VisualizationComponentResources.mopossumNewest_32x32_logo, rec);

                    // Render a custom string into the defined rectangle with an appropriate font, color and string format:
                    graphics.DrawString("Opossum", GH_FontServer.Standard, Brushes.Black, GetInputParamBox(), format_input);
                    // Proper disposal of Grasshopper UI elements is important!:
                    if (Owner.Obsolete && CentralSettings.CanvasObsoleteTags && canvas.DrawingMode == GH_CanvasMode.Control) GH_GraphicsUtil.RenderObjectOverlay(graphics, Owner, Bounds);
                    // The capsule is disposed after all drawing has finished, including the
                    // obsolete overlay.
                    capsule.Dispose();

                    break;
            }
        }

        /// <summary>
        /// A left click within 12 canvas units of the grip starts dragging a wire from the first
        /// input parameter.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            // Handle Input Grip if left clicked:
            if (e.Button == MouseButtons.Left)
            {
                
                // Check if the requested grip-interaction pertains to our Input Grip:
                if (GH_GraphicsUtil.Distance(e.CanvasLocation, GetInputGrip()) <= 12)
                {
                    // Create a new user-manager that tracks the position of the mouse until it is released:
                    sender.ActiveInteraction = new Grasshopper.GUI.Canvas.Interaction.GH_RewireInteraction(sender, e, Owner.Params.Input[0]);

                    return GH_ObjectResponse.Handled;
                }
                // Forward interaction to internal input parameter UI:
                return base.RespondToMouseDown(sender, e);
            }

            // Default:
            return base.RespondToMouseDown(sender, e);
        }

        /// <summary>
        /// Reloads the model before the window opens so it shows the latest results; the cast
        /// assumes the owner is a VisualizationComponent.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            var comp = Owner as VisualizationComponent;
            comp.UpdateModel();
            comp.ShowMainWindow();
            return GH_ObjectResponse.Handled;
        }

        #endregion
    }
}
