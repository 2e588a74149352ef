/*
 * Shows one simulated result as a clickable ellipse on the plot canvas. Position, parameters and
 * value are read through from the PixelInfo it was given, and the colour is recomputed from Value
 * and Scale on each read. Mouse enter and leave enlarge and then restore the ellipse relative to
 * the zoom border's current factor. A left click pushes the point's parameters to the main
 * window's sliders and moves its cross to the point.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Visualization;
using Node2 = Grasshopper.Kernel.Geometry.Node2;
using Point = System.Windows.Point;

namespace Opossum2_0_Proto_B
{
    public class SimulatedPoint
    {
        public MainWindow _mainWindow;
        public readonly Ellipse DisplayPoint;

        public Node2 Position => _pixelInfo.CanvasPosition;
        public double[] Params => _pixelInfo.Parameters;
        /// <summary>
        /// Changing Scale alters what this returns, but nothing in this class repaints
        /// DisplayPoint, whose colour was set when it was drawn.
        /// </summary>
        public Color Color => ColorPalettes.GetScaledColor(Value, Scale);
        public double Value => _pixelInfo.Value;

        private readonly MainWindow.PixelInfo _pixelInfo;
        public MainWindow.ColorScale Scale;
        private const double Radius = 2.5;
        private const double Stroke = 0.5;
        public const double HighLightFactor = 1.5;

        public SimulatedPoint(MainWindow mainWindow, CanvasGraphics canvas, MainWindow.PixelInfo pixel, MainWindow.ColorScale scale)
        {
            _mainWindow = mainWindow;
            _pixelInfo = pixel;
            Scale = scale;

            DisplayPoint = canvas.DrawPoint(Position, Radius, Stroke, Color);
            DisplayPoint.MouseEnter += PointHighLightedbyMouse;
            DisplayPoint.MouseLeave += PointUnhighLightedbyMouse;
            DisplayPoint.MouseLeftButtonDown += LeftMouseButtonClicked;
            DisplayPoint.Name = "dataPointEllipse";
            // Centring the transform origin makes the later scale transforms grow and shrink the
            // ellipse about its middle rather than its top-left corner.
            DisplayPoint.RenderTransformOrigin = new Point(0.5, 0.5);
        }



        // Changes the transform of the selected element (self) relative to the zoom
        public void PointHighLightedbyMouse(object sender, MouseEventArgs args)
        {
            var self = (Ellipse)sender;
            // The halving on mouse leave undoes this doubling, so the two events must stay paired
            // or the thickness drifts.
            self.StrokeThickness = self.StrokeThickness * 2;

            // Resets value to 1 if error
            if (_mainWindow.border.zoomFactor == 0)
            {
                _mainWindow.border.zoomFactor = 1;
            }

            // Dividing by the zoom factor makes the highlight relative to the current zoom:
            // zoomFactor 3 gives 1.5 / 3 = 0.5 per axis. The zero check above prevents a division
            // by zero by writing 1 back to the border.
            self.RenderTransform = Utilities.GetOldScaleTransform(HighLightFactor / _mainWindow.border.zoomFactor, HighLightFactor / _mainWindow.border.zoomFactor);
        }


        // Changes the transform of the selected element (self) relative to the zoom
        private void PointUnhighLightedbyMouse(object sender, MouseEventArgs args)
        {
            var self = (Ellipse)sender;
            self.StrokeThickness = self.StrokeThickness / 2;
         
            // Resets value to 1 if error
            if(_mainWindow.border.zoomFactor == 0)
            {
                _mainWindow.border.zoomFactor = 1;
            }
            var newScale = Utilities.GetOldScale(_mainWindow.border.zoomFactor, _mainWindow.border.Zoom);
           
            self.RenderTransform = Utilities.GetOldScaleTransform(newScale, newScale);

            // This is a hack. Need to have the class defined ahead of the matrix.

            // to rebuild the matrix transform for the selected element (self)
            if (_mainWindow.border.zoomFactor < ZoomBorder.maxScaleX)
            {
                _mainWindow.SimulateMouseWheelScrollUp();
                _mainWindow.SimulateMouseWheelScrollDown();
            }          
            else
            {
                _mainWindow.SimulateMouseWheelScrollDown();
                _mainWindow.SimulateMouseWheelScrollUp();
            }

            // In case it is ever one!
            if (_mainWindow.border.zoomFactor == 1)
            {
                var instructionTextBorderList = Utilities.GetLogicalChildCollection<Border>(_mainWindow.OutputBoxMap);
                foreach (Border item in instructionTextBorderList)
                {
                    if (item.Name == "instructionTextBorder")
                    {
                        item.Visibility = Visibility.Visible;
                    }
                }
            }
    }



        // Upon left-button mouse press, updates slider dials.
        private void LeftMouseButtonClicked(object sender, MouseEventArgs args)
        {
            _mainWindow.UpdateSlidersSimulated(Params);
            _mainWindow.UpdateInterfaceToNewCrossPosition(Utilities.Node2ToPoint(Position));
        }
    }
}
