using Grasshopper.Kernel.Geometry;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Opossum2_0_Proto_B
{
    /// <summary>
    /// Makes the cross canvas draggable within the polygon and reports each accepted position to
    /// the main window.
    /// </summary>
    public class DragAndDropControl
    {
        private readonly Canvas _parentCanvas;
        private readonly Node2[] _containingPolygon;
        private readonly MainWindow _mainWindow;

        /// <summary>
        /// This class handles the dragging of the base-point of the arrow-mapping, handling position-limitation and io between interface and intepretation.
        /// </summary>
        /// <param name="canvas">Border around crosses</param>
        /// <param name="polygon">Borders of the containing polygon</param>
        /// <param name="window">Shortcut to MainWindow</param>
        /// <param name="crossSize">Cross width</param>
        public DragAndDropControl(Canvas canvas, Node2[] polygon, MainWindow window, int crossSize)
        {
            _parentCanvas = canvas;
            _containingPolygon = polygon;
            _mainWindow = window;
            // An invisible thumb covering the whole canvas catches drags on the cross; it is
            // shifted by half the cross size so it lines up with the cross centre.
            Thumb thumb = new Thumb
            {
                Height = _parentCanvas.Height,
                Width = _parentCanvas.Width,
                Opacity = 0,
                Cursor = Cursors.Hand
            };
            thumb.DragDelta += OnDragDelta;
            thumb.DragCompleted += OnDragCompleted;
            Canvas.SetLeft(thumb, -crossSize * 0.5);
            Canvas.SetTop(thumb, -crossSize * 0.5);
            _parentCanvas.Children.Add(thumb);
        }

        private void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            //Drag handling
            //Check if the shape is being dragged inside polygon range
            double sumLeft = Canvas.GetLeft(_parentCanvas) + e.HorizontalChange + _parentCanvas.Width / 2 / _mainWindow.border.zoomFactor;
            double sumTop = Canvas.GetTop(_parentCanvas) + e.VerticalChange + _parentCanvas.Height / 2 / _mainWindow.border.zoomFactor;

            {
                // Moves that would put the centre outside the polygon are dropped entirely, so the
                // cross stops at the edge instead of sliding along it.
                if (Triangulation.PointInsidePoly(new Node2(sumLeft, sumTop),
                    _containingPolygon))
                {
                    Canvas.SetLeft(_parentCanvas, Canvas.GetLeft(_parentCanvas) + e.HorizontalChange);
                    Canvas.SetTop(_parentCanvas, Canvas.GetTop(_parentCanvas) + e.VerticalChange);

                    Point coordinates = new Point(sumLeft, sumTop);
                    _mainWindow.UpdateSlidersInterpolation(coordinates);
                    _mainWindow.UpdateInterfaceToNewCrossPosition(coordinates);
                }
            }
        }

        private void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Left and Top are the cross centre (DrawCross centres the cross there), which the last
            // accepted drag step set to the point it reported, so the release reports that point.
            double left = Canvas.GetLeft(_parentCanvas);
            double top = Canvas.GetTop(_parentCanvas);
            Point coordinates = new Point(left, top);

            Canvas.SetLeft(_parentCanvas, Canvas.GetLeft(_parentCanvas));
            Canvas.SetTop(_parentCanvas, Canvas.GetTop(_parentCanvas));

            _mainWindow.UpdateSlidersInterpolation(coordinates);
            _mainWindow.UpdateInterfaceToNewCrossPosition(coordinates);
        }
    }
}
