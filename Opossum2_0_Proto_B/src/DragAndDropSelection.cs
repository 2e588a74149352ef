/*
 * Lets the user right-drag a rectangle over the map and narrows the slider domains to the
 * simulated points inside it. A right press resets every point's look and records the start, each
 * move redraws the rectangle through CanvasGraphicsMap, and the release either restores the
 * model's full bounds, for a short drag, or highlights the enclosed points and sends their
 * per-parameter extremes to GhInOut. The handlers share _startPoint, _endPoint and
 * _isStartDrawing, so they rely on press, move and release arriving in that order.
 */
using Grasshopper.Kernel.Geometry;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Opossum2_0_Proto_B
{
    public class DragAndDropSelection
    {
        private readonly List<SimulatedPoint> _selectedPoints = new List<SimulatedPoint>();

        private readonly CanvasGraphics _parentCanvas;
        private readonly System.Windows.Shapes.Polygon _containingPolygon;
        private readonly MainWindow _mainWindow;
        private Point _startPoint;
        private Point _endPoint;
        private double _width;
        private double _height;
        /// <summary>
        /// Set by a right press and cleared on release; moves without it still update _endPoint and
        /// the sizes but draw nothing.
        /// </summary>
        private bool _isStartDrawing;

        /// <summary>
        /// Highlighted points grow by this factor in width and height, so 5 px becomes 7.5 px,
        /// while their stroke is doubled.
        /// </summary>
        private const double HighLightFactor = 1.5;

        public DragAndDropSelection(CanvasGraphics canvas, System.Windows.Shapes.Polygon polygon, MainWindow window)
        {
            _parentCanvas = canvas;
            _containingPolygon = polygon;
            _mainWindow = window;
            _parentCanvas.Canvas.MouseRightButtonDown += ConvexHullRightMouseClick;
            _parentCanvas.Canvas.MouseMove += ConvexHullRightMouseMove;
            _parentCanvas.Canvas.MouseRightButtonUp += ConvexHullRightMouseRelease;
        }

        private void ConvexHullRightMouseClick(object sender, MouseEventArgs args)
        {
            _parentCanvas.RemoveBigVoid();

            // Undoes any earlier highlight: size and stroke return to fixed values and the fill
            // comes from the map pixel under the point, indexed [y, x]; a pixel without a colour
            // leaves the fill unchanged.
            foreach (SimulatedPoint simulationPoint in _mainWindow.SimulatedPointsAll)
            {
                simulationPoint.DisplayPoint.StrokeThickness = 0.5;
                simulationPoint.DisplayPoint.Width = 5;
                simulationPoint.DisplayPoint.Height = 5;
                var target = _mainWindow.CanvasPixels[(int)simulationPoint.Position.y, (int)simulationPoint.Position.x].Color;
                if (target != null)
                    simulationPoint.DisplayPoint.Fill = new System.Windows.Media.SolidColorBrush(
                        (System.Windows.Media.Color)target);
            }

            // Start and end are both taken relative to the containing polygon, so width and height
            // below share one coordinate space.
            _startPoint = args.GetPosition(_containingPolygon);
            _isStartDrawing = true;
        }

        private void ConvexHullRightMouseMove(object sender, MouseEventArgs args)
        {
            _endPoint = args.GetPosition(_containingPolygon);

            // modification to prevent the point from using up to 100% CPU and frequent freezes
            if (_endPoint.X > _startPoint.X)
            {
                // The end is pulled 2 px toward the start on X, and Y shifts the same way
                // whichever direction Y moved; with no X movement nothing shifts.
                _endPoint.X -= 2;
                _endPoint.Y -= 2;
            }
            else if (_endPoint.X < _startPoint.X)
            {
                _endPoint.X += 2;
                _endPoint.Y += 2;
            }

            // Both sizes are unsigned; start (10,10) and nudged end (40,5) give width 30 and
            // height 5, which the second branch below draws as (30, -5).
            _width = Point.Subtract(_startPoint, new Point(_endPoint.X, _startPoint.Y)).Length;
            _height = Point.Subtract(_startPoint, new Point(_startPoint.X, _endPoint.Y)).Length;

            {
                if (!_isStartDrawing) return;

                _mainWindow.CanvasGraphicsMap.RemoveVoid();

                //Below shifting of reference point according to movement direction
                if (_endPoint.X > _startPoint.X && _endPoint.Y > _startPoint.Y)
                    _mainWindow.CanvasGraphicsMap.DrawVoid(_startPoint, _width, _height,_mainWindow);

                else if (_endPoint.X > _startPoint.X && _endPoint.Y < _startPoint.Y)
                    _mainWindow.CanvasGraphicsMap.DrawVoid(_startPoint, _width, -_height, _mainWindow);

                else if (_endPoint.X < _startPoint.X && _endPoint.Y > _startPoint.Y)
                    _mainWindow.CanvasGraphicsMap.DrawVoid(_startPoint, -_width, _height, _mainWindow);

                else if (_endPoint.X < _startPoint.X && _endPoint.Y < _startPoint.Y)
                    _mainWindow.CanvasGraphicsMap.DrawVoid(_startPoint, -_width, -_height, _mainWindow);
            }
        }

        private void ConvexHullRightMouseRelease(object sender, MouseEventArgs args)
        {
            _selectedPoints.Clear();
            _isStartDrawing = false;
            _mainWindow.CanvasGraphicsMap.RemoveVoid();

            //If movement is less than 5px, assume accidental right-mouse
            if (Point.Subtract( _startPoint, _endPoint).Length < 5) 
            {
                RestoreDomains();
            }
            else
            {
                // Membership is tested against the parent canvas's SelectionVoid polygon, not the
                // rectangle drawn on CanvasGraphicsMap.
                foreach (SimulatedPoint simPt in _mainWindow.SimulatedPointsAll.Where(pt => Triangulation.PointInsidePoly(pt.Position, _parentCanvas.SelectionVoid)))
                {
                    _selectedPoints.Add(simPt);
                }
                foreach (SimulatedPoint simPt in _selectedPoints)
                {
                    simPt.DisplayPoint.StrokeThickness *= 2;
                    simPt.DisplayPoint.Width *= HighLightFactor;
                    simPt.DisplayPoint.Height *= HighLightFactor;
                    simPt.DisplayPoint.Fill = new System.Windows.Media.SolidColorBrush(simPt.Color);
                    simPt.DisplayPoint.Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                }

                // With no point inside, the domains stay as they were, though the big void is
                // still drawn.
                if (_selectedPoints.Count != 0)
                    CalculateAndSetNewSliderDomains();

                _parentCanvas.DrawBigVoid(_mainWindow.Model);
            }
        }
        private void CalculateAndSetNewSliderDomains()
        {
            // One list per model dimension collects parameter i of every selected point, and each
            // list's extremes become that slider's domain; selected params (1,5) and (3,2) give
            // min (1,2) and max (3,5).
            List<List<double>> listOfListOfParams = new List<List<double>>();
            List<decimal> min = new List<decimal>();
            List<decimal> max = new List<decimal>();
            for (int i = 0; i < _mainWindow.Model.DimensionN; i++)
                listOfListOfParams.Add(new List<double>());
            foreach (SimulatedPoint pt in _selectedPoints)
            {
                for (int i = 0; i < pt.Params.Length; i++) listOfListOfParams[i].Add(pt.Params[i]);
            }
            foreach (List<double> list in listOfListOfParams)
            {
                min.Add((decimal)list.Min());
                max.Add((decimal)list.Max());
            }
            _mainWindow.GhInOut.SetSliderDomains(min, max);
        }


        //Sets previous region of interest
        private void RestoreDomains()
        {
            List<decimal> min = new List<decimal>();
            List<decimal> max = new List<decimal>();

            min.Clear();
            max.Clear();
            // The model's full bounds become the slider domains again.
            min.AddRange(_mainWindow.Model.LowerBounds.Select(par => (decimal)par));
            max.AddRange(_mainWindow.Model.UpperBounds.Select(par => (decimal)par));
            _mainWindow.GhInOut.SetSliderDomains(min, max);
        }
    }
}
