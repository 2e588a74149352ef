/*
 * Places an invisible, hand-cursor Thumb at the top-left of a canvas and turns each drag step into
 * a 0..1 position along one radial axis, running from the centre to the corner point. That
 * position is sent to the main window as the new value of the axis's parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Node2 = Grasshopper.Kernel.Geometry.Node2;
using Vector = System.Windows.Vector;

namespace Opossum2_0_Proto_B
{
    public class SliderDragControl
    {
        public Canvas ParentCanvas;

        public MainWindow MainWindow;

        public double DotRadius { get; }
        public Node2 CenterN { get; }
        public Node2 CornerN { get; }

        public int AxisNumber;

        public SliderDragControl(Canvas canvas, double radius,
            Node2 center, Node2 corner, MainWindow mainWindow, int axisNumber)
        {
            this.MainWindow = mainWindow;
            AxisNumber = axisNumber;

            ParentCanvas = canvas;
            CenterN = center;
            CornerN = corner;
            DotRadius = radius;

            var dragControl = new Thumb
            {
                Width = DotRadius,
                Height = DotRadius,
                Opacity = 0.0,
                Cursor = Cursors.Hand
            };
            dragControl.DragDelta += Thumb_DragDelta;

            Canvas.SetLeft(dragControl, 0);
            Canvas.SetTop(dragControl, 0);

            ParentCanvas.Children.Add(dragControl);
        }

        public void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var center = CenterN.ToWpfVector();
            var corner = CornerN.ToWpfVector();
            // The position is the parent canvas's own left and top offsets plus this step's
            // change, not an accumulated thumb position.
            var newPos = new Vector(Canvas.GetLeft(ParentCanvas) + e.HorizontalChange,
                Canvas.GetTop(ParentCanvas) + e.VerticalChange);

            var pctDistance = GetProjectionRatio(center, corner, newPos);
            MainWindow.SetParameterFromRadialPlot(pctDistance, AxisNumber);
        }

        /// <summary>
        /// Gives the point's projection onto start-to-end as a fraction of its length, computed as
        /// the dot product (Vector.Multiply on two vectors) over the squared length. Example: start
        /// (0,0), end (10,0) and point (4,3) give 40 / 100 = 0.4; point (-2,5) gives -0.2, which is
        /// clamped to 0. If start equals end, 0 / 0 gives NaN, which passes both clamps.
        /// </summary>
        public static double GetProjectionRatio(Vector start, Vector end, Vector point)
        {
            var startToPoint = point - start;
            var startToEnd = end - start;

            var ratio = Vector.Multiply(startToPoint, startToEnd) / startToEnd.LengthSquared;

            // clamps ratio to 0-1
            if (ratio < 0) ratio = 0;
            else if (ratio > 1) ratio = 1;

            return ratio;
        }
    }
}
