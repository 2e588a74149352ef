/*
 * Draws an optimization view on a WPF Canvas. It covers a pixel bitmap, sample and vertex dots,
 * polygons, crosses, parameter axes with arrow heads and labels, a radial plot, a colour scale
 * with value labels and a pointer, a translucent void rectangle and zoom controls. Almost every
 * method builds WPF shapes and adds them to the one Canvas given at construction. The exception is
 * the zoom slider, which goes onto MainWindow.OuterCanvas. The radial plot keeps state between
 * calls: DrawRadialPlotGraphics fills private lists that UpdateRadialPlotGraphics later moves and
 * recolours. SetColorRangeInput resolves the user's colour range text boxes against data extremes,
 * with values negated when minimizing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Grasshopper.Kernel.Geometry;
using static Opossum2_0_Proto_B.MainWindow;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using Image = System.Windows.Controls.Image;
using Line = System.Windows.Shapes.Line;
using Point = System.Windows.Point;
using Polygon = System.Windows.Shapes.Polygon;
using Rectangle = System.Windows.Shapes.Rectangle;
using Vector = System.Windows.Vector;
using Visualization;
using System.Linq;
using System.Windows.Media.TextFormatting;
using System.Security.Policy;
using Opossum2_0_Proto_A;

namespace Opossum2_0_Proto_B

{
    /// <summary>
    /// Drawing methods only add children. Within this class, only Clear, RemoveVoid and
    /// RemoveBigVoid take shapes off the canvas, so callers redraw by clearing first.
    /// </summary>
    public class CanvasGraphics
    {
        /// <summary>
        /// Target of all shapes drawn here except the zoom slider canvas; its Width and Height also
        /// size the bitmap and place the titles.
        /// </summary>
        public readonly Canvas Canvas;
        public MainWindow MainWindow;
        /// <summary>
        /// Set by DrawVoid; RemoveVoid removes whichever polygon this currently references.
        /// </summary>
        public Polygon Void;
        /// <summary>
        /// Set by DrawBigVoid and removed by RemoveBigVoid.
        /// </summary>
        public Polygon BigVoid;
        /// <summary>
        /// Filled by DrawVoid in the order top-left, top-right, bottom-right, bottom-left, in
        /// canvas coordinates.
        /// </summary>
        public Node2[] VoidCorners = new Node2[4];
        public Node2[] SelectionVoid;
        /// <summary>
        /// Written by DrawScale when the cross sits on an uncoloured pixel while outsideFlag is
        /// set.
        /// </summary>
        public Color outsideColor = new Color();
        /// <summary>
        /// Read by DrawScale to decide whether an uncoloured pixel under the cross still gets a
        /// pointer and an outsideColor.
        /// </summary>
        public bool outsideFlag = false;

        /// <summary>
        /// The cast truncates, so a canvas height of 500.7 reports 500.
        /// </summary>
        public int Height => (int)Canvas.Height;
        public int Width => (int)Canvas.Width;
        /// <summary>
        /// Kept as doubles, not truncated; DrawScale compares the cross position to this point
        /// exactly to detect "nothing hovered".
        /// </summary>
        public Node2 Center => new Node2(Canvas.Width / 2, Canvas.Height / 2);
        /// <summary>
        /// Set to 2.5 by DrawVertices and used there as the dot radius.
        /// </summary>
        private double _radius;
        /// <summary>
        /// Created by DrawRadialPlotGraphics and reused by UpdateRadialPlotGraphics, which only
        /// changes its points and brushes.
        /// </summary>
        private Polyline _radialPlotPoly;

        public CanvasGraphics(Canvas canvas, MainWindow mainWindow)
        {
            Canvas = canvas;
            MainWindow = mainWindow;
        }

        /// <summary>
        /// Builds a bitmap of Canvas.Width by Canvas.Height pixels from pixelInfos indexed [y, x],
        /// so the array must be at least that large. The image is returned, not added to the
        /// canvas. Bgr32 uses 4 bytes per pixel and only the first three are written. With width
        /// 100, pixel x=3, y=2 starts at 2*100*4 + 3*4 = 812, with B at 812, G at 813 and R at 814.
        /// </summary>
        public Image WriteBitmap(PixelInfo[,] pixelInfos, Color backgroundColor)
        {
            var width = (int)Canvas.Width;
            var height = (int)Canvas.Height;
            PixelFormat pixelFormat = PixelFormats.Bgr32; // bgr32 means no alpha support
            int bytesPerPixel = (pixelFormat.BitsPerPixel / 8);
            var pixels = new byte[height * width * bytesPerPixel];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    // Pixels with no colour take the background colour, so the bitmap has no
                    // holes.
                    var color = pixelInfos[y, x].Color ?? backgroundColor;
                    pixels[y * width * bytesPerPixel + (x * bytesPerPixel)] = color.B;
                    pixels[y * width * bytesPerPixel + (x * bytesPerPixel) + 1] = color.G;
                    pixels[y * width * bytesPerPixel + (x * bytesPerPixel) + 2] = color.R;
                }
            var rect = new Int32Rect(0, 0, width, height);

            // 96 dpi keeps one bitmap pixel per device-independent unit, matching canvas
            // coordinates.
            var bitmap = new WriteableBitmap(width, height, 96, 96, pixelFormat, null);
            // The stride is one row in bytes, width * 4.
            bitmap.WritePixels(rect, pixels, width * bytesPerPixel, 0);

            return new Image { Source = bitmap };
        }


        /// <summary>
        /// Pixels without a colour are skipped here. The PixelInfo overload of DrawPoints instead
        /// draws them with a transparent fill and black outline.
        /// </summary>
        public void DrawSamples(IEnumerable<PixelInfo> pixels, double radius, double stroke)
        {
            foreach (var pixel in pixels)
                if (pixel.Color.HasValue)
                    DrawPoint(pixel.CanvasPosition, radius, stroke, pixel.Color);
        }

        /// <summary>
        /// Sorts by value descending, so the lowest values are added last. Since all dots share one
        /// z-index, later children render on top and the lowest values end up most visible. NaN
        /// values are skipped, and the returned list follows the same descending order. The method
        /// also sets _radius to 2.5 for later use.
        /// </summary>
        public List<Ellipse> DrawVertices(Dictionary<Node2, PixelInfo> vertices, ColorScale scale)
        {
            var sortedPixels = vertices.ToList();
            // double.CompareTo orders NaN below every number, so after the reverse any NaN entries
            // sit at the end.
            sortedPixels.Sort((vertex1, vertex2) => vertex1.Value.Value.CompareTo(vertex2.Value.Value));
            sortedPixels.Reverse();
            _radius = 2.5;
            var ellipseList = new List<Ellipse>(); // list to store created ellipse shapes

            foreach (var pixel in sortedPixels)
            {
                var value = pixel.Value.Value;
                if (double.IsNaN(value)) continue;
                var ellipse = DrawPoint(pixel.Key, _radius, 0.5, Visualization.ColorPalettes.GetScaledColor(value, scale));
                ellipseList.Add(ellipse);
            }

            return ellipseList;
        }

        /// <summary>
        /// Same descending order as DrawVertices, but NaN values are not filtered. One
        /// SimulatedPoint is built per entry, with the window passed in rather than the MainWindow
        /// field.
        /// </summary>
        public List<SimulatedPoint> DrawPoints(Dictionary<Node2, PixelInfo> vertices, MainWindow mainWindow)
        {
            var sortedPixels = vertices.ToList();
            sortedPixels.Sort((vertex1, vertex2) => vertex1.Value.Value.CompareTo(vertex2.Value.Value));
            sortedPixels.Reverse();

            return sortedPixels
                .Select(vertex => new SimulatedPoint(mainWindow, this, vertex.Value, mainWindow.Colorscale))
                .ToList();
        }


        public void DrawPoints(IEnumerable<Node2> points, double radius, double stroke, Color fillColor)
        {
            foreach (var point in points) DrawPoint(point, radius, stroke, fillColor);
        }

        /// <summary>
        /// A null Color reaches DrawPoint, which turns it into the default all-zero Color, a
        /// transparent fill.
        /// </summary>
        public void DrawPoints(IEnumerable<PixelInfo> pixels, double radius, double stroke)
        {
            foreach (var pixel in pixels) DrawPoint(pixel.CanvasPosition, radius, stroke, pixel.Color);
        }

        /// <summary>
        /// Centres a circle of diameter 2*radius on point and puts it at z-index
        /// globalDataPointZIndex. For example, radius 2.5 at (10, 20) gives a 5 by 5 ellipse with
        /// left 7.5 and top 17.5.
        /// </summary>
        public Ellipse DrawPoint(Node2 point, double radius, double stroke, Color? fillColor)
        {
            Color color;
            color = new Color();
            // Without this, the default Color has alpha 0, leaving only the black outline visible.
            if (fillColor != null) color = fillColor.Value;
            var e = new Ellipse
            {
                Width = radius * 2,
                Height = radius * 2,
                Stroke = Brushes.Black,
                StrokeThickness = stroke,
                Fill = new SolidColorBrush(color)
            };
            Canvas.SetLeft(e, point.x - radius);
            Canvas.SetTop(e, point.y - radius);
            Panel.SetZIndex(e, globalDataPointZIndex);
            Canvas.Children.Add(e);
            return e;
        }

        /// <summary>
        /// Points are relative to origin; the whole polygon is then offset by origin through
        /// Canvas.SetLeft and SetTop. A null fill becomes transparent.
        /// </summary>
        public Polygon DrawPolygon(Node2 origin, IEnumerable<Node2> points, double stroke, Color strokeColor,
            Color? fillColor)
        {
            var convertPoint = new NodeToPoint(node => new Point(node.x, node.y));
            var p = new Polygon
            {
                Stroke = new SolidColorBrush(strokeColor),
                StrokeThickness = stroke,
                Fill = new SolidColorBrush(fillColor ?? Colors.Transparent),
                Points = new PointCollection(points.Select(node => convertPoint(node)))
            };
            Canvas.SetLeft(p, origin.x);
            Canvas.SetTop(p, origin.y);
            Canvas.Children.Add(p);
            return p;
        }

        /// <summary>
        /// size is the full width and height. The four points are the side midpoints of a size by
        /// size box whose top-left is origin. For example, centre (50, 50) and size 10 give origin
        /// (45, 45) and canvas vertices (50,45), (55,50), (50,55), (45,50).
        /// </summary>
        public Polygon DrawDiamond(Node2 center, double size, double stroke, Color strokeColor, Color? fillColor)
        {
            var origin = new Node2(center.x - size / 2, center.y - size / 2);
            var points = new List<Node2>
            {
                new Node2(size / 2, 0),
                new Node2(size, size / 2),
                new Node2(size / 2, size),
                new Node2(0, size / 2)
            };
            return DrawPolygon(origin, points, stroke, strokeColor, fillColor);
        }

        /// <summary>
        /// Shared by both lines of the cross drawn by DrawCross.
        /// </summary>
        public const string positionCrossLineName = "positionCrossLine";

        /// <summary>
        /// The inner canvas has its top-left at center, but the lines run from -size/2 to +size/2
        /// around its origin. The cross is therefore centred on center and extends outside the
        /// inner canvas, which WPF does not clip by default. The inner canvas is returned so the
        /// cross can be moved as one element.
        /// </summary>
        public Canvas DrawCross(Node2 center, double size, double stroke, Color strokeColor)
        {
            var canvas = new Canvas
            {
                Height = size,
                Width = size
            };
            var topmid = new Point(0, -size / 2);
            var rightmid = new Point(size / 2, 0);
            var bottommid = new Point(0, size / 2);
            var leftmid = new Point(-size / 2, 0);

            //draw the lines
            var verticalLine = new Line
            {
                X1 = topmid.X,
                Y1 = topmid.Y,
                X2 = bottommid.X,
                Y2 = bottommid.Y,
                Stroke = new SolidColorBrush(strokeColor),
                StrokeThickness = stroke,
                Name = positionCrossLineName
            };
            canvas.Children.Add(verticalLine);
            var horizontalLine = new Line
            {
                X1 = rightmid.X,
                Y1 = rightmid.Y,
                X2 = leftmid.X,
                Y2 = leftmid.Y,
                Stroke = new SolidColorBrush(strokeColor),
                StrokeThickness = stroke,
                Name = positionCrossLineName
            };
            canvas.Children.Add(horizontalLine);

            Canvas.SetLeft(canvas, center.x);
            Canvas.SetTop(canvas, center.y);
            Canvas.Children.Add(canvas);
            return canvas;
        }

        public const string dataPointEllipseName = "dataPointEllipse";
        /// <summary>
        /// Given to every dot from DrawPoint; the radial plot polyline uses -1 instead.
        /// </summary>
        public const int globalDataPointZIndex = 50;
        public const string axisLineName = "axisLine";
        public const string axisPathName = "axisPath";
        public const double axisStrokeThickness = 2;
        public const string arrowPointLineName = "arrowPointLine";
        public const double arrowPointStrokeThickness = 2;
        /// <summary>
        /// Distance each arrow barb goes back along the axis from its tip.
        /// </summary>
        public const double arrowPointLength = 5;
        public const string arrowPointBorderName = "arrowPointBorder";
        /// <summary>
        /// Arrow label border size. DrawInstructionText and DrawZoomSlider also start from it
        /// before overwriting width and height.
        /// </summary>
        public const double arrowPointBorderWidth = 100;
        public const double arrowPointBorderHeight = 50;
        public const string labelTextBlockName = "labelTextBlock";
        public const string labelFontFamily = "Arial";
        public const double labelFontSize = 12;
        /// <summary>
        /// Distance from the axis tip to the label centre, divided by the current zoom factor in
        /// AddArrowPoint.
        /// </summary>
        public const double labelVectorSize = 25;
        public const string instructionTextBorderContent = "Zoom in and out with mouse wheel. Right-click to reset zoom.";
        public const string instructionTextBorderName = "instructionTextBorder";
        public const double instructionTextBorderWidth = 400;
        public const double instructionTextBorderHeight = 50;
        public const double instructionTextBorderX = 60;
        public const double instructionTextBorderY = 480;

        public const string zoomSliderName = "zoomSlider";
        public const string zoomSliderCanvasName = "zoomSliderCanvas";
        public const string zoomSliderTextBlockName = "zoomSliderTextBlock";
        public const string zoomSliderToolTipName = "zoomSliderToolTip";
        public const string zoomSliderBorderName = "zoomSliderBorder";
        public const string zoomSliderStyleName = "zoomSliderCustomStyle";
        public const double zoomSliderCanvasWidth = 255;
        public const double zoomSliderCanvasHeight = 35;
        public const double zoomSliderTextBorderWidth = 250;
        public const double zoomSliderTextBorderHeight = 30;
        public const double zoomSliderTextBorderX = 120;
        public const double zoomSliderTextBorderY = 498;
        public const int zoomSliderZIndex = 10;



        /// <summary>
        /// Used as the full width and height of each dot. DotRadius / 2 is integer division, 4 for
        /// a value of 8, and that half-size is what centres a dot on its position.
        /// </summary>
        private const int DotRadius = 8; // Adjust this for the size of your dots
        /// <summary>
        /// The three lists are parallel, with index i belonging to axis i. DrawRadialPlotGraphics
        /// fills them and UpdateRadialPlotGraphics relies on their counts matching.
        /// </summary>
        private readonly List<Canvas> _radialPlotDots = new List<Canvas>();
        private readonly List<Ellipse> _radialPlotEllipses = new List<Ellipse>();
        private readonly List<SliderDragControl> _radialPlotControls = new List<SliderDragControl>();
        public const string radialPlotCircleName = "radialPlotCircle";
        public const string radialPlotPolygonName = "radialPlotPolygon";
        public Node2[] CornerPoints;
        // draw the graphics for starting out or left-clicking
        public void DrawRadialPlotGraphics(
    Node2 center,
    IList<Node2> corners,
    List<Node2> parameters,
    Color? color)
        {
            // A null colour returns before the lists are cleared, so the previous plot state stays
            // usable by UpdateRadialPlotGraphics.
            if (color == null) return;

            // The dots of the previous call, with their ellipses and drag controls, are let go.
            _radialPlotDots.Clear();
            _radialPlotEllipses.Clear();
            _radialPlotControls.Clear();

            Debug.WriteLine("PJ DrawRadialPlotGraphics " + parameters.Count);

            // corners is indexed with the same i, so it needs at least parameters.Count entries.
            // For param (100, 60), the dot's left and top become 96 and 56.
            for (var i = 0; i < parameters.Count; ++i)
            {
                var param = parameters[i];
                var corner = corners[i];

                // 1) Create the dot
                var dot = new Canvas
                {
                    Width = DotRadius,
                    Height = DotRadius
                };
                Canvas.Children.Add(dot); // so we can set its position

                // Position it so the dot is centered at param
                Canvas.SetLeft(dot, param.x - DotRadius / 2);
                Canvas.SetTop(dot, param.y - DotRadius / 2);

                // 2) Draw an Ellipse (circle) inside the dot
                var circle = new Ellipse
                {
                    Name = radialPlotCircleName,
                    Width = DotRadius,
                    Height = DotRadius,
                    Fill = new SolidColorBrush(color.Value)
                };
                dot.Children.Add(circle);

                // Store references
                _radialPlotEllipses.Add(circle);
                _radialPlotDots.Add(dot);

                // 3) Create the SliderDragControl
                var sliderControl = new SliderDragControl(
                    canvas: dot,
                    radius: DotRadius,
                    center: center,
                    corner: corner,
                    mainWindow: MainWindow,
                    axisNumber: i
                );
                _radialPlotControls.Add(sliderControl);
            }

            // 4) Build the polyline from the dots
            // We'll connect them in order, then close the polygon
            var polygonPoints = new PointCollection();
            foreach (var dot in _radialPlotDots)
            {
                // Current center of the dot
                var x = Canvas.GetLeft(dot) + DotRadius / 2;
                var y = Canvas.GetTop(dot) + DotRadius / 2;
                polygonPoints.Add(new Point(x, y));
            }
            // Add the first point again to close the shape
            polygonPoints.Add(polygonPoints[0]);

            // Create the Polyline
            _radialPlotPoly = new Polyline
            {
                Name = radialPlotPolygonName,
                StrokeThickness = 1.5,
                Stroke = new SolidColorBrush(color.Value),
                Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(
                    100,           // alpha
                    color.Value.R,
                    color.Value.G,
                    color.Value.B)),
                FillRule = FillRule.EvenOdd,
                Points = polygonPoints
            };

            // 5) Add Polyline to the canvas
            Canvas.Children.Add(_radialPlotPoly);

            // 6) Set Z-Index so polygon is below the dots
            Panel.SetZIndex(_radialPlotPoly, -1);
        }
        /// <summary>
        /// Needs a prior DrawRadialPlotGraphics call. It returns silently on a null colour or when
        /// dotPositions.Count differs from the stored dot or circle counts, so nothing is partly
        /// moved. It moves the existing dots rather than creating new ones and rebuilds the
        /// polyline points the same way as the draw step.
        /// </summary>
        public void UpdateRadialPlotGraphics(List<Node2> dotPositions, Color? color)
        {
            if (color == null) return;

            Debug.WriteLine("PJ CanvasGraphics UpdateRadialPlotGraphics " + dotPositions.Count + " " + _radialPlotDots.Count + " " + _radialPlotEllipses.Count);

            if (dotPositions.Count != _radialPlotDots.Count ||
          dotPositions.Count != _radialPlotEllipses.Count) return;

            // 1) Move each dot and color the circle
            for (var i = 0; i < dotPositions.Count; ++i)
            {
                var pos = dotPositions[i];
                var dot = _radialPlotDots[i];
                var circle = _radialPlotEllipses[i];

                // Position the dot (its center should be pos, so subtract half its size)
                Canvas.SetLeft(dot, pos.x - DotRadius / 2);
                Canvas.SetTop(dot, pos.y - DotRadius / 2);
                circle.Fill = new SolidColorBrush(color.Value);
            }

            // 2) Update the polyline
            var polygonPoints = new PointCollection();
            foreach (var dot in _radialPlotDots)
            {
                var x = Canvas.GetLeft(dot) + DotRadius / 2;
                var y = Canvas.GetTop(dot) + DotRadius / 2;
                polygonPoints.Add(new Point(x, y));
            }
            // Close the polygon
            polygonPoints.Add(polygonPoints[0]);

            // Assign new points
            _radialPlotPoly.Points = polygonPoints;

            // Also colorize the polyline
            _radialPlotPoly.Stroke = new SolidColorBrush(color.Value);
            // Same alpha 100 translucent fill as at creation.
            _radialPlotPoly.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(
                100,
                color.Value.R,
                color.Value.G,
                color.Value.B));
        }

        // Here the axes for parameters are drawn, for legend with no slider just the axes. center is outer (GH) center, corners are the points in betwen
        public void DrawLegendAxes(Node2 center, IList<Node2> corners, Color color, string[] labels = null,
    bool drawLabel = false)
        {
            // Each axis runs from center to its corner. A label is passed only when drawLabel is
            // set, and labels, when given, needs at least corners.Count entries.
            var cen = new Vector(center.x, center.y);
            for (var i = 0; i < corners.Count; i++)
            {
                var end = new Vector(corners[i].x, corners[i].y);
                if (drawLabel)
                {
                    // Without a label array, the axis index is used as its text, for example "0",
                    // "1", "2".
                    var label = labels != null ? labels[i] : i.ToString();
                    DrawAxis(cen, end, color, label);
                }
                else
                {
                    DrawAxis(cen, end, color);
                }
            }

            var paramsText = new TextBlock()
            {
                FontSize = labelFontSize,
                FontWeight = FontWeights.Bold,
                FontFamily = new FontFamily(labelFontFamily),
                Text = "Parameters",
                Foreground = new SolidColorBrush(Colors.White),
            };
            // Fixed title position: 15 from the top and shifted 30 left of the horizontal middle.
            Canvas.SetLeft(paramsText, Canvas.Width / 2 - 30);
            Canvas.SetTop(paramsText, 15);

            Canvas.Children.Add(paramsText);
        }

        // Here the axes for parameters are drawn. center is outer (GH) center, corners are the points in betwen
        public void DrawAxes(Node2 center, IList<Node2> corners, Color color, string[] labels = null,
            bool drawLabel = false)
        {
            // Same axes as DrawLegendAxes but without the "Parameters" title.
            var cen = new Vector(center.x, center.y); //start of axis is in center

            for (var i = 0; i < corners.Count; i++)
                if (drawLabel)
                {
                    Debug.WriteLine($"Drawing Labels {labels}");
                    Debug.WriteLine($"corner numbers: {corners.Count}");
                    var label = labels != null ? labels[i] : i.ToString();
                    Debug.WriteLine("Drawing Label " + label);
                    Debug.WriteLine($"Center: {center}");
                    DrawAxis(
                        cen,
                        new Vector(corners[i].x, corners[i].y),
                        color,
                        label);
                }
                else
                {
                    DrawAxis(
                        cen,
                        new Vector(corners[i].x, corners[i].y),
                        color);
                }
        }
        //draws the axis from center to end. a new axis arrow is drawn.
        public void DrawAxis(Vector start, Vector end, Color color, string label = null)
        {
            var axis = new Line
            {
                Name = axisLineName,
                X1 = start.X,
                Y1 = start.Y,
                X2 = end.X,
                Y2 = end.Y,
                Stroke = new SolidColorBrush(color),
                StrokeThickness = axisStrokeThickness
            };
            Canvas.Children.Add(axis);

            AddArrowPoint(start, end, arrowPointLength, label, color);
        }

        //draws dashed axes lines for screen
        public void DrawDashedLine(Vector start, Vector end)
        {
            var axis = new Line
            {
                X1 = start.X,
                Y1 = start.Y,
                X2 = end.X,
                Y2 = end.Y,
                Stroke = new SolidColorBrush(Colors.White),
                StrokeThickness = 0.5,
                StrokeDashArray = new DoubleCollection { 4, 4 },
                StrokeDashOffset = 0.5,
            };
            Canvas.Children.Add(axis);
        }

        //adds an arrow point at the end of axis
        public void AddArrowPoint(Vector vecCenter, Vector corner, double length, string axisLabel,
            Color color)
        {
            var end = new Vector(corner.X, corner.Y);
            var dir = vecCenter - end;
            dir.Normalize();

            var leg = dir * length;
            var left = end + leg + Utilities.RotateVector2D(leg, Math.PI / 2);
            var right = end + leg + Utilities.RotateVector2D(leg, -Math.PI / 2);

            var lineLeft = new Line
            {
                Name = arrowPointLineName,
                X1 = end.X,
                Y1 = end.Y,
                X2 = left.X,
                Y2 = left.Y,
                Stroke = new SolidColorBrush(color),
                StrokeThickness = arrowPointStrokeThickness
            };
            var lineRight = new Line
            {
                Name = arrowPointLineName,
                X1 = end.X,
                Y1 = end.Y,
                X2 = right.X,
                Y2 = right.Y,
                Stroke = new SolidColorBrush(color),
                StrokeThickness = arrowPointStrokeThickness
            };
            Canvas.Children.Add(lineLeft);
            Canvas.Children.Add(lineRight);

            // this adds the text for the axis
            if (MainWindow.border.zoomFactor == 0)
            {
                MainWindow.border.zoomFactor = 1;
            }
            // After negation dir points outward from the centre. The label centre sits
            // labelVectorSize / zoom beyond the tip; with zoom 2 that is 12.5 units.
            dir.Negate();

            var pos = end + dir * (labelVectorSize / MainWindow.border.zoomFactor);
            var border = new Border
            {
                RenderTransformOrigin = new Point(0.5, 0.5),
                Width = arrowPointBorderWidth,
                Height = arrowPointBorderHeight
            };
            var label = new TextBlock
            {
                Name = labelTextBlockName,
                RenderTransformOrigin = new Point(0.5, 0.5),
                FontSize = labelFontSize,
                FontFamily = new FontFamily(labelFontFamily),
                FontWeight = FontWeights.Bold,
                Text = axisLabel,
                Foreground = new SolidColorBrush(color),
                TextWrapping = TextWrapping.Wrap,
                TextAlignment = TextAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            border.Name = arrowPointBorderName;
            border.Child = label;
            // Subtracting half the 100 by 50 border centres the label box on pos.
            Canvas.SetLeft(border, pos.X - (border.Width / 2));
            Canvas.SetTop(border, pos.Y - (border.Height / 2));
            Canvas.Children.Add(border);
        }

        // draws the acolrscale normalize. matched with colorpalettes class
        public void DrawScale(PixelInfo[,] canvasPixels, Node2 topLeftCorner, double width, double height,
            ColorScale scale, Color labelColor, Point currentCrossPos, List<SimulatedPoint> allPoints, RbfOptModel model, OptimizationType optimizationType)
        {
            for (var y = 0; y < height; y++)
            {
                var bottomLeftCorner = new Node2(topLeftCorner.x, topLeftCorner.y + height - y);

                // Normalized position runs from 0 at the bottom strip to 1 at the top; with height
                // 101, y = 50 gives 0.5.
                var value = y == 0 ? 0 : y / (height - 1.0);
                // The log mapping applies only when LogWidth is a positive number; NaN or
                // non-positive widths keep the linear ramp.
                if (!double.IsNaN(scale.LogWidth) && scale.LogWidth > 0)
                    value = Visualization.ColorPalettes.ConvertNormalizedToLog(value, scale.LogWidth);
                value = Math.Max(Math.Min(1, value), 0); //in case of numeric error
                DrawRect(bottomLeftCorner, width, 1, ColorPalettes.GetColorNormalized(value, scale.Palette));
            }

            //draw labels over scale
            var height_per_label = 12;
            var possibleLabelCount = 10;

            // Labels are spaced evenly over height minus one label height. For height 200 this
            // gives (200 - 12) / 9 ≈ 20.89.
            var stepHeight = (height - height_per_label) / (possibleLabelCount - 1);
            //draw the labels at each step 
            for (var i = 0; i < possibleLabelCount; i++)
            {
                // For height 200 and i = 9 this gives 9 / 199 * 20.89 ≈ 0.94 before unnormalizing.
                var norm = i / (height - 1.0) * stepHeight;
                double value = Utilities.UnnormalizeValue(norm, scale.Min, scale.Max);

                Debug.WriteLine($"MZ CanvasGraphics Scale =>scale min = {scale.Min} max = {scale.Max}");
                Debug.WriteLine($"MZ CanvasGraphics Scale => value norm = {norm} value disp = {value}");

                Debug.WriteLine("PJ DrawScale Optimization Type " + optimizationType);
                // Under Minimize the displayed numbers are negated.
                if (optimizationType == OptimizationType.Minimize)
                {
                    value = -1 * value;
                }

                // Label i sits i steps above the bottom. The SetTop below lifts it by its font
                // size so the text ends at that line.
                var currentLabelPosition = new Node2(topLeftCorner.x + width + 5, topLeftCorner.y + height - i * stepHeight);
                var valueText = new TextBlock
                {
                    FontSize = height_per_label,
                    FontWeight = FontWeights.Bold,
                    FontFamily = new FontFamily(labelFontFamily),
                    Text = string.Format("{0:F2}", value),
                    Foreground = new SolidColorBrush(labelColor)
                };
                Canvas.SetTop(valueText,
                    currentLabelPosition.y - height_per_label);
                Canvas.SetLeft(valueText, currentLabelPosition.x);
                Canvas.Children.Add(valueText);
            }

            // if nothing is hovered over dont draw an indicator
            if (currentCrossPos == new Point(Center.x, Center.y)) return;

            var currentValueSampled = canvasPixels[(int)currentCrossPos.Y, (int)currentCrossPos.X].Value;
            Debug.WriteLine($"MZ CanvasGraphics Scale => current value = {currentValueSampled}");

            // A simulated point lying exactly on the cross replaces the sampled value; if several
            // match, the last one wins.
            foreach (var point in allPoints.Where(point => (point.Position - currentCrossPos.ToNode2()).Length() < double.Epsilon))
                currentValueSampled = point.Value;

            Debug.WriteLine($"MZ CanvasGraphics Scale => current value = {currentValueSampled}");
            // Maps the sampled value into the scale's pixel height, with the top clamped at 0. For
            // example, with min 0, max 10, height 200 and value 7.5, the offset is 200 - 0.75*200
            // = 50. Values below min give offsets greater than height with no clamp. When Max
            // equals Min, the value is placed at the bottom, as for min.
            var mappedYvalue = Math.Max(height - (scale.Max > scale.Min ? (currentValueSampled - scale.Min) / (scale.Max - scale.Min) : 0) * height, 0);
            var mappedBottomLeftCorner = new Node2(topLeftCorner.x, topLeftCorner.y + mappedYvalue);
            // The pointer for the sampled value is drawn only when the pixel under the cross has a
            // colour.
            if (canvasPixels[(int)currentCrossPos.Y, (int)currentCrossPos.X].Color != null)
                DrawScalePointer(mappedBottomLeftCorner, width, 2, currentValueSampled);

            //testcase 2
            var currentValueModel = 0;
            //the actual position of the scalepointer will be on the canvas, which lies between the normalized min and normalized max parameters of the scale object
            if (canvasPixels[(int)currentCrossPos.Y, (int)currentCrossPos.X].Color == null && outsideFlag)
            {
                mappedYvalue = Math.Max(height - (scale.Max > scale.Min ? (currentValueModel - scale.Min) / (scale.Max - scale.Min) : 0) * height, 0);
                var mappedBottomLeftCorner_testcase_2 = new Node2(topLeftCorner.x, topLeftCorner.y + mappedYvalue);
                DrawScalePointer(mappedBottomLeftCorner_testcase_2, width, 2, currentValueModel);
            }
            //testcase 2
            if (canvasPixels[(int)currentCrossPos.Y, (int)currentCrossPos.X].Color == null && outsideFlag)
            {
                // outsideColor becomes the scale colour of that same zero value.
                outsideColor =  Visualization.ColorPalettes.GetScaledColor(currentValueModel, scale);
            }
            DrawScaleTitle();
        }

        /// <summary>
        /// Draws a white bar with its top-left at bottomLeftCorner and a value label to its left.
        /// The label sits FontSize + width units left of the bar, 32 for width 20, and is lifted by
        /// half the font size to centre it. The sign flip reads the optimization type from the
        /// component, not from a parameter.
        /// </summary>
        public void DrawScalePointer(Node2 bottomLeftCorner, double width, double height, double value)
        {
            var mapIndicator = new Rectangle
            {
                Width = width,
                Height = height,
                Fill = Brushes.White,
            };

            Canvas.SetTop(mapIndicator, bottomLeftCorner.y);
            Canvas.SetLeft(mapIndicator, bottomLeftCorner.x);
            Canvas.Children.Add(mapIndicator);

            Debug.WriteLine("PJ DrawScalePointer Optimization Type " + MainWindow.GhInOut.Component.optimizationType);
            if (MainWindow.GhInOut.Component.optimizationType == OptimizationType.Minimize)
            {
                value = -1 * value;
            }

            // value text 
            var valueText = new TextBlock()
            {
                FontSize = labelFontSize,
                FontWeight = FontWeights.Bold,
                FontFamily = new FontFamily(labelFontFamily),
                Text = string.Format("{0:F2}", value),
                Foreground = new SolidColorBrush(Colors.White)
            };
            Canvas.SetTop(valueText, bottomLeftCorner.y - (valueText.FontSize / 2));
            Canvas.SetLeft(valueText, bottomLeftCorner.x -
                (valueText.FontSize + width));

            Canvas.Children.Add(valueText);
        }

        /// <summary>
        /// Fixed position: 12 from the top and 45 left of the horizontal middle.
        /// </summary>
        public void DrawScaleTitle()
        {
            // title text 
            var valueText = new TextBlock()
            {
                FontSize = labelFontSize,
                FontWeight = FontWeights.Bold,
                FontFamily = new FontFamily(labelFontFamily),
                Text = String.Format("Objective Value"),
                Foreground = new SolidColorBrush(Colors.White)
            };
            Canvas.SetTop(valueText, 12);
            Canvas.SetLeft(valueText, Canvas.Width / 2 - 45);

            Canvas.Children.Add(valueText);
        }

        /// <summary>
        /// Despite its name, bottomLeftCorner becomes the rectangle's top-left position through
        /// SetTop and SetLeft.
        /// </summary>
        public void DrawRect(Node2 bottomLeftCorner, double width, double height, Color color)
        {
            var brush = new SolidColorBrush(color);
            var rect = new Rectangle
            {
                Width = width,
                Height = height,
                Fill = brush
            };
            Canvas.SetTop(rect, bottomLeftCorner.y);
            Canvas.SetLeft(rect, bottomLeftCorner.x);
            Canvas.Children.Add(rect);
        }

        /// <summary>
        /// The closing point repeats topLeft, so the loop copies only the first four points into
        /// VoidCorners. The polygon is placed at (0, 0), so its points are canvas coordinates. Each
        /// call replaces Void; a polygon from an earlier call stays on the canvas unless RemoveVoid
        /// ran first.
        /// </summary>
        public void DrawVoid(System.Windows.Point topLeft, double width, double height, MainWindow mainWindow)
        {
            var points = new PointCollection
            {
                topLeft,
                new Point(topLeft.X + width, topLeft.Y),
                new Point(topLeft.X + width, topLeft.Y + height),
                new Point(topLeft.X, topLeft.Y + height),
                topLeft
            };
            for (int i = 0; i < points.Count - 1; i++)
            {
                VoidCorners[i] = new Node2(points[i].X, points[i].Y);
            }
            Void = new Polygon
            {
                Points = points,
                Fill = new SolidColorBrush(Color.FromArgb(50, 255, 255, 255)),
                Stroke = new SolidColorBrush(Colors.White),
                StrokeThickness = 0.5
            };

            Canvas.SetTop(Void, 0);
            Canvas.SetLeft(Void, 0);
            Canvas.Children.Add(Void);
        }

        /// <summary>
        /// The polygon starts with an empty point collection, so it shows nothing until points are
        /// added to BigVoid.Points.
        /// </summary>
        public void DrawBigVoid(RbfOptModel model)
        {
            var points = new PointCollection();
            BigVoid = new Polygon
            {
                Points = points,
                Stroke = new SolidColorBrush(Colors.Red),
                StrokeThickness = 1
            };
            Canvas.Children.Add(BigVoid);
        }


        /// <summary>
        /// Removes every child of this canvas, including Void, BigVoid and the radial plot shapes.
        /// The fields still reference them, and the zoom slider on OuterCanvas is not affected.
        /// </summary>
        public void Clear()
        {
            Canvas.Children.Clear();
        }
        public void RemoveVoid()
        {
            Canvas.Children.Remove(Void);
        }
        public void RemoveBigVoid()
        {
            Canvas.Children.Remove(BigVoid);
        }
        /// <summary>
        /// The border first takes the arrow-label size, then is resized to 400 by 50 and placed at
        /// (60, 480).
        /// </summary>
        public void DrawInstructionText()
        {
            var border = new Border
            {
                RenderTransformOrigin = new Point(0.5, 0.5),
                Width = arrowPointBorderWidth,
                Height = arrowPointBorderHeight
            };
            var label = new TextBlock
            {
                Name = labelTextBlockName,
                RenderTransformOrigin = new Point(0.5, 0.5),
                FontSize = labelFontSize,
                FontFamily = new FontFamily(labelFontFamily),
                FontWeight = FontWeights.Bold,
                Text = instructionTextBorderContent,
                Foreground = new SolidColorBrush(Colors.White),
                TextWrapping = TextWrapping.Wrap,
                TextAlignment = TextAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            border.Name = instructionTextBorderName;
            border.Width = instructionTextBorderWidth;
            border.Height = instructionTextBorderHeight;
            border.Child = label;
            Canvas.SetLeft(border, instructionTextBorderX);
            Canvas.SetTop(border, instructionTextBorderY);
            Canvas.Children.Add(border);
        }
        //  The direction of zooming will be informed by whether the variable e evaluated in ZoomSlider_ValueChanged() is higher or lower 
        //  than the actual zoom level of the Border
        public void DrawZoomSlider()
        {
            Canvas zoomSliderCanvas = new Canvas
            {
                Height = zoomSliderCanvasHeight,
                Width = zoomSliderCanvasWidth,
                Name = zoomSliderCanvasName
            };

            var border = new Border
            {
                RenderTransformOrigin = new Point(0.5, 0.5),
                Width = arrowPointBorderWidth,
                Height = arrowPointBorderHeight,
            };
            ToolTip zoomSliderToolTip = new ToolTip
            {
                Name = zoomSliderToolTipName,
                Content = GetZoomSliderToolTipContent(),
            };
            MainWindow.ZoomSliderToolTip = zoomSliderToolTip;
            // Snapping to 0.2 ticks limits values to 0.8, 1.0, ... up to 15.2. Value is set from
            // the current zoom before the ValueChanged handler is attached, so building the slider
            // does not trigger a zoom.
            var zoomSlider = new Slider
            {
                Name = zoomSliderName,
                Orientation = Orientation.Horizontal,
                IsSnapToTickEnabled = true,
                IsSelectionRangeEnabled = true,
                Minimum = 0.8,
                Maximum = 15.2,
                TickPlacement = TickPlacement.None,
                TickFrequency = 0.2,
                ToolTip = zoomSliderToolTip,
                Value = MainWindow.border.zoomFactor,
                Foreground = new SolidColorBrush(Colors.White)
            };
            //slider style
            zoomSlider.Style = (Style)MainWindow.TryFindResource(zoomSliderStyleName);

            // ValueChanged event
            zoomSlider.ValueChanged += ZoomSlider_ValueChanged;
            MainWindow.ZoomSlider = zoomSlider;
            border.Name = zoomSliderBorderName;
            border.Width = zoomSliderTextBorderWidth;
            border.Height = zoomSliderTextBorderHeight;
            border.Child = zoomSlider;
            Canvas.SetLeft(border, zoomSliderTextBorderX);
            Canvas.SetTop(border, zoomSliderTextBorderY);
            Canvas.SetZIndex(border, zoomSliderZIndex);
            zoomSliderCanvas.Children.Add(border);

            MainWindow.OuterCanvas.Children.Add(zoomSliderCanvas);
        }
        /// <summary>
        /// Formats the zoom as a percentage rounded to two decimals, so 1.5 reads "150%". It is
        /// computed once here when the slider is built.
        /// </summary>
        public string GetZoomSliderToolTipContent()
        {
            return "Zoom in and out with mouse wheel. Right-click to reset zoom. " + Environment.NewLine + "Current zoom level is " + (Math.Round(MainWindow.border.zoomFactor, 2) * 100) + "%";
        }

        /// <summary>
        /// Compares the new slider value to the current zoom factor and simulates one wheel step in
        /// that direction; equal values step nothing.
        /// </summary>
        public void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue > MainWindow.border.zoomFactor)
            {
                MainWindow.SimulateMouseWheelScrollUp();
            }
            else if (e.NewValue < MainWindow.border.zoomFactor)
            {
                MainWindow.SimulateMouseWheelScrollDown();
            }
            // Reset to Zoom Level to 100% if the current zoom level is 80% to 99% and the User hit the zoom down function again
            if ((MainWindow.ZoomSlider.Value != MainWindow.border.zoomFactor))
            {
                if (MainWindow.border.zoomFactor < 1)
                {
                    // The zoom border is looked up by the element name "border" inside
                    // OutputBoxMap; if it is not found, only the extra scroll-down runs.
                    ZoomBorder zoomBorder = (ZoomBorder)MainWindow.OutputBoxMap.FindName("border");
                    if (zoomBorder != null)
                    {
                        zoomBorder.ResetZoomOnly();
                    }
                    MainWindow.SimulateMouseWheelScrollDown();
                }
            }
        }

        // I want to set the Axes from outside instead of using intern
        public double[] SetColorRangeInput(List<double> maxList, List<double> minList, OptimizationType optType)
        {
            double minBound = 0;
            double maxBound = 0;
            bool minBoundParsed = double.TryParse(MainWindow.RangeMinInput.Text, out minBound);
            bool maxBoundParsed = double.TryParse(MainWindow.RangeMaxInput.Text, out maxBound);

            switch (optType)
            {
                case OptimizationType.Maximize:
                    // Shows the largest max and smallest min of the data as the limits beside the
                    // inputs.
                    MainWindow.DisplayMaxNumeric.Text = "≤" + Math.Round(maxList.Max(), 2).ToString();
                    MainWindow.DisplayMinNumeric.Text = "≥" + Math.Round(minList.Min(), 2).ToString();

                    if (!minBoundParsed)
                    {
                        minBound = Math.Round(minList.Min(), 2);
                        if (MainWindow.RangeMinInput.Text != "min")
                        {
                            MainWindow.RangeMinInput.Text = "min";
                            ErrorMessage.ShowVOpossumError("Numeric inputs or 'min' only. Color range minimum has been reset.", true);
                        }
                    }
                    if (!maxBoundParsed)
                    {
                        maxBound = Math.Round(maxList.Max(), 2);
                        if (MainWindow.RangeMaxInput.Text != "max")
                        {
                            MainWindow.RangeMaxInput.Text = "max";
                            ErrorMessage.ShowVOpossumError("Numeric inputs or 'max' only. Color range maximum has been reset.", true);
                        }
                    }
                    // Equal bounds also count as invalid, and both bounds are then reset together.
                    if (minBound >= maxBound)
                    {
                        minBound = Math.Round(minList.Min(), 2);
                        maxBound = Math.Round(maxList.Max(), 2);
                        MainWindow.RangeMinInput.Text = "min";
                        MainWindow.RangeMaxInput.Text = "max";
                        ErrorMessage.ShowVOpossumError($"Min input must not be smaller than max input. Current smallest value is {minBound}, current largest value is {maxBound}. Color range has been reset.", true);
                    }
                    break;
                case OptimizationType.Minimize:
                    // Under Minimize the stored values are negated, so the displayed limits flip
                    // sign. The largest stored max becomes the lower display bound and the
                    // smallest stored min becomes the upper one.
                    MainWindow.DisplayMinNumeric.Text = "≤" + (-1 * Math.Round(maxList.Max(), 2)).ToString();
                    MainWindow.DisplayMaxNumeric.Text = "≥" + (-1 * Math.Round(minList.Min(), 2)).ToString();

                    // For example, a largest stored max of 5.123 and a smallest stored min of 1.0
                    // give display bounds -5.12 and -1. The result is then {1, 5.12}.
                    if (!minBoundParsed)
                    {
                        // The unparsed display minimum falls back to the negated largest entry of
                        // maxList, matching the "≤" limit shown above.
                        minBound = -1 * Math.Round(maxList.Max(), 2);
                        if (MainWindow.RangeMinInput.Text != "min")
                        {
                            MainWindow.RangeMinInput.Text = "min";
                            ErrorMessage.ShowVOpossumError("Numeric inputs or 'min' only. Color range minimum has been reset.", true);
                        }
                    }
                    if (!maxBoundParsed)
                    {
                        maxBound = -1 * Math.Round(minList.Min(), 2);
                        if (MainWindow.RangeMaxInput.Text != "max")
                        {
                            MainWindow.RangeMaxInput.Text = "max";
                            ErrorMessage.ShowVOpossumError("Numeric inputs or 'max' only. Color range maximum has been reset.", true);
                        }
                    }
                    Debug.WriteLine($"MZ CanvasGraphis => minBound = {minBound} maxBound = {maxBound}");
                    if (minBound >= maxBound)
                    {
                        minBound = -1 * Math.Round(maxList.Max(), 2);
                        maxBound = -1 * Math.Round(minList.Min(), 2);
                        MainWindow.RangeMinInput.Text = "min";
                        MainWindow.RangeMaxInput.Text = "max";
                        ErrorMessage.ShowVOpossumError($"Min input must not be smaller than max input. Current smallest value is {minBound}, current largest value is {maxBound}. Color range has been reset.", true);
                    }

                    // Converts the display-space bounds back to stored values by negating and
                    // swapping them, so the lower bound still comes first.
                    return new double[2] { -1 * maxBound, -1 * minBound };
            }

            return new double[2] { minBound, maxBound };
        }
        /// <summary>
        /// Converts a Node2 to a WPF Point for DrawPolygon's point collection.
        /// </summary>
        private delegate Point NodeToPoint(Node2 node);

    }
}
