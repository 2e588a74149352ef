using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI;

using Opossum2_0_Proto_A;

namespace Opossum2_0_Proto_B
{
	/// <summary>
	/// Every custom ComponentAttributes needs to inherit from GH_ComponentAttributes.
	/// </summary>
    internal class VisualizationComponentAttributes : GH_ComponentAttributes
    {

		#region Custom Bounds
		/// <summary>
		/// Defines the unit size of the component inside the canvas.
		/// Please note that the user can zoom in and out and the bounding box of the component
		/// scales accordingly. You will never need to adjust scaling yourself.
		/// 
		/// Please note: bounds can only be modified in the Layout method!
		/// </summary>
		private static System.Drawing.SizeF m_Size = new System.Drawing.SizeF(100, 70);

		/// <summary>
		/// Gets the inner area of the component, in which all the Input and Output grips
		/// will be placed.
		/// </summary>
		private static System.Drawing.RectangleF GetInnerBounds(System.Drawing.PointF pivot)
		{
			return new System.Drawing.RectangleF(pivot, m_Size);
		}
		#endregion

		public VisualizationComponentAttributes(VisualizationComponent owner) : base(owner)
		{ }

		/// <summary>
		/// Every GH_ComponentAttributes component is required to override the Layout() method.
		/// Upon receiving a Layout() call, the Attributes subsystem expects that the following three items are defined.
		/// </summary>
		protected override void Layout()
		{
			// Rounds the pivot to whole canvas units so that the bounds derived from it also land
			// on whole units.
			this.Pivot = GH_Convert.ToPoint(this.Pivot);

			/// 1. The component must know its coordinates on the canvas, referred to as Pivot.
			/// We will also need to generate an internal bounds property, to define explicit 'core' area of the component.
			/// This bounds property will tell us how big the component is in canvas coordinates.
			/// To layout the internal bounds, we refer to the pivot point which is always up to date.
			m_innerBounds = GetInnerBounds(this.Pivot);

			/// 2. The component must also know how big it is on screen.
			/// The Layout methods help the Attributes object determine where to place Input and Output grips.
			/// Normally, this call will bootstrap the automated layout methods.
			/// We can always add custom code later, but there should be very few reasons to do so.
			GH_ComponentAttributes.LayoutInputParams(Owner, this.m_innerBounds);
			// Parameter layout has to come before LayoutBounds, which builds the outer bounds
			// around the grips placed here.
			GH_ComponentAttributes.LayoutOutputParams(Owner, this.m_innerBounds);

			/// 3. Now also define the actual component's outer bounds property.
			this.Bounds = GH_ComponentAttributes.LayoutBounds(Owner, this.m_innerBounds);

			System.Diagnostics.Debug.WriteLine($"Layout called. Pivot: {this.Pivot} Bounds: {this.Bounds}");
			// Assumes the component has at least one input parameter.
			System.Diagnostics.Debug.WriteLine($"               ParamPivot: {Owner.Params.Input[0].Attributes.Bounds}");
		}

		/// <summary>
		/// Custom rendering method where we can render various aspects of our component.
		/// <param name="canvas">graphic canvas for drawing</param>
		/// <param name="graphics">surface for painting</param>
		/// <param name="channel">ChannelObject called if it is not null</param>
		/// </summary>
		protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
		{
			switch (channel)
			{
				case GH_CanvasChannel.Wires:
					// The input parameter draws its own wires.
					Owner.Params.Input[0].Attributes.RenderToCanvas(canvas, channel);
					break;

				case GH_CanvasChannel.Objects:
					RenderCapsule(canvas, graphics);
					break;
			}
		}

		protected void RenderCapsule(GH_Canvas canvas, Graphics graphics)
		{
			GH_Viewport viewport = canvas.Viewport;
			RectangleF visibleRegion = base.Bounds;
			// Skips drawing when the bounds lie outside the visible viewport, with a 10-unit
			// margin.
			if (!canvas.Viewport.IsVisible(ref visibleRegion, 10f))
			{
				return;
			}
			GH_Palette palette = GH_Palette.Normal;
			GH_Capsule rndCapsule = GH_Capsule.CreateCapsule(Bounds, palette);
			GH_PaletteStyle rndStyle = GH_CapsuleRenderEngine.GetImpliedStyle(palette, Selected, obj: false, hidden: false);
			graphics.SmoothingMode = SmoothingMode.HighQuality;
			canvas.SetSmartTextRenderingHint();
			rndCapsule.SetJaggedEdges(left: false, right: true);
			// The capsule grip uses the parameter's grip height so that it lines up with the
			// incoming wire.
			rndCapsule.AddInputGrip(Owner.Params.Input[0].Attributes.InputGrip.Y);
			rndCapsule.Render(graphics, rndStyle);

			if (Owner.Icon_24x24 != null)
			{
				rndCapsule.RenderEngine.RenderIcon(graphics, Owner.Icon_24x24, this.m_innerBounds);
			}

			GH_ComponentAttributes.RenderComponentParameters(canvas, graphics, Owner, rndStyle);
			RenderVariableParameterUI(canvas, graphics);
			// The capsule is disposed only after the parameters have been drawn on top of it.
			rndCapsule.Dispose();
		}

		/// <summary>
		/// Reloads the model before the window opens; the cast assumes the owner is a
		/// VisualizationComponent.
		/// </summary>
		public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            var comp = Owner as VisualizationComponent;
            comp.UpdateModel();
            comp.ShowMainWindow();
			return GH_ObjectResponse.Handled;
		}
	}
}
