/*
 * Draws and handles input for a Grasshopper optimizer component whose links to variables,
 * objectives and simulators are kept on the owner as lists of object ids. Layout fixes the body
 * size. The box and grip properties derive every label and grip position from the resulting
 * Bounds, and Render draws the body plus curved wires from those grips to each linked object.
 * Mouse handlers start linker interactions from grips, open a context menu for each input, and
 * pick cursors. IsTooltipRegion records which box was hit so that SetupTooltip can fill the
 * matching text, while the nested InputMenu classes add or remove ids, record undo and outline the
 * hovered link until their menu closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.GUI.Gradient;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using GH_IO.Serialization;
using Opossum2_0_Proto_A.Properties;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// There is one instance per OptComponent, and IsVopossum chooses between two layouts: the
    /// larger one adds a Simulator input row and a Results output box on the right.
    /// </summary>
    public class OptComponentAttributes : GH_ComponentAttributes
    {
        /// <summary>
        /// Simple tooltip modes for input being Variables, Optimizer or Simulators components
        /// </summary>
        private enum OpossumTooltipMode
        {
            /// <summary>
            /// None means no custom tooltip: IsTooltipRegion falls back to the base region test and
            /// SetupTooltip leaves the event args unchanged.
            /// </summary>
            None, //default/debug
            InputVariables,
            OpossumComponent,
            Objective,
            Output,
            Simulator
        }

        /// <summary>
        /// Same object as base Owner, but typed as OptComponent so the id lists, the mode flags and
        /// the window methods can be reached without casts.
        /// </summary>
        private OptComponent optimizationOwner;

        /// <summary>
        /// Id of the linked object to outline in dark red while the mouse rests on a remove-link
        /// submenu entry; Guid.Empty means nothing is outlined.
        /// </summary>
        private Guid _highlightedItem;

        /// <summary>
        /// Cached capsule slot; ExpireLayout disposes and clears it whenever it holds one.
        /// </summary>
        private GH_Capsule m_capsule;

        /// <summary>
        /// Body size chosen once in the constructor; innerBounds places it at the Pivot before
        /// parameters are laid out around it.
        /// </summary>
        private SizeF m_Size;

        public bool IsMopossum => optimizationOwner.IsMopossum;

        public bool IsVopossum => optimizationOwner.IsVopossum;

        public OptComponentAttributes(OptComponent optimizationComponent) : base(optimizationComponent)
        {
            // sets default/debug tooltip mode
            _opossumTooltipMode = OpossumTooltipMode.None;
            _highlightedItem = Guid.Empty;

            optimizationOwner = optimizationComponent;

            // The 140 by 70 body leaves room for a third box row (Simulator) and the right-hand
            // Results box; the smaller layout uses 100 by 40.
            if (IsVopossum)
                m_Size = new SizeF(140f, 70f);
            else
                m_Size = new SizeF(100f, 40f);

        }

        /// <summary>
        /// Set as a side effect of IsTooltipRegion and read by SetupTooltip, so the two must run in
        /// that order for the tooltip text to match the hovered box.
        /// </summary>
        private OpossumTooltipMode _opossumTooltipMode;

        #region IDs
        /// <summary>
        /// Recomputed on each read from the current Pivot, so moving the component moves the body
        /// without touching m_Size.
        /// </summary>
        private RectangleF innerBounds
        {
            get
            {
                return new RectangleF(base.Pivot, m_Size);
            }
        }
        /// <summary>
        /// Every box is 65 by 20 and positioned from the current Bounds, so it follows the
        /// component after each layout. Rows split the height into thirds: with Bounds 140 by 70 at
        /// the origin, V sits at (5, 0), S at (5, 23.3), O at (5, 46.7) and OD at (70, 23.3). A
        /// name not in the switch leaves X and Y at zero.
        /// </summary>
        private RectangleF CreateParamTextBox(string name)
        {
            RectangleF rec = new RectangleF
            {
                Width = 65,
                Height = 20
            };
            switch (name)
            {
                case "V":
                    rec.X = Bounds.Left + 5;
                    rec.Y = Bounds.Top;
                    break;
                case "S":
                    rec.X = Bounds.Left + 5;
                    rec.Y = Bounds.Top + (Bounds.Bottom - Bounds.Top) / 3;
                    break;
                case "O":
                    rec.X = Bounds.Left + 5;
                    // The O row moves to the bottom third only when the Simulator row exists;
                    // otherwise it sits at half height, e.g. Y = Top + 20 for a 40-high body.
                    if (IsVopossum)
                    {
                        rec.Y = Bounds.Top + (Bounds.Bottom - Bounds.Top) * 2 / 3;
                    }
                    else
                    {
                        rec.Y = Bounds.Top + (Bounds.Bottom - Bounds.Top) / 2;
                    }
                    break;
                case "OD":
                    // Right-aligned with a 5 unit margin, so X = Right - 65 - 5.
                    rec.X = Bounds.Right - rec.Width - 5;
                    rec.Y = Bounds.Top + (Bounds.Bottom - Bounds.Top) / 3;
                    break;
            }
            return rec;
        }
        /// <summary>
        /// Each box is rebuilt on every read, so callers always get positions that match the latest
        /// Bounds.
        /// </summary>
        public RectangleF VariablesBox => CreateParamTextBox("V");
        public RectangleF ObjectiveBox => CreateParamTextBox("O");
        public RectangleF SimulatorBox => CreateParamTextBox("S");
        public RectangleF OutputDataBox => CreateParamTextBox("OD");
        /// <summary>
        /// Hit box for the logo tooltip. Width is Height - 10 and X is Right - Width/2 - 14, so
        /// with Bounds 140 by 70 at the origin it spans X 56 to 116 and Y 5 to 55.
        /// </summary>
        public RectangleF OpossumBox
        {
            get
            {
                // create the Bounding Box of Opossum logo
                return new RectangleF
                {
                    Width = Bounds.Height - 10,
                    Height = 50,
                    Y = Bounds.Top + 5,
                    X = Bounds.Right - Bounds.Width / 2 - 14
                };
            }
        }
        #endregion

        #region interaction points

        /// <summary>
        /// Each side grip sits on the body edge, level with the vertical centre of its box; for
        /// Variables that is (Left, Top + 10).
        /// </summary>
        public PointF VariablesGrip => new PointF(Bounds.Left, VariablesBox.Y + 0.5f * VariablesBox.Height);

        public PointF SimulatorGrip => new PointF(Bounds.Left, SimulatorBox.Y + 0.5f * SimulatorBox.Height);

        /// <summary>
        /// The Objective grip lies on the bottom edge under the centre of the Objective box, at X =
        /// Left + 5 + 32.5, so objective wires leave downwards.
        /// </summary>
        public PointF ObjectiveGrip { get => new PointF(ObjectiveBox.Left + (ObjectiveBox.Width / 2), Bounds.Bottom); }

        /// <summary>
        /// The Results grip lies on the right edge, level with the centre of the Results box.
        /// </summary>
        public PointF OutputDataGrip { get => new PointF(Bounds.Right, OutputDataBox.Y + 0.5f * OutputDataBox.Height); }

        #endregion

        #region colors and brushes
        /// <summary>
        /// Every pen and brush below is static and created on first access, so all instances of
        /// these attributes share one object per colour and style.
        /// </summary>
        private static Brush _variablesBoxFillBrush;
        public static Brush VariablesBoxFill
        {
            get
            {
                if (_variablesBoxFillBrush == null)
                {
                    // Alpha 100 of 255 lets the outlined object show through the fill.
                    _variablesBoxFillBrush = new SolidBrush(Color.FromArgb(100, Color.MediumVioletRed));
                }
                return _variablesBoxFillBrush;
            }
        }
        private static Pen _variablesBoxEdgePen;
        public  static Pen VariablesBoxEdge
        {
            get
            {
                if (_variablesBoxEdgePen == null)
                {
                    _variablesBoxEdgePen = new Pen(Color.MediumVioletRed);
                }
                return _variablesBoxEdgePen;
            }
        }
        private static Pen _variablesWireThickPen;
        public static Pen VariablesWireThick
        {
            get
            {
                if (_variablesWireThickPen == null)
                {
                    // Thick pens are used while the component is selected and end in the WireArrow
                    // cap at the linked object.
                    _variablesWireThickPen = new Pen(Color.MediumVioletRed, 3f)
                    {
                        StartCap = LineCap.Round,
                        CustomEndCap = WireArrow()
                    };
                }
                return _variablesWireThickPen;
            }
        }
        private static Pen _variablesWireThinPen;
        public static Pen VariablesWireThin
        {
            get
            {
                if (_variablesWireThinPen == null)
                {
                    // Thin pens at alpha 40 draw the faint wires shown while the component is not
                    // selected; this one is 1 unit wide, the other thin pens 2.
                    _variablesWireThinPen = new Pen(Color.FromArgb(40, Color.MediumVioletRed), 1f)
                    {
                        StartCap = LineCap.Round,
                        EndCap = LineCap.RoundAnchor
                    };
                }
                return _variablesWireThinPen;
            }
        }

        private static Brush _objectiveBoxFillBrush;
        public static Brush ObjectiveBoxFill
        {
            get
            {
                if (_objectiveBoxFillBrush == null)
                {
                    _objectiveBoxFillBrush = new SolidBrush(Color.FromArgb(100, Color.Green));
                }
                return _objectiveBoxFillBrush;
            }
        }

        private static Pen _objectiveBoxEdgePen;
        public static Pen ObjectiveBoxEdge
        {
            get
            {
                if (_objectiveBoxEdgePen == null)
                {
                    _objectiveBoxEdgePen = new Pen(Color.Green);
                }
                return _objectiveBoxEdgePen;
            }
        }

        private static Pen _objectiveWireThickPen;
        public static Pen ObjectiveWireThick
        {
            get
            {
                if (_objectiveWireThickPen == null)
                {
                    _objectiveWireThickPen = new Pen(Color.Green, 3f)
                    {
                        StartCap = LineCap.Round,
                        CustomEndCap = WireArrow()
                    };
                }
                return _objectiveWireThickPen;
            }
        }
        private static Pen _objectiveWireThinPen;
        public static Pen ObjectiveWireThin
        {
            get
            {
                if (_objectiveWireThinPen == null)
                {
                    _objectiveWireThinPen = new Pen(Color.FromArgb(40, Color.Green), 2f)
                    {
                        StartCap = LineCap.Round,
                        EndCap = LineCap.RoundAnchor
                    };
                }
                return _objectiveWireThinPen;
            }
        }

        private static Brush _simulatorBoxFillBrush;
        public static Brush SimulatorBoxFill
        {
            get
            {
                if (_simulatorBoxFillBrush == null)
                {
                    _simulatorBoxFillBrush = new SolidBrush(Color.FromArgb(100, Color.White));
                }
                return _simulatorBoxFillBrush;
            }
        }
        private static Pen _simulatorBoxEdgePen;
        public static Pen SimulatorBoxEdge
        {
            get
            {
                if (_simulatorBoxEdgePen == null)
                {
                    _simulatorBoxEdgePen = new Pen(Color.White);
                }
                return _simulatorBoxEdgePen;
            }
        }

        private static Pen _simulatorWireThickPen;
        public static Pen SimulatorWireThick
        {
            get
            {
                if (_simulatorWireThickPen == null)
                {
                    _simulatorWireThickPen = new Pen(Color.White, 3f)
                    {
                        StartCap = LineCap.Round,
                        CustomEndCap = WireArrow()
                    };
                }
                return _simulatorWireThickPen;
            }
        }
        private static Pen _simulatorWireThinPen;
        public static Pen SimulatorWireThin
        {
            get
            {
                if (_simulatorWireThinPen == null)
                {
                    _simulatorWireThinPen = new Pen(Color.FromArgb(40, Color.White), 2f)
                    {
                        StartCap = LineCap.Round,
                        EndCap = LineCap.RoundAnchor
                    };
                }
                return _simulatorWireThinPen;
            }
        }

        private static Brush _outputBoxFillBrush;
        public static Brush OutputBoxFill
        {
            get
            {
                if (_outputBoxFillBrush == null)
                {
                    _outputBoxFillBrush = new SolidBrush(Color.FromArgb(100, Color.Black));
                }
                return _outputBoxFillBrush;
            }
        }
        private static Pen _outputBoxEdgePen;
        public static Pen OutputBoxEdge
        {
            get
            {
                if (_outputBoxEdgePen == null)
                {
                    _outputBoxEdgePen = new Pen(Color.Black);
                }
                return _outputBoxEdgePen;
            }
        }

        private static Pen _outputWireThickPen;
        public static Pen OutputWireThick
        {
            get
            {
                if (_outputWireThickPen == null)
                {
                    // Unlike the other thick pens, the results pen has no arrow cap.
                    _outputWireThickPen = new Pen(Color.Black, 3f)
                    {
                        StartCap = LineCap.Round
                    };
                }
                return _outputWireThickPen;
            }
        }
        private static Pen _outputWireThinPen;
        public static Pen OutputWireThin
        {
            get
            {
                if (_outputWireThinPen == null)
                {
                    _outputWireThinPen = new Pen(Color.FromArgb(40, Color.Black), 2f)
                    {
                        StartCap = LineCap.Round,
                        EndCap = LineCap.RoundAnchor
                    };
                }
                return _outputWireThinPen;
            }
        }

        #endregion

        #region rendering

        /// <summary>
        /// The lookup includes nested objects, so a parameter owned by a component is found as well
        /// as a floating one; an id that no longer resolves draws nothing. While this component is
        /// selected, the target rectangle grows by 5 on every side, so wires end just outside the
        /// target.
        /// </summary>
        private void RenderObjectiveWire(Graphics g, GH_Document doc, Guid id, PointF grip, Pen edge)
        {
            IGH_DocumentObject documentObject = doc.FindObject(id, onlyTopLevelObjects: false);
            if (documentObject is null)
            {
                return;
            }
            Rectangle bounds = GH_Convert.ToRectangle(documentObject.Attributes.Bounds);
            if (base.Selected)
                bounds.Inflate(5, 5);
            GraphicsPath path;
            
            // A floating parameter gets a wire that enters at its top centre; any other object
            // gets one that enters at the middle of its right edge.
            if (documentObject.Attributes is GH_FloatingParamAttributes)
            {
                path = ObjectiveWirePathTop(grip, bounds);
            }
            else
            {
                path = ObjectiveWirePath(grip, bounds);
            }
            g.DrawPath(edge, path);
            // The path is a new GDI+ object for each wire on each paint and is disposed right
            // after drawing.
            path.Dispose();
           

        }

        /// Creates the K2 series of paths between anchor and the target location
        /// for Optimization Objective/Constraints to parameter input
        public static GraphicsPath ObjectiveWirePathTop(PointF anchor, RectangleF target)
        {
            // Find the closest point on the threshold rectangle
            PointF closest = new PointF(target.Left + (target.Width / 2), target.Top);

            // find the distance to that point
            float dist = GH_GraphicsUtil.Distance(anchor, closest);
            // The 5 unit floor keeps the control points away from the ends when grip and target
            // nearly touch. Example: anchor (100, 200) and end (100, 300) give dist 100, c1 (100,
            // 250) and c2 (100, 250).
            if (dist < 5f)
                dist = 5f;

            // c1 drops straight below the anchor and c2 rises straight above the end, so the curve
            // leaves the grip downwards and enters the target from above.
            PointF c1 = new PointF(anchor.X, anchor.Y + dist / 2f);

            PointF c2 = new PointF(closest.X, closest.Y - dist / 2f);

            var path = new GraphicsPath();
            path.AddBezier(anchor, c1, c2, closest);
            return path;
        }

        /// <summary>
        /// Same construction as ObjectiveWirePathTop, but the curve ends at the middle of the
        /// target's right edge.
        /// </summary>
        public static GraphicsPath ObjectiveWirePath(PointF anchor, RectangleF target)
        {
            // Find the closest point on the threshold rectangle
            PointF closest = new PointF(target.Right, target.Top + (target.Height / 2));

            // find the distance to that point
            float dist = GH_GraphicsUtil.Distance(anchor, closest);
            if (dist < 5f)
                dist = 5f;

            PointF c1 = new PointF(anchor.X, anchor.Y + dist / 2f);

            // c2 lies to the right of the end point, so the wire enters the right edge
            // horizontally. Example: anchor (0, 0) and end (-80, -60) give dist 100, c1 (0, 50)
            // and c2 (-30, -60).
            PointF c2 = new PointF(closest.X + dist / 2f, closest.Y);

            var path = new GraphicsPath();
            path.AddBezier(anchor, c1, c2, closest);
            return path;

        }

        /// <summary>
        /// Only top-level objects are searched here; an id that doesn't resolve is skipped.
        /// </summary>
        private void RenderVariablesWire(Graphics graphics, GH_Document doc, Guid id, PointF grip, Pen edge)
        {
            IGH_DocumentObject documentObject = doc.FindObject(id, onlyTopLevelObjects: true);
            if (documentObject is null)
            {
                return;
            }
            Rectangle bounds = GH_Convert.ToRectangle(documentObject.Attributes.Bounds);
            
            if (base.Selected)
            {
                bounds.Inflate(5, 5);
            }

            GraphicsPath path = VariablesWirePath(grip, bounds);
            graphics.DrawPath(edge, path);
            path.Dispose();
        }

        /// <summary>
        /// Creates a Bezier path between the <paramref name="anchor"/> and
        /// the closest point on the <paramref name="target"/> rectangle.
        /// </summary>
        public static GraphicsPath VariablesWirePath(PointF anchor, RectangleF target)
        {
            // Find the closest point on the threshold rectangle
            PointF closest = GH_GraphicsUtil.BoxClosestPoint(anchor, target);

            // find the distance to that point
            float dist = GH_GraphicsUtil.Distance(anchor, closest);

            // The first control point sits half the distance to the left of the anchor, so the
            // wire leaves the left grip heading left. The second equals the end point, so the
            // curve runs into the target without a second bend. No minimum distance is applied, so
            // with dist 0 all four points coincide.
            var r = new GraphicsPath();
            r.AddBezier(anchor, // the end of Variables sliders
                new PointF(anchor.X - 0.5f * dist, anchor.Y), //the xy to the left of end of Variables 
                new PointF(closest.X, closest.Y), // target closest = same as target end 
                closest);
            return r;
        }

        private void RenderSimulatorWire(Graphics graphics, GH_Document doc, Guid id, PointF grip, Pen edge)
        {
            // The id is found among nested objects and then replaced by its parent's document
            // object, so the wire ends at the component that owns the linked item rather than at
            // the item itself.
            IGH_DocumentObject documentObject = doc.FindObject(id, false);
            if (documentObject is null)
            {
                return;
            }
            
            documentObject = documentObject.Attributes.Parent.DocObject;

            Rectangle bounds = GH_Convert.ToRectangle(documentObject.Attributes.Bounds);
            if (base.Selected)
            {
                bounds.Inflate(5, 5);
            }

            GraphicsPath path = SimulatorWirePath(grip, bounds);
            graphics.DrawPath(edge, path);
            path.Dispose();
        }

        /// Creates the K2 series of paths between anchor and the target location
        /// for Simulation Output to parameter input
        public static GraphicsPath SimulatorWirePath(PointF anchor, RectangleF target)
        {
            // Find the closest point on the threshold rectangle
            var closest = new PointF((target.Left + target.Right) / 2, target.Top);
            // find the distance to that point
            float dist = GH_GraphicsUtil.Distance(anchor, closest);

            // The curve leaves the grip leftwards and drops onto the top centre of the target.
            // Example: anchor (0, 0) and end (-60, -80) give dist 100 and control points (-50, 0)
            // and (-60, -130).
            var r = new GraphicsPath();
            r.AddBezier(anchor, // the end of sol sliders
                new PointF(anchor.X - 0.5f * dist, anchor.Y), //the xy to the left of end of sol
                new PointF(closest.X, closest.Y - 0.5f * dist), // to the target closest (center x, top y) 
                closest); //closest is the top center of the target
            return r;
        }

        /// <summary>
        /// Draws from a grip to the middle of the target's left edge, with the same nested lookup
        /// and the same growth on selection as the objective wire.
        /// </summary>
        private void RenderOutputWire(Graphics g, GH_Document doc, Guid id, PointF grip, Pen edge)
        {
            IGH_DocumentObject documentObject = doc.FindObject(id, onlyTopLevelObjects: false);
            if (documentObject is null)
            {
                return;
            }
            Rectangle bounds = GH_Convert.ToRectangle(documentObject.Attributes.Bounds);
            if (base.Selected)
                bounds.Inflate(5, 5);
            GraphicsPath path = OutputWirePath(grip, bounds);
            g.DrawPath(edge, path);
            path.Dispose();
        }

        /// Creates the K2 series of paths between anchor and the target location
        /// for Simulation Output to parameter input
        public static GraphicsPath OutputWirePath(PointF anchor, RectangleF target)
        {
            // Find the closest point on the threshold rectangle
            var closest = new PointF(target.X, (target.Top + target.Bottom) / 2);

            // Only the vertical gap sets the bulge, floored at 5, so a target level with the grip
            // still gets a short horizontal S. Example: anchor (0, 0) and end (200, 30) give dist
            // 30 and control points (15, 0) and (185, 30).
            var dist = Math.Abs(anchor.Y - closest.Y);
            if (dist < 5) dist = 5;

            var r = new GraphicsPath();
            r.AddBezier(anchor, // the end of sol sliders
                new PointF(anchor.X + dist / 2f, anchor.Y), //the xy to the right of end of sol
                new PointF(closest.X - dist / 2f, closest.Y), // to the left of src centre
                closest); //closest is the centerleft of the src
            return r;
        }

        #region layout methods
        /// <summary>
        /// Order matters: the inner body is fixed first, then the input and output parameters are
        /// placed around it, and only then are the outer Bounds computed from both. Every box and
        /// grip property reads Bounds, so their positions follow this layout.
        /// </summary>
        protected override void Layout()
        {
            //perform default layout
            m_innerBounds = innerBounds;
            LayoutInputParams(Owner, m_innerBounds);
            LayoutOutputParams(Owner, m_innerBounds);
            Bounds = LayoutBounds(Owner, m_innerBounds);
        }
        /// <summary>
        /// Grows Bounds to cover every input and output parameter and then adds 2 units on each
        /// side; it starts from the current Bounds, so those must already be set.
        /// </summary>
        protected void LayoutExtents()
        {
            foreach (IGH_Param input in Owner.Params.Input)
            {
                Bounds = RectangleF.Union(Bounds, input.Attributes.Bounds);
            }
            foreach (IGH_Param output in Owner.Params.Output)
            {
                Bounds = RectangleF.Union(Bounds, output.Attributes.Bounds);
            }
            Bounds = RectangleF.Inflate(Bounds, 2f, 2f);
        }
        /// <summary>
        /// Besides the base reset, any cached capsule is disposed so it does not outlive the layout
        /// it was built for.
        /// </summary>
        public override void ExpireLayout()
        {
            base.ExpireLayout();
            if (m_capsule != null)
            {
                m_capsule.Dispose();
                m_capsule = null;
            }
        }

        #endregion
        /// <summary>
        /// Builds an open V of two strokes from (-2, -2) through the tip (0, 0) to (2, -2) and uses
        /// it as a stroke-only end cap, with flat caps on the V's own strokes. Each call returns a
        /// new cap, which the thick pens keep.
        /// </summary>
        public static CustomLineCap WireArrow()
        {
            float size = 2;

            var hPath = new GraphicsPath();

            var p = new PointF[3];

            p[0] = new PointF(-1 * size, -1 * size);
            p[1] = new PointF(0, 0);
            p[2] = new PointF(1 * size, -1 * size);

            hPath.AddLines(p);
            var cap = new CustomLineCap(null, hPath, LineCap.ArrowAnchor);
            cap.SetStrokeCaps(LineCap.Flat, LineCap.Flat);
            hPath.Dispose();

            return cap;
        }

        /// <summary>
        /// main rendering loop corresponding to grasshopper's GH_ComponentAttributes.cs
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="graphics"></param>
        /// <param name="channel"></param>
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            // Grasshopper calls Render once per channel, so each case draws only its layer: link
            // outlines on the first channel, under the wires and objects drawn later, then wires,
            // then the body. Overlay draws nothing, and any other channel falls back to the base.
            switch (channel)
            {
                case GH_CanvasChannel.First:
                    // Outlines around linked objects appear only while the component is selected.
                    if (base.Selected)
                    {
                        RenderRemoteBoxes(graphics);
                    }
                    break;
                case GH_CanvasChannel.Wires:

                    RenderWires(graphics);
                    if (IsVopossum)
                    {
                        // In the larger layout, the first output parameter's own wires are drawn
                        // here too; this needs at least one output parameter.
                        base.Owner.Params.Output[0].Attributes.RenderToCanvas(canvas, channel);
                    }

                    break;
                case GH_CanvasChannel.Objects:
                    // A new capsule is built from the current Bounds on each paint and disposed at
                    // the end of this case.
                    GH_Capsule capsule = GH_Capsule.CreateCapsule(base.Bounds, GH_Palette.Blue, 3, 6);
                    // Top and bottom edges are jagged only in the smaller layout.
                    capsule.SetJaggedEdges(leftRight: false, topBottom: !IsVopossum);

                    capsule.Font = GH_FontServer.Large;
                    capsule.TextOrientation = GH_Orientation.horizontal_center;

                    // The Variables grip goes on the left edge at its Y and the Objective grip at
                    // an explicit point on the bottom edge. The larger layout adds the Simulator
                    // grip and an output grip level with the output grip of the first entry in
                    // Owner.Params.
                    capsule.AddInputGrip(VariablesGrip.Y);
                    capsule.AddInputGrip(ObjectiveGrip.X, ObjectiveGrip.Y);
                    if (IsVopossum)
                    {
                        capsule.AddInputGrip(SimulatorGrip.Y);
                        capsule.AddOutputGrip(base.Owner.Params.First().Attributes.OutputGrip.Y);
                    }
                    // High-quality smoothing and the canvas text hint are set before any capsule
                    // or text is drawn.
                    graphics.SmoothingMode = SmoothingMode.HighQuality;
                    canvas.SetSmartTextRenderingHint();

                    // The capsule is rendered twice: first with the selection state only, then
                    // with a style that also reflects Locked and Hidden.
                    capsule.Render(graphics, base.Selected, false, false);

                    StringFormat inputBoxFormat = GH_TextRenderingConstants.NearCenter;
                    StringFormat outputBoxFormat = GH_TextRenderingConstants.FarCenter;

                    GH_PaletteStyle style = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Blue, Selected, Owner.Locked, Owner.Hidden);
                    capsule.Render(graphics, style);

                    // A 32 by 32 logo placed right after the Variables box and centred vertically;
                    // with Bounds 140 by 70 at the origin it covers X 70 to 102 and Y 19 to 51.
                    var rect = new RectangleF
                    {
                        X = Bounds.Left + VariablesBox.Width + 5,
                        Y = Bounds.Top + Bounds.Height / 2 - 32 / 2,
                        Height = 32,
                        Width = 32,
                    };

                    capsule.RenderEngine.RenderIcon(graphics, Resources.opossumNewest_32x32_logo, rect, 0, 0);
                    // Input labels use the NearCenter format and the Results label uses FarCenter,
                    // so it is drawn against the right side of its box.
                    graphics.DrawString("Objective(s)", GH_FontServer.Standard, Brushes.Black, ObjectiveBox, inputBoxFormat);
                    graphics.DrawString("Variables", GH_FontServer.Standard, Brushes.Black, VariablesBox, inputBoxFormat);
                    if (IsVopossum)
                    {
                        graphics.DrawString("Simulator(s)", GH_FontServer.Standard, Brushes.Black, SimulatorBox, inputBoxFormat);
                        graphics.DrawString("Results", GH_FontServer.Standard, Brushes.Black, OutputDataBox, outputBoxFormat);
                    }


                    // this part displays the red 'X' overlay if component is obsolete
                    if (base.Owner.Obsolete && CentralSettings.CanvasObsoleteTags && canvas.DrawingMode == GH_CanvasMode.Control)
                    {
                        GH_GraphicsUtil.RenderObjectOverlay(graphics, base.Owner, Bounds);
                    }

                    capsule.Dispose();
                    break;
                case GH_CanvasChannel.Overlay:
                    break;
                default:
                    base.Render(canvas, graphics, channel);
                    break;
            }
        }

        // this part draws the Objective, Variable and Simulator outlines when the Optimizer component is SELECTED
        private void RenderRemoteBoxes(Graphics graphics)
        {
            // Without a document no id can be resolved, so nothing is drawn.
            var doc = base.Owner.OnPingDocument();
            if (doc is null)
            {
                return;
            }
            // Objective and variable ids are looked up as top-level objects. Simulator ids go
            // through the nested lookup in RenderSimulatorRemoteBox, and only in the larger
            // layout.
            foreach (Guid id in  optimizationOwner.ObjectiveGuids)
            {
                RenderRemoteBox(graphics, doc, id, ObjectiveBoxFill, ObjectiveBoxEdge);
            }
            foreach (Guid id in optimizationOwner.VariableGuids)
            {
                RenderRemoteBox(graphics, doc, id, VariablesBoxFill, VariablesBoxEdge);
            }
            if (IsVopossum)
            {
                foreach (Guid id in optimizationOwner.SimulatorGuids)
                {
                    RenderSimulatorRemoteBox(graphics, doc, id, SimulatorBoxFill, SimulatorBoxEdge);
                }
            }
        }
        /// <summary>
        /// Fills and then outlines the linked object's bounds grown by 3 on each side; an id
        /// missing from the top level of the document draws nothing.
        /// </summary>
        private void RenderRemoteBox(Graphics graphics, GH_Document doc, Guid id, Brush fill, Pen edge)
        {
            IGH_DocumentObject documentObject = doc.FindObject(id, onlyTopLevelObjects: true);
            if (documentObject is null)
            {
                return;
            }
            Rectangle bounds = GH_Convert.ToRectangle(documentObject.Attributes.Bounds);
            bounds.Inflate(3, 3);
            graphics.FillRectangle(fill, bounds);
            graphics.DrawRectangle(edge, bounds);
        }

        private void RenderSimulatorRemoteBox(Graphics graphics, GH_Document doc, Guid id, Brush fill, Pen edge)
        {
            IGH_DocumentObject documentObject = doc.FindObject(id, false);
            if (documentObject is null)
            {
                return;
            }

            // The found object is swapped for its parent's document object, so the box outlines
            // the owning component.
            documentObject = documentObject.Attributes.Parent.DocObject;
            Rectangle bounds = GH_Convert.ToRectangle(documentObject.Attributes.Bounds);
            bounds.Inflate(3, 3);
            graphics.FillRectangle(fill, bounds);
            graphics.DrawRectangle(edge, bounds);
        }

        /// <summary>
        /// Wire pens follow selection: thick arrowed pens while selected, faint thin pens
        /// otherwise. Each id is looked up again on every paint.
        /// </summary>
        private void RenderWires(Graphics graphics)
        {
            var doc = base.Owner.OnPingDocument();
            if (doc is null)
            {
                return;
            }
            foreach (Guid id in optimizationOwner.ObjectiveGuids)
            {
                RenderObjectiveWire(graphics, doc, id, ObjectiveGrip, (Selected ? ObjectiveWireThick : ObjectiveWireThin));
            }

            foreach (Guid id in optimizationOwner.VariableGuids)
            {
                RenderVariablesWire(graphics, doc, id, VariablesGrip, (Selected ? VariablesWireThick : VariablesWireThin));
            }

            if (IsVopossum)
            {
                foreach (Guid id in optimizationOwner.SimulatorGuids)
                {
                    RenderSimulatorWire(graphics, doc, id, SimulatorGrip, (Selected ? SimulatorWireThick : SimulatorWireThin));
                }
            }
            
        }

        #endregion

        #region RespondToMouse Input

        /// <summary>
        /// Distance in canvas units within which a point counts as touching a grip; used by
        /// IsParamRegion and IsGripWithinReach.
        /// </summary>
        private const double PICK_RADIUS = 12f;
        /// <summary>
        /// Extends the pick area beyond Bounds to a 12 unit circle around each input grip, so a
        /// click just outside the body on a grip still reaches this object.
        /// </summary>
        public override bool IsPickRegion(PointF point)
        {
            if (Bounds.Contains(point))
            {
                return true;
            }


            if (IsParamRegion(point))
            {
                return true;
            }

            return false;
        }

        public bool IsParamRegion(PointF point)
        {
            // Only input grips are listed; in the larger layout the Simulator grip is inserted
            // between the other two. Order does not change the result, since any hit returns true.
            var Grips = new List<PointF>
            {
                VariablesGrip,
                ObjectiveGrip
            };

            if (IsVopossum)
            {
                Grips.Insert(1,SimulatorGrip);
            }

            foreach(var grip in Grips)
                if (GH_GraphicsUtil.Distance(point, grip) <= PICK_RADIUS)
                    return true;
            return false;
        }


        /// <summary>
        /// if the component box or its params get double clicked, show the license window or the optimization window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e) // will show license and component windows
        {
            // Sets invariant culture on the current thread; it stays in effect for all later work
            // on that thread, not just for this handler.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            // An empty stored email first triggers Settings.Default.Upgrade, and both values are
            // read after it.
            if (string.IsNullOrWhiteSpace(Opossum2_0_Proto_A.Properties.Settings.Default.user_email))
            {
                Opossum2_0_Proto_A.Properties.Settings.Default.Upgrade();
            }
            var email = Opossum2_0_Proto_A.Properties.Settings.Default.user_email;
            var key = Opossum2_0_Proto_A.Properties.Settings.Default.user_key;
            // A blank email or key opens the license window; otherwise KeyEncryption.CheckKey
            // decides between the optimization window and the license window.
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(key))
            {
                optimizationOwner.ShowLicenseWindow();
            }
            else if (KeyEncryption.CheckKey(email, key))
            {
                optimizationOwner.ShowOptimizationWindow();
            }
            else
            {
                optimizationOwner.ShowLicenseWindow();
            }
            // Always Handled, so the base double-click behaviour never runs on this component.
            return GH_ObjectResponse.Handled;         
        }

        /// <summary>
        /// The test is inclusive: a cursor exactly 12 units from the grip counts as within reach.
        /// </summary>
        private static bool IsGripWithinReach(PointF grip, PointF cursor, double radius = PICK_RADIUS)
        => GH_GraphicsUtil.Distance(cursor, grip) <= radius;

        /// <summary>
        /// right-click will trigger the dropdown menus, left-click ontop of input circles triggers input setter mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            // check the left button 
            if (e.Button == MouseButtons.Left)
            {
                // try start a linking operation 
                if (IsGripWithinReach(VariablesGrip, e.CanvasLocation))
                {
                    // Starting a linker hands the drag to the canvas's active interaction. The
                    // first grip in reach wins, checked in the order Variables, Objective,
                    // Simulator, Results.
                    sender.ActiveInteraction = new VariablesLinker(sender, e, optimizationOwner);
                    return GH_ObjectResponse.Handled;
                }
                if (IsGripWithinReach(ObjectiveGrip, e.CanvasLocation))
                {
                    sender.ActiveInteraction = new ObjectiveLinker(sender, e, optimizationOwner);
                    return GH_ObjectResponse.Handled;
                }
                // The Simulator and Results grips respond only in the larger layout.
                if (IsGripWithinReach(SimulatorGrip, e.CanvasLocation) && IsVopossum)
                {
                    sender.ActiveInteraction = new SimulatorLinker(sender, e, optimizationOwner);
                    return GH_ObjectResponse.Handled;
                }
                if (IsGripWithinReach(OutputDataGrip, e.CanvasLocation) && IsVopossum)
                {
                    // A press on the Results grip is consumed without starting anything, so it
                    // never reaches the base handler.
                    return GH_ObjectResponse.Handled;
                }
            }
            // check the right button and if in certain areas -> show contextual menu
            if (e.Button == MouseButtons.Right)
            {
                // Hit tests use canvas coordinates, while the menu is placed at the control
                // location so that it opens under the cursor.
                if (VariablesBox.Contains(e.CanvasLocation))
                {
                    ShowVariablesMenu(e.ControlLocation);
                    return GH_ObjectResponse.Handled;
                }
                if (ObjectiveBox.Contains(e.CanvasLocation))
                {
                    ShowObjectivesMenu(e.ControlLocation);
                    return GH_ObjectResponse.Handled;
                }
                if (SimulatorBox.Contains(e.CanvasLocation))
                {
                    ShowSimulatorsMenu(e.ControlLocation);
                    return GH_ObjectResponse.Handled;                
                }
            }
            // Anything not handled above, including other buttons, goes to the base handler.
            return base.RespondToMouseDown(sender, e);
        }
        /// <summary>
        /// True from the moment a link menu is shown until its Closing handler runs.
        /// </summary>
        private bool _dropDownMenuShown;
        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            // While a link menu is up, the right-button release is consumed here instead of
            // reaching the base handler.
            if (_dropDownMenuShown && e.Button == MouseButtons.Right)
                return GH_ObjectResponse.Handled;
            return base.RespondToMouseUp(sender, e);
        }
        /// <summary>
        /// Mostly representative overlay over variables, simulators, objective inputs 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            // Over an input grip, the cursor reflects the held modifiers. The match is exact, so a
            // combination such as Alt+Shift falls to the default new-wire cursor.
            if (IsParamRegion(e.CanvasLocation))
            {
                switch (Control.ModifierKeys)
                {
                    case Keys.Shift | Keys.Control:
                        Instances.CursorServer.AttachCursor(sender, "GH_Rewire");
                        break;
                    case Keys.Control:
                        Instances.CursorServer.AttachCursor(sender, "GH_RemoveWire");
                        break;
                    case Keys.Shift:
                        Instances.CursorServer.AttachCursor(sender, "GH_AddWire");
                        break;
                    default:
                        Instances.CursorServer.AttachCursor(sender, "GH_NewWire");
                        break;
                }
                // Returns Handled here instead of passing the move to the base handler.
                return GH_ObjectResponse.Handled;
            }
            return base.RespondToMouseMove(sender, e);
        }
        #endregion

        #region tooltip 
        /// <summary>
        /// Basic tooltips for Variables, Simulators, Objective parameters - just to surface the existing info
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool IsTooltipRegion(PointF point)
        {
            // The checks run in this order and the first hit sets the mode, so where boxes overlap
            // the earlier one wins. The Simulator and Results boxes count only in the larger
            // layout.
            if (VariablesBox.Contains(point))
            {
                _opossumTooltipMode = OpossumTooltipMode.InputVariables;
                return true;
            }
            if (SimulatorBox.Contains(point) && IsVopossum)
            {
                _opossumTooltipMode = OpossumTooltipMode.Simulator;

                return true;

            }
            if (ObjectiveBox.Contains(point))
            {
                _opossumTooltipMode = OpossumTooltipMode.Objective;


                return true;
            }

            if (OutputDataBox.Contains(point) && IsVopossum)
            {
                _opossumTooltipMode = OpossumTooltipMode.Output;


                return true;
            }

            // The logo box is tested last, after all four input and output boxes.
            if (OpossumBox.Contains(point))
            {
                _opossumTooltipMode = OpossumTooltipMode.OpossumComponent;


                return true;
            }

            // The mode is reset before falling back, so a mode left from an earlier hover can't
            // fill this tooltip.
            _opossumTooltipMode = OpossumTooltipMode.None;
            return base.IsTooltipRegion(point);
        }
        /// <summary>
        /// All tooltips w/ text from Resources depending on a mode
        /// </summary>
        /// <param name="canvasPoint"></param>
        /// <param name="e"></param>
        public override void SetupTooltip(PointF canvasPoint, GH_TooltipDisplayEventArgs e)
        {
            // Texts come from resources according to the mode that IsTooltipRegion stored; None
            // and unknown modes leave the args unchanged.
            switch (_opossumTooltipMode)
            {
                case OpossumTooltipMode.None:
                    break;
                case OpossumTooltipMode.InputVariables:
                    e.Title = Resources.OpossumAttribs_TooltipVariableTitle;
                    e.Text = Resources.OpossumAttribs_TooltipVariableHelptext;
                    e.Description = Resources.OpossumAttribs_TooltipVariableLongHelptext;
                    break;
                case OpossumTooltipMode.Simulator:
                    e.Title = Resources.OpossumAttribs_TooltipSimulatorTitle;
                    e.Text = Resources.OpossumAttribs_TooltipSimulatorHelptext;
                    e.Description = Resources.OpossumAttribs_TooltipSimulatorLongHelptext;
                    break;
                case OpossumTooltipMode.Objective:
                    e.Title = Resources.OpossumAttribs_TooltipObjectiveTitle;
                    e.Text = Resources.OpossumAttribs_TooltipObjectiveHelptext;
                    e.Description = Resources.OpossumAttribs_TooltipObjectiveLongHelptext;
                    break;
                case OpossumTooltipMode.Output:
                    e.Title = Resources.OpossumAttribs_TooltipOutputTitle;
                    e.Text = Resources.OpossumAttribs_TooltipOutputHelptext;
                    e.Description = Resources.OpossumAttribs_TooltipOutputLongHelptext;
                    break;
                case OpossumTooltipMode.OpossumComponent:
                    // The component mode is the only one that sets an icon, and it clears
                    // Description.
                    e.Icon = Resources.opossumNewest_24x24_logo;
                    e.Title = Resources.OpossumAttribs_TooltipOpossumTitle;
                    e.Text = Resources.OpossumAttribs_TooltipOpossumHelptext;
                    e.Description = string.Empty;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Menus
        /// <summary>
        /// A new menu object is built on each right-click, so its enabled states and item list
        /// reflect the document at that moment.
        /// </summary>
        private void ShowSimulatorsMenu(Point pt)
        {
            var menu = new SimulatorsMenu(this);
            menu.Show(pt);
        }

        private void ShowObjectivesMenu(Point pt)
        {
            var menu = new ObjectivesMenu(this);
            menu.Show(pt);
        }

        private void ShowVariablesMenu(Point pt)
        {
            var menu = new VariablesMenu(this);
            menu.Show(pt);
        }

        /// <summary>
        /// Holds one context menu's setup: which of the five items show, their texts, the undo
        /// labels, the id list to edit and the predicates an object must pass to be added.
        /// Subclasses fill these in their constructors, and Show then builds the menu from them.
        /// </summary>
        private abstract class InputMenu
        {
            protected OptComponentAttributes componentAttributes;
            /// <summary>
            /// A predicate over one document object; AddLinks requires every predicate in the list
            /// to return true.
            /// </summary>
            public delegate bool SelectionCriterion(IGH_DocumentObject docobj);

            public InputMenu(OptComponentAttributes _componentAttributes)
            {
                componentAttributes = _componentAttributes;
                SelectionCriteria = new List<SelectionCriterion>();
                InputGuids = new List<Guid>();
                // Index i of these flags matches index i of strMenuTexts: 0 add all, 1 add
                // selected, 2 remove one, 3 remove all, 4 remove selected. Add-all starts hidden,
                // and a subclass must turn it on.
                flag_ShowMenuItems = new List<bool>() { false, true, true, true, true };
                strMenuTexts = new List<string>() {
                    Resources.OpossumAttribs_ToolStripGenericMenuItem1_Text,// = "Add ALL links to ";
                    Resources.OpossumAttribs_ToolStripGenericMenuItem2_Text,// = "Add SELECTED links to ";
                    Resources.OpossumAttribs_ToolStripGenericMenuItem3_Text,// = "REMOVE a link from ";
                    Resources.OpossumAttribs_ToolStripGenericMenuItem4_Text,// = "Remove ALL links from ";
                    Resources.OpossumAttribs_ToolStripGenericMenuItem5_Text// = "Remove SELECTED links from ";
                };
            }

            /// <summary>
            /// Undo labels recorded before links are added or removed.
            /// </summary>
            public string strSetInput;
            public string strRemoveInput;
            /// <summary>
            /// Subclasses replace this with the owner's matching id list, which every add and
            /// remove acts on.
            /// </summary>
            public List<Guid> InputGuids;
            public List<bool> flag_ShowMenuItems;
            public List<string> strMenuTexts;
            /// <summary>
            /// Empty by default, so a subclass that adds no predicate accepts objects of any type.
            /// </summary>
            public List<SelectionCriterion> SelectionCriteria;

            protected virtual void MenuAddSelectedLinks(object sender, EventArgs e)
            {
                AddLinks(selectedOnly: true);
            }
            /// <summary>
            /// Often overridden by the child classes
            /// </summary>
            protected virtual bool MenuAddSelectedLinksEnabled()
            {
                // Enabled if any object in the document is selected, whatever its type; without a
                // document it is disabled.
                GH_Document doc = componentAttributes.Owner.OnPingDocument();
                if (doc is null)
                    return false;
                foreach (var obj in doc.Objects) // iterate over all objects
                    if (selectedOnlyCriterion(obj)) // check the selection criterion
                        return true;
                return false;

            }

            protected virtual void MenuAddAllLinks(object sender, EventArgs e)
            {
                AddLinks(selectedOnly: false);
            }

            /// <summary>
            /// Add-all stays disabled unless a subclass overrides this.
            /// </summary>
            protected virtual bool MenuAddAllLinksEnabled()
            {
                return false;
            }

            protected virtual void MenuRemoveLinkMouseEnter(object sender, EventArgs e)
            {
                // The item's Tag holds the linked id stored by Show; the repaint lets
                // MenuCanvasPostPaintEventHandler draw the outline.
                componentAttributes._highlightedItem = (Guid)((ToolStripItem)sender).Tag;
                Instances.InvalidateCanvas();
            }

            protected virtual void MenuRemoveLinkMouseLeave(object sender, EventArgs e)
            {
                componentAttributes._highlightedItem = Guid.Empty;

                Instances.InvalidateCanvas();
            }

            protected virtual void MenuRemoveLink(object sender, EventArgs e)
            {
                // Only menu items carry the id in their Tag; any other sender is ignored.
                ToolStripMenuItem toolStripMenuItem = sender as ToolStripMenuItem;
                if (toolStripMenuItem is null)
                {
                    return;
                }
                // Undo is recorded before the list changes, then the layout is expired and the
                // canvas redrawn so that wires and outlines update.
                componentAttributes.Owner.RecordUndoEvent(strRemoveInput);
                InputGuids.Remove((Guid)toolStripMenuItem.Tag);
                componentAttributes.ExpireLayout();
                Instances.InvalidateCanvas();
            }

            protected virtual void MenuRemoveAllLinks(object sender, EventArgs e)
            {
                componentAttributes.Owner.RecordUndoEvent(strRemoveInput);
                // Removes every link of this kind in a single undo step.
                InputGuids.Clear();
                componentAttributes.ExpireLayout();
                Instances.InvalidateCanvas();
            }
            /// <summary>
            /// removes the selected document objects from the list of input guids
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            protected virtual void MenuRemoveSelectedLinks(object sender, EventArgs e)
            {
                GH_Document doc = componentAttributes.Owner.OnPingDocument();
                if (doc is null)
                {
                    return;
                }
                // Undo is recorded once, even if no selected object is linked. The loop walks
                // doc.Objects, not InputGuids, so removing ids during it is allowed; only
                // top-level objects are visited, so selecting a nested object doesn't match its
                // id.
                componentAttributes.Owner.RecordUndoEvent(strRemoveInput);
                foreach (IGH_DocumentObject docObject in doc.Objects)
                {
                    if (docObject.Attributes.Selected && InputGuids.Contains(docObject.InstanceGuid))
                    {
                        InputGuids.Remove(docObject.InstanceGuid);
                    }
                }
                componentAttributes.ExpireLayout();
                Instances.InvalidateCanvas();
            }
            /// <summary>
            /// gray out when there are no links
            /// </summary>
            /// <returns></returns>
            protected virtual bool MenuRemoveLinkEnabled()
            {
                // Remove-one, remove-all and remove-selected all share this test: each is disabled
                // when no link exists.
                return InputGuids.Count > 0;
            }
            /// <summary>
            /// gray out
            /// </summary>
            /// <returns></returns>
            protected virtual bool MenuRemoveAllLinksEnabled()
            {
                return MenuRemoveLinkEnabled();
            }
            /// <summary>
            /// gray out
            /// </summary>
            /// <returns></returns>
            protected virtual bool MenuRemoveSelectedLinksEnabled()
            {
                return MenuRemoveLinkEnabled();
            }
            /// <summary>
            /// grasshopper engine render of the overlay box around the highlighted linked object
            /// </summary>
            /// <param name="sender"></param>
            protected virtual void MenuCanvasPostPaintEventHandler(GH_Canvas sender)
            {
                // Runs after the canvas objects are painted while a menu is open, and does nothing
                // unless a remove entry is hovered. Only top-level objects are looked up, so an id
                // that doesn't resolve draws nothing.
                if (componentAttributes._highlightedItem == Guid.Empty)
                    return;
                GH_Document doc = componentAttributes.Owner.OnPingDocument();
                if (doc is null) return;
                IGH_DocumentObject obj = doc.FindObject(componentAttributes._highlightedItem, onlyTopLevelObjects: true);
                if (obj is null)
                {
                    return;
                }
                Rectangle rect = GH_Convert.ToRectangle(obj.Attributes.Bounds);
                rect.Inflate(3, 3);

                // A new 3 unit pen on each paint, disposed right after drawing; the box is the
                // object's bounds grown by 3.
                Pen pen = new Pen(Color.DarkRed, 3f);
                sender.Graphics.DrawRectangle(pen, rect);
                pen.Dispose();
            }
            /// <summary>
            /// the event triggered when context menu got closed to reset the mode from selection of input links back to default
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            protected virtual void MenuClosingEventHandler(object sender, ToolStripDropDownClosingEventArgs e)
            {
                // Reverses what Show set up: it clears the highlight and unsubscribes both
                // handlers, so a later menu doesn't stack another post-paint handler. It then
                // redraws without the outline and clears the menu flag that RespondToMouseUp
                // reads.
                componentAttributes._highlightedItem = Guid.Empty;
                ((ToolStripDropDown)sender).Closing -= MenuClosingEventHandler;
                Instances.ActiveCanvas.CanvasPostPaintObjects -= MenuCanvasPostPaintEventHandler;
                Instances.InvalidateCanvas();
                componentAttributes._dropDownMenuShown = false;
            }
            /// <summary>
            /// links every document object that passes all selection criteria
            /// </summary>
            /// <param name="selectedOnly"></param>
            protected virtual void AddLinks(bool selectedOnly)
            {
                // A copy, so the selection predicate added for this call never stays in
                // SelectionCriteria for later calls.
                var selCrit = new List<SelectionCriterion>(SelectionCriteria); // copy of the selection criteria
                if (selectedOnly)
                    selCrit.Add(new SelectionCriterion(selectedOnlyCriterion));
                GH_Document doc = componentAttributes.Owner.OnPingDocument();
                if (doc is null)
                    return;
                // Undo is recorded once before the loop, even if nothing ends up added.
                componentAttributes.Owner.RecordUndoEvent(strSetInput); // recording an undo with the input related string
                foreach (var obj in doc.Objects) // Iterates thru all document objects that the passed the test input conditions 
                {
                    var result = true;
                    // Stops at the first failing predicate. Example in VariablesMenu with
                    // selectedOnly: an object is added only if it is a slider or GenePool type and
                    // is also selected.
                    foreach (var sc in selCrit)
                    {
                        if (!sc(obj))
                        {
                            result = false;
                            break;

                        }
                    }
                    // Ids already linked are skipped, so repeating the command creates no
                    // duplicates.
                    if (result && !InputGuids.Contains(obj.InstanceGuid)) // input object thats matches the criterion that is selected
                            InputGuids.Add(obj.InstanceGuid);
                }
                componentAttributes.ExpireLayout();
                Instances.InvalidateCanvas();
            }
            /// <summary>
            /// sub-items are the option which will be rendered in the menu - usually nothing but 'NickName'
            /// </summary>
            /// <param name="docobj"></param>
            /// <returns></returns>
            protected virtual string SubMenuGetNickName(IGH_DocumentObject docobj)
            {
                // Text of each remove submenu entry; subclasses may override it to show something
                // other than the nickname.
                return docobj.NickName;
            }
            /// <summary>
            /// real "Engine" of menu rendering process
            /// </summary>
            /// <param name="pt"></param>
            public void Show(Point pt)
            {
                // Without a document the menu doesn't open.
                GH_Document doc = componentAttributes.Owner.OnPingDocument();
                if (doc == null) return;
                ToolStripDropDownMenu toolStripDropDownMenu = new ToolStripDropDownMenu
                {
                    ShowItemToolTips = true,
                    ShowImageMargin = false
                };
                ToolStripMenuItem tsiAddAllLinks = null, tsiAddSelectedLinks = null, tsiRemoveLink = null, tsiRemoveAllLinks = null, tsiRemoveSelectedLinks = null;
                if (flag_ShowMenuItems[0]) //Add ALL links to...
                {
                    tsiAddAllLinks =
                        GH_DocumentObject.Menu_AppendItem(toolStripDropDownMenu, strMenuTexts[0], MenuAddAllLinks,
                            MenuAddAllLinksEnabled());
                }

                if (flag_ShowMenuItems[1]) //Add SELECTED links to...
                {
                    tsiAddSelectedLinks =
                        GH_DocumentObject.Menu_AppendItem(toolStripDropDownMenu, strMenuTexts[1],
                        MenuAddSelectedLinks, MenuAddSelectedLinksEnabled());
                }

                // The separator appears only when at least one add item was added.
                if (flag_ShowMenuItems[0] || flag_ShowMenuItems[1])
                    GH_DocumentObject.Menu_AppendSeparator(toolStripDropDownMenu);
                if (flag_ShowMenuItems[2]) //REMOVE A LINK
                {
                    // The remove-one item does nothing when clicked. Its submenu holds one entry
                    // for each linked id that still resolves, and each entry removes that id.
                    tsiRemoveLink =
                        GH_DocumentObject.Menu_AppendItem(toolStripDropDownMenu, strMenuTexts[2],
                            (sender, args) => { }, MenuRemoveLinkEnabled());
                    foreach (Guid t in InputGuids)
                    {
                        IGH_DocumentObject docObj = doc.FindObject(t, true);
                        if (docObj == null)
                        {
                            // A nested id, such as a simulator's, is not found among top-level
                            // objects, so the fallback resolves it through its attributes; an
                            // object deleted from the document is found by neither and skipped.
                            docObj = doc.FindAttribute(t)?.DocObject;
                        }

                        if (docObj != null)
                        {
                            string nName = SubMenuGetNickName(docObj);
                            ToolStripMenuItem tsi = GH_DocumentObject.Menu_AppendItem(
                                tsiRemoveLink.DropDown, nName,
                                MenuRemoveLink);
                            // The id goes into Tag so that MenuRemoveLink and the hover handlers
                            // know which link the entry stands for.
                            tsi.Tag = t;
                            tsi.MouseEnter += MenuRemoveLinkMouseEnter;
                            tsi.MouseLeave += MenuRemoveLinkMouseLeave;
                        }
                    }
                }
                if (flag_ShowMenuItems[3]) //REMOVE ALL LINKS
                {
                    tsiRemoveAllLinks =
                        GH_DocumentObject.Menu_AppendItem(toolStripDropDownMenu, strMenuTexts[3],
                            MenuRemoveAllLinks, MenuRemoveAllLinksEnabled());
                }
                if (flag_ShowMenuItems[4]) //REMOVE SELECTED LINKS
                {
                    tsiRemoveSelectedLinks =
                        GH_DocumentObject.Menu_AppendItem(toolStripDropDownMenu, strMenuTexts[4],
                            MenuRemoveSelectedLinks, MenuRemoveSelectedLinksEnabled());
                }
                // Closing is hooked before the menu shows; the flag and the post-paint handler are
                // set after Show returns, and MenuClosingEventHandler reverses all three.
                toolStripDropDownMenu.Closing += MenuClosingEventHandler;
                toolStripDropDownMenu.Show(Instances.ActiveCanvas, pt);
                componentAttributes._dropDownMenuShown = true;
                Instances.ActiveCanvas.CanvasPostPaintObjects += MenuCanvasPostPaintEventHandler;
            }


            /// <summary>
            /// checks whether the document object is selected on the canvas
            /// </summary>
            /// <param name="docobj"></param>
            /// <returns></returns>
            private bool selectedOnlyCriterion(IGH_DocumentObject docobj)
            {
                // Reads the object's own Attributes.Selected; used by add-selected and by the
                // default add-selected enabled check.
                return docobj.Attributes.Selected;
            }
        }

        /// <summary>
        /// Renders the actual selectable parameters -guids of the inputs from where -> opossum underlying logic
        /// </summary>
        private sealed class VariablesMenu : InputMenu
        {
            /// <summary>
            /// Limits additions to slider or GenePool objects, turns on add-all, and counts sliders
            /// once, so the add items' enabled states reflect the document as it was when the menu
            /// was built.
            /// </summary>
            public VariablesMenu(OptComponentAttributes _componentAttributes) : base(_componentAttributes)
            {
                SelectionCriteria.Add(sliderOnlyCriterion);
                InputGuids = componentAttributes.optimizationOwner.VariableGuids;
                flag_ShowMenuItems[0] = true;               
                strMenuTexts[0] = Resources.OpossumAttribs_ToolStripVariableMenuItem1_Text;// = "Add Number Sliders";
                strMenuTexts[1] = Resources.OpossumAttribs_ToolStripVariableMenuItem2_Text;// = "Add Selected Number Sliders";
                strMenuTexts[2] = Resources.OpossumAttribs_ToolStripVariableMenuItem3_Text;// = "Remove a slider";
                strMenuTexts[3] = Resources.OpossumAttribs_ToolStripVariableMenuItem4_Text;// = "Remove ALL sliders";
                strMenuTexts[4] = Resources.OpossumAttribs_ToolStripVariableMenuItem5_Text;// = "Remove SELECTED sliders";
                strSetInput = Resources.OpossumComponent_UndoEvents_SetVariable;          
                strRemoveInput = Resources.OpossumComponent_UndoEvents_RemoveVariable;

                sliderStatistics = GetSliderStatistics();
            }

            /// <summary>
            /// Enabled if any slider or GenePool object exists, whether linked or not.
            /// </summary>
            protected override bool MenuAddAllLinksEnabled()
            {
                return sliderStatistics.HasAnySliders();
            }

            protected override bool MenuAddSelectedLinksEnabled()
            {
                return sliderStatistics.HasSelectedSliders();
            }

            private SliderStatisticsStruct sliderStatistics;

            /// <summary>
            /// Mutable counters, so AddSlider must be called on a variable, as GetSliderStatistics
            /// does; calling it on a copy would change only the copy.
            /// </summary>
            private struct SliderStatisticsStruct
            {
                public bool HasAnySliders()
                {
                    return _numberOfSliders > 0;
                }

                public bool HasSelectedSliders()
                {
                    return _numberOfSelectedSliders > 0;
                }

                public bool HasSelectedOwnedSliders()
                {
                    return _numberOfSelectedOwnedSliders > 0;
                }

                /// <summary>
                /// Each call counts one object. A selected object also counts as selected, and a
                /// selected object already in the owner's VariableGuids also counts as owned.
                /// Example: three sliders, two selected, one of them linked gives 3, 2 and 1.
                /// </summary>
                public void AddSlider(IGH_DocumentObject slider, OptComponent component)
                {
                    _numberOfSliders++;
                    if (slider.Attributes.Selected)
                    {
                        _numberOfSelectedSliders++;
                        if (component.VariableGuids.Contains(slider.InstanceGuid))
                        {
                            _numberOfSelectedOwnedSliders++;
                        }
                    }
                }

                private int _numberOfSliders;
                private int _numberOfSelectedSliders;
                private int _numberOfSelectedOwnedSliders;
            }

            /// <summary>
            /// Walks every document object once; without a document all counts stay zero, so both
            /// add items are disabled.
            /// </summary>
            private SliderStatisticsStruct GetSliderStatistics()
            {

                SliderStatisticsStruct sliderStatistics = new SliderStatisticsStruct();


                GH_Document doc = componentAttributes.optimizationOwner.OnPingDocument();
                if (doc is null) return sliderStatistics;

                // The GenePool id is parsed from a resource string for each object visited; a
                // string that isn't a valid Guid throws FormatException.
                foreach (var obj in doc.Objects)
                    if (obj.ComponentGuid == GH_NumberSlider.SliderGuid
                        || obj.ComponentGuid == new Guid(Resources.OpossumAttribs_ComponentGuids_GenePool))
                        sliderStatistics.AddSlider(obj, componentAttributes.optimizationOwner);

                return sliderStatistics;
            }

            /// <summary>
            /// Same type test as GetSliderStatistics, used as the predicate in AddLinks.
            /// </summary>
            private bool sliderOnlyCriterion(IGH_DocumentObject docobj)
            {
                return docobj.ComponentGuid == GH_NumberSlider.SliderGuid
                    || docobj.ComponentGuid == new Guid(Resources.OpossumAttribs_ComponentGuids_GenePool);
            }

        }

        /// <summary>
        /// Adds no predicates and leaves add-all hidden, so add-selected links every selected
        /// object of any type and is enabled whenever anything is selected.
        /// </summary>
        private sealed class ObjectivesMenu : InputMenu
        {
            public ObjectivesMenu(OptComponentAttributes _componentAttributes) : base(_componentAttributes)
            {
                InputGuids = componentAttributes.optimizationOwner.ObjectiveGuids;

                strMenuTexts[1] = Resources.OpossumAttribs_ToolStripObjectiveMenuItem2_Text;// = "Add Selected Objective Functions";
                strMenuTexts[2] = Resources.OpossumAttribs_ToolStripObjectiveMenuItem3_Text;// = "Remove an Objective Function";
                strMenuTexts[3] = Resources.OpossumAttribs_ToolStripObjectiveMenuItem4_Text;// = "Remove ALL Objectives Functions";
                strMenuTexts[4] = Resources.OpossumAttribs_ToolStripObjectiveMenuItem5_Text;// = "Remove SELECTED Objectives Functions";
                strSetInput = Resources.OpossumComponent_UndoEvents_SetObjective;
                strRemoveInput = Resources.OpossumComponent_UndoEvents_RemoveObjective;
            }
        }
        /// <summary>
        /// Like ObjectivesMenu, it has no type predicate. The simulator ids it edits are resolved
        /// through their parent component when they are drawn.
        /// </summary>
        private sealed class SimulatorsMenu : InputMenu
        {
            public SimulatorsMenu(OptComponentAttributes _componentAttributes) : base(_componentAttributes)
            {
                InputGuids = componentAttributes.optimizationOwner.SimulatorGuids;
                strMenuTexts[1] = Resources.OpossumAttribs_ToolStripSimulatorMenuItem2_Text;// = "Add SELECTED Simulators";
                strMenuTexts[2] = Resources.OpossumAttribs_ToolStripSimulatorMenuItem3_Text;// = "Remove a Simulator";
                strMenuTexts[3] = Resources.OpossumAttribs_ToolStripSimulatorMenuItem4_Text;// = "Remove ALL Simulators";
                strMenuTexts[4] = Resources.OpossumAttribs_ToolStripSimulatorMenuItem5_Text;// = "Remove SELECTED Simulators";
                strSetInput = Resources.OpossumComponent_UndoEvents_SetSimulator;
                strRemoveInput = Resources.OpossumComponent_UndoEvents_RemoveSimulator;
            }
        }
        #endregion

    }      
}
