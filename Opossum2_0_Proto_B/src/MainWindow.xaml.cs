/*
 * Builds and drives a window that shows an RBF surrogate model of a Grasshopper optimization as a
 * 2D radial heat map, with a cross that links map positions to the input sliders. The constructor
 * checks the Grasshopper setup, calculates the model and builds two radial mappings. It then calls
 * DrawNewPerformanceMap, which projects the model points, triangulates them and samples a grid
 * inside their convex hull. The grid gets parameters by barycentric interpolation and values from
 * the model, and is then bilinearly filled into CanvasPixels, a [y, x] array. Clicks, drags,
 * radial-plot edits and slider or genepool changes all end in UpdateInterfaceToNewCrossPosition,
 * which redraws both legends and moves the cross. Simulate stores real results in
 * SimulatedPointsNew, and Refresh rebuilds the model and the map from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Opossum2_0_Proto_A;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Geometry;
using System.Threading.Tasks;
using Color = System.Windows.Media.Color;
using System.IO;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Grasshopper.GUI.Base;
using Visualization;

/// <summary>
/// Main Namespace of SuMO project
/// </summary>
namespace Opossum2_0_Proto_B
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        #region Fields
        /// <summary>
        /// Starts true, becomes false only at the end of DrawRadialVisualization once a map exists,
        /// and OnClosed sets it back to true.
        /// </summary>
        public bool IsClosed = true;
        private ProgressBarWindow progressBarWindow;

        /// <summary>
        /// Indicates whether Grasshopper objects are successfully initialized and in a valid state.
        /// </summary>
        public bool GhInitialized;

        /// <summary>
        /// Indicates whether the RbfOptModel is updated.
        /// </summary>
        public bool ModelCalculated;

        /// <summary>
        /// Array of nodes representing the corner points of the convex hull of the mapped points in 2D space.
        /// </summary>
        private Node2[] _convexHull;

        /// <summary>
        /// Polygon representing the convex hull.
        /// </summary>
        private System.Windows.Shapes.Polygon _convexPolygon;

        /// <summary>
        /// The 2D position of currently handled point (e.g., most recent evaluated or clicked on canvas).
        /// </summary>
        public Node2 CurrentPosition;

        /// <summary>
        /// The 2D position of the center of the graphical representation of mapped parameters and objective values.
        /// This position is used to center the ZoomBorder.
        /// </summary>
        public Node2 MapCenterForZoomBorder;

        /// <summary>
        /// Array of corner points for each dimension, used for graphical representation and interpolation contouring.
        /// </summary>
        public Node2[] GlobalCornerPoints;

        /// <summary>
        /// Labels corresponding to the corner points, used for axis labeling in graphical representations.
        /// </summary>
        public string[] GlobalLabels;

        /// <summary>
        /// Slider used to control the zoom level.
        /// </summary>
        public Slider ZoomSlider;
        /// <summary>
        /// ToolTip displayed by ZoomSlider
        /// </summary>
        public ToolTip ZoomSliderToolTip;

        /// <summary>
        /// A list containing all points that have been simulated.
        /// </summary>
        public List<SimulatedPoint> SimulatedPointsAll;

        /// <summary>
        /// A list containing all points that have been 'newly' simulated.
        /// </summary>
        public List<SimulatedPoint> SimulatedPointsNew = new List<SimulatedPoint>();

        /// <summary>
        /// Stores the best simulated point found.
        /// </summary>
        public SimulatedPoint BestSimulatedPoint;

        /// <summary>
        /// A 2D array storing pixel information for the current canvas.
        /// </summary>
        public PixelInfo[,] CanvasPixels
        {
            // Indexed [row = y, column = x] in canvas pixel units. Only DrawNewPerformanceMap
            // replaces the whole array; SimulateButton_Click overwrites single cells.
            get; private set;
        }

        /// <summary>
        /// Stores the color scale settings for visualization.
        /// </summary>
        public ColorScale Colorscale { get; private set; }

        /// <summary>
        /// Represents the cross graphic that visualizes the current position within the UI.
        /// </summary>
        private Canvas _positionCross;
        
        /// <summary>
        /// Handles Grasshopper input/output operations.
        /// </summary>
        public readonly GrasshopperInOut GhInOut;

        /// <summary>
        /// Handles radial mapping for chart-based visualization.
        /// </summary>
        private RadialMapping _mapping;

        /// <summary>
        /// Used to map the coordinates for the legend radial bars.
        /// </summary>
        private readonly RadialMapping _legendRadialMapping;

        private int _logWidth = 100000;

        /// <summary>
        /// Width of each step cell at which values are evaluated - effectively downsampling the map.
        /// </summary>
        public const int GlobalWidthStepSize = 4;

        /// <summary>
        /// Pixels are size of a cell/step in x- and y- dimension - Extends the upsampling of the map.
        /// </summary>
        public const int MapResolutionFactor = 9;

        /// <summary>
        /// Handles drawing the polar coordination radial graph map.
        /// </summary>
        public readonly CanvasGraphics CanvasGraphicsMap;

        /// <summary>
        /// Handles drawing the left side linear scale legend of the map.
        /// </summary>
        private readonly CanvasGraphics _canvasGraphicsLegend;

        /// <summary>
        /// Handles drawing the right side radial coordinates legends.
        /// </summary>
        private readonly CanvasGraphics _canvasRadialPlot;

        /// <summary>
        /// Color palette being used for the heatmap visualization.
        /// </summary>
        public readonly Visualization.ColorPalettes.Palettes Palette = Visualization.ColorPalettes.Palettes.Cube1;

        /// <summary>
        /// Represents the currently loaded model used for interpolation.
        /// </summary>
        public RbfOptModel Model;

        /// <summary>
        /// Dictionary of evaluated pixels by canvas position.
        /// </summary>
        public Dictionary<Node2, PixelInfo> PixelInfoDictionary;

        /// <summary>
        /// Side length of cross graphic in px units
        /// </summary>
        private const int CrossSize = 20;

        /// <summary>
        /// OpossumPlugin Component containing the optimization.
        /// </summary>
        private readonly OptComponent _component;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// Sets up the UI, initializes Grasshopper inputs/outputs, and prepares visualization elements.
        /// </summary>
        /// <param name="component">The Opossum plugin component that contains the optimization problem.</param>
        public MainWindow(OptComponent component)
        {
            // Each timed stage below is bracketed by a BeginLog/EndLog pair that share one of
            // these variables, passed by ref.
            Stopwatch windowConstructWatch = null;
            Stopwatch initializeTimer = null;
            Stopwatch setupGHTimer = null;
            Stopwatch setupCanvasTimer = null;
            Stopwatch setupModelTimer = null;
            Stopwatch setupMapping = null;
            Stopwatch drawingContoursAndTriangles = null;

            // Stored first because CalculateRbfModel and the colour-scale code read the
            // optimization type and model from this component.
            this._component = component;

            Utilities.BeginLog("BEGIN MainWindow / OptimizationComponent / InitializeComponent", ref initializeTimer);
            // Must run before any access to the XAML-generated elements such as OutputBoxMap,
            // border or the range inputs used below.
            InitializeComponent();
            Utilities.EndLog("END MainWindow / OptimizationComponent / InitializeComponent", ref initializeTimer);

            Utilities.BeginLog("BEGIN MainWindow / OptimizationComponent / Setup Grasshopper", ref setupGHTimer);
            // Each failed check below shows its own message and returns early. GhInitialized and
            // ModelCalculated then stay false, and the CanvasGraphics fields, Model and both
            // mappings are left unset.
            GhInOut = new GrasshopperInOut(component);

            // A null DocumentPath is rejected here because EraseTextFiles later takes its folder
            // for the temporary model files.
            if (GhInOut.DocumentPath == null)
            {
                ErrorMessage.ShowVOpossumError("Sorry. Please save Grasshopper Document first.");
                return;
            }

            // Because of short-circuit evaluation, SetOutput runs only after SetInputs has
            // succeeded.
            if (!GhInOut.SetInputs() || !GhInOut.SetOutput())
            {
                {
                    ErrorMessage.ShowVOpossumError("Sorry. Unable to get Opossum variables and / or objective.");
                    return;
                }
            }

            // Only one objective is supported; later code reads just the first objective value.
            if (GhInOut.IsMultiObjective)
            {
                ErrorMessage.ShowVOpossumError("Sorry. Currently, VOpossum only works with single objective models.");
                return;
            }

            if (!GhInOut.SetSimulators())
            {
                ErrorMessage.ShowVOpossumError("Sorry. Please connect a Simulator to Opossum and try again.");
                return;
            }

            // The simulators stay disabled while the window is open. OnClosed and the failure
            // paths of CalculateRbfModel enable them again, and SimulateButton_Click enables them
            // only for the span of one simulation.
            GhInOut.DisableSimulators();

            // Set only after every Grasshopper check above has passed.
            GhInitialized = true;
            Utilities.EndLog("END MainWindow / OptimizationComponent / Setup Grasshopper", ref setupGHTimer);


            Utilities.BeginLog("BEGIN MainWindow / OptimizationComponent / Create Canvas Graphics", ref setupCanvasTimer);
            // Three independent drawing surfaces: the heat map, the linear colour legend on the
            // left and the radial axis plot on the right.
            CanvasGraphicsMap = new CanvasGraphics(OutputBoxMap, this);
            _canvasGraphicsLegend = new CanvasGraphics(OutputBoxLinearScale, this);
            _canvasRadialPlot = new CanvasGraphics(OutputBoxRadialScale, this);
            Utilities.EndLog("END MainWindow / OptimizationComponent / Create Canvas Graphics", ref setupCanvasTimer);

            Utilities.BeginLog("BEGIN MainWindow / OptimizationComponent / Calculate RBF", ref setupModelTimer);
            // On failure CalculateRbfModel has already shown the error and re-enabled the
            // simulators, so the constructor only stops here with ModelCalculated still false.
            if (!CalculateRbfModel())
            {
                return;
            }
            ModelCalculated = true;
            Debug.WriteLine($"MZ: Model = {Model}");
            Utilities.EndLog("END MainWindow / OptimizationComponent / Calculate RBF", ref setupModelTimer);

            Utilities.BeginLog("BEGIN MainWindow / OptimizationComponent / Get RadViz Mapping", ref setupMapping);
            // Both mappings use the same model but are sized to their own canvases, so one
            // parameter vector lands at different coordinates in each. The legend mapping also
            // gets 25 extra units of height and false for its fifth argument.
            _mapping = new RadialMapping(false, Model, new Node2(0, 0), new Node2(CanvasGraphicsMap.Width, CanvasGraphicsMap.Height), true, CrossSize, 0.8);
            _legendRadialMapping = new RadialMapping(false, Model, new Node2(0, 0), new Node2(_canvasRadialPlot.Width, _canvasRadialPlot.Height + 25), false, CrossSize, 0.8);
            Utilities.EndLog("END MainWindow / OptimizationComponent / Get RadViz Mapping", ref setupMapping);

            Utilities.BeginLog("BEGIN MainWindow / OptimizationComponent / DrawNewPerformanceMap", ref drawingContoursAndTriangles);
            // Draws the map, creates the cross and places it on the best simulated point;
            // CanvasPixels, _convexHull and BestSimulatedPoint are valid only after this call.
            DrawNewPerformanceMap(CanvasGraphicsMap, _mapping, Palette);
            Utilities.EndLog("END MainWindow / OptimizationComponent / DrawNewPerformanceMap", ref drawingContoursAndTriangles);

            // The zoom slider is added after the map so it sits on a canvas that already holds the
            // bitmap.
            CanvasGraphicsMap.DrawZoomSlider();

            // Gives the zoom border a back reference to this window.
            this.border.mainWindow = this;
        }
        #endregion


        #region Utilities

        /// <summary>
        /// Handles logic when window is closed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            // Undoes what the constructor and SetupPositionCross set up: slider domains, event
            // handlers and disabled simulators, then removes the temporary text files.
            IsClosed = true;
            base.OnClosed(e);
            List<decimal> lowerBounds = new List<decimal>();
            List<decimal> upperBounds = new List<decimal>();
            lowerBounds.Clear();
            upperBounds.Clear();

            // VOpossum changes the solver settings. Now we are setting them back to their original values
            lowerBounds.AddRange(Model.LowerBounds.Select(par => Convert.ToDecimal(par)));
            // SetSliderDomains takes decimals, so both bound arrays are converted element by
            // element and keep the model's variable order.
            upperBounds.AddRange(Model.UpperBounds.Select(par => Convert.ToDecimal(par)));
            GhInOut.SetSliderDomains(lowerBounds, upperBounds);
            // Removes the handlers added in SetupPositionCross so slider and genepool changes
            // after closing no longer reach this window.
            foreach (var slider in GhInOut.Sliders) slider.Slider.ValueChanged -= MoveCrossToSlider;
            foreach (var genepool in GhInOut.Genepools) genepool.SolutionExpired -= MoveCrossToGenepool;
            // Restores the simulators that the constructor disabled.
            GhInOut.EnableSimulators();
            // With the default arguments all four point and value files are deleted.
            EraseTextFiles();
        }

        /// <summary>
        /// Deletes the four temporary model text files beside the Grasshopper document. erasePtFile
        /// selects the two point files and eraseValFile the two value files.
        /// </summary>
        private void EraseTextFiles(bool erasePtFile = true, bool eraseValFile = true)
        {
            // DocumentPath is known to be non-null here, because the constructor returns before
            // any map is built when it is null.
            var documentFolder = Path.GetDirectoryName(GhInOut.DocumentPath);
            var newPtPath = Path.Combine(documentFolder, "new_model_points.txt");
            var addPtPath = Path.Combine(documentFolder, "add_model_points.txt");
            var addValPath = Path.Combine(documentFolder, "add_model_values.txt");
            var newValPath = Path.Combine(documentFolder, "new_model_values.txt");

            if (erasePtFile)
            {
                // File.Delete does not throw when the file is absent, so a missing file is skipped
                // without error.
                File.Delete(newPtPath);
                File.Delete(addPtPath);
            }
            if (eraseValFile)
            {
                File.Delete(newValPath);
                File.Delete(addValPath);
            }
        }

        #endregion
        #region Initialization

        /// <summary>
        /// Calculates the Radial Basis Function (RBF) optimization model.
        /// </summary>
        /// <returns>True if successfully initialized; otherwise, false.</returns>
        private bool CalculateRbfModel()
        {
            // Builds a model object from the component folder, the document path and the fixed
            // model name; it becomes the window's Model only if every check below passes.
            RbfOptModel opossumModel = new RbfOptModel(GhInOut.ComponentFolder, GhInOut.DocumentPath,
                GrasshopperInOut.ModelName);

            bool modelInitialized = false;
            bool modelRead = false;
            // Cleared first so that every failing path leaves Model null; RefreshButton_OnClick
            // puts the previous model back itself.
            Model = null;

            try
            {
                // Reads the RbfOpt model from the Opossum component; an ArgumentException here is
                // reported as a changed model that must be reconnected.
                modelRead = opossumModel.GetRbfOptCompModel(_component);
            }
            catch (ArgumentException)
            {
                ErrorMessage.ShowVOpossumError("Opossum Model was updated. Please reconnect Result to VOpossum.");
                GhInOut.EnableSimulators();
                // Returns false with Model null and the simulators enabled again.
                return modelInitialized;
            }

            // Both rejection branches enable the simulators again, because the window will not use
            // them.
            if (!modelRead)
            {
                ErrorMessage.ShowVOpossumError("Sorry. Currently, VOpossum only works with RbfOpt Models.");
                GhInOut.EnableSimulators();
            }
            else if (!(opossumModel.DimensionN > 2))
            {
                // Reached when DimensionN is 2 or less, so a model needs at least three variables
                // to be accepted.
                ErrorMessage.ShowVOpossumError("Sorry. Currently, VOpossum only works for models with at least three variables.");
                GhInOut.EnableSimulators();
            }
            else
            {
                // The only path that sets Model and returns true.
                Model = opossumModel;
                modelInitialized = true;
            }

            return modelInitialized;
        }
        
        #endregion
        #region Canvas

        /// <summary>
        /// Renders a completely new performance map, displaying parameter distribution and optimization values.
        /// </summary>
        /// <param name="canvas">The graphical canvas for drawing.</param>
        /// <param name="mapping">Radial mapping used for coordinate transformation.</param>
        /// <param name="palette">Color palette used for rendering.</param>
        private void DrawNewPerformanceMap(CanvasGraphics canvas, RadialMapping mapping, Visualization.ColorPalettes.Palettes palette)
        {
            // Runs the full redraw in a fixed order: background and points, then the cross, then
            // placing the cross on the best point, then the radial plot.
            Stopwatch drawVisualizationTimer = null;
            Stopwatch setupCrossTimer = null;
            Stopwatch setPositionBestTimer = null;
            Stopwatch drawPlotTimer = null;

            Utilities.BeginLog("BEGIN MainWindow / DrawNewPerformanceMap / DrawRadialVisualization", ref drawVisualizationTimer);
            // Clears the map canvas before a new bitmap and new shapes are added to it.
            canvas.Clear();
            Debug.WriteLine($"MZ: sim points new => {SimulatedPointsNew.Count}");
            // DrawRadialBackgroundAsync returns an already completed task, so the awaited call
            // finishes synchronously and Result returns at once without blocking.
            CanvasPixels = DrawRadialVisualization(canvas, Model, mapping, palette).Result;
            Utilities.EndLog("END MainWindow / DrawNewPerformanceMap / DrawRadialVisualization", ref drawVisualizationTimer);
           
            Utilities.BeginLog("BEGIN MainWindow / DrawNewPerformanceMap / SetupPositionCross", ref setupCrossTimer);
            // The cross must be created after DrawRadialVisualization, because it uses
            // BestSimulatedPoint, _convexPolygon and _convexHull, which that call sets.
            _positionCross = SetupPositionCross(CanvasGraphicsMap);
            Utilities.EndLog("END MainWindow / DrawNewPerformanceMap / SetupPositionCross", ref setupCrossTimer);

            Utilities.BeginLog("BEGIN MainWindow / DrawNewPerformanceMap / SetCrossPositionBest", ref setPositionBestTimer);
            Utilities.EndLog("END MainWindow / DrawNewPerformanceMap / SetCrossPositionBest", ref setPositionBestTimer);
            // Moves the sliders to the interpolated parameters of the best point and places the
            // cross there, which also sets CurrentPosition for the next step.
            SetCrossPositionBest();

            Utilities.BeginLog("BEGIN MainWindow / DrawNewPerformanceMap / DrawRadialPlot", ref drawPlotTimer);
            // Uses the CurrentPosition that SetCrossPositionBest has just set.
            DrawRadialPlot(CurrentPosition.ToWpfPoint());
            Utilities.EndLog("END MainWindow / DrawNewPerformanceMap / DrawRadialPlot", ref drawPlotTimer);
        }

        /// <summary>
        /// Enables selection of points on the canvas.
        /// </summary>
        private void SetSelection()
        {
            DragAndDropSelection selection = new DragAndDropSelection(CanvasGraphicsMap, _convexPolygon, this);
        }

        /// <summary>
        /// Renders the Cross graphic indicating the current position.
        /// </summary>
        /// <param name="canvasGraphics">canvas of the performance map</param>
        /// <returns>The rendered cross canvas.</returns>
        private Canvas SetupPositionCross(CanvasGraphics canvasGraphics)
        {
            // The cross is drawn first on the best simulated point, then moved by every later
            // position update.
            Canvas positionCross = canvasGraphics.DrawCross(BestSimulatedPoint.Position, CrossSize, stroke: 2.5, strokeColor: Colors.White);

            // DrawRadialVisualization makes a new transparent polygon on each redraw, so each
            // polygon gets this click handler once.
            _convexPolygon.MouseLeftButtonDown += ConvexHullLeftMouseClick;
            // The drag control receives the cross, the hull corners, this window and the cross
            // size.
            DragAndDropControl control = new DragAndDropControl(positionCross, _convexHull, this, CrossSize);
            // Any slider change or genepool expiry moves the cross to the mapped current inputs.
            // Each redraw comes here again, so a handler is removed before it is added; OnClosed
            // removes them.
            foreach (var slider in GhInOut.Sliders)
            {
                slider.Slider.ValueChanged -= MoveCrossToSlider;
                slider.Slider.ValueChanged += MoveCrossToSlider;
            }
            foreach (var genepool in GhInOut.Genepools)
            {
                genepool.SolutionExpired -= MoveCrossToGenepool;
                genepool.SolutionExpired += MoveCrossToGenepool;
            }

            // Stored by the caller in _positionCross, which UpdateInterfaceToNewCrossPosition
            // moves with Canvas.SetLeft and SetTop.
            return positionCross;
        }
        
        /// <summary>
        /// legend axes and bar
        /// </summary>
        /// <param name="crossPosition">Current position of Cross graphic.</param>
        public void SetScaleBar(Point crossPosition)
        {
            // Redraws the left legend from scratch on each call. It passes the pixel grid, the
            // current ColorScale, the cross position, all simulated points and the optimization
            // type, so the legend can mark the value under the cross.
            OutputBoxLinearScale.Background = Brushes.Black;
            _canvasGraphicsLegend.Clear();
            // DrawScale can set the legend's outsideFlag and outsideColor, which UpdateRadialPlot
            // reads right after this call.
            _canvasGraphicsLegend.DrawScale(CanvasPixels, new Node2(_canvasGraphicsLegend.Width * 0.5 - 10, 35), 20, 210, Colorscale, Colors.White, crossPosition, SimulatedPointsAll, Model, GhInOut.Component.optimizationType);
        }

        /// <summary>
        /// drawing the radial plots
        /// </summary>
        /// <param name="crossPosition">Current position of Cross graphic.</param>
        public void DrawRadialPlot(Point crossPosition)
        {
            // Rebuilds the whole radial plot: axes from the model bounds and, once the cross has
            // moved, the slider graphics.
            OutputBoxRadialScale.Background = Brushes.Black;
            _canvasRadialPlot.Clear();

            List<double[]> cornerPointsLegend = new List<double[]>();

            // Corner point i has the upper bound in dimension i and lower bounds elsewhere. For
            // example, with lower (0,0,0) and upper (1,2,3) the corners are (1,0,0), (0,2,0) and
            // (0,0,3).
            for (int i = 0; i < Model.DimensionN; i++)
            {
                var currentLPoint = new double[Model.DimensionN];

                for (int j = 0; j < Model.DimensionN; j++)
                {
                    if (i == j)
                        currentLPoint[j] = Model.UpperBounds[j];
                    else
                        currentLPoint[j] = Model.LowerBounds[j];
                }
                cornerPointsLegend.Add(currentLPoint);
            }

            foreach (var x in Model.LowerBounds) Debug.WriteLine($"MZ: Model Lower Bounds = {x}");
            // The mapped lower-bound vector is the common origin from which all legend axes start.
            var mappedOLegend = _legendRadialMapping.MapPoint(Model.LowerBounds);
            var mappedCPLegend = _legendRadialMapping.MapPoints(cornerPointsLegend);

            // Mapping slider values only if the next available 2D coordinate is not of overlapping color

            var mappedSliderPoints = new List<Node2>();
            // May be null, in which case no slider points are mapped and only the axes and colour
            // are used.
            var parametersSlider = GhInOut.GetSliderValuesDouble();
            

            // The cross position is truncated to an index, so (12.7, 40.2) reads CanvasPixels[40,
            // 12]. Pixels without a colour fall back to Transparent.
            var csliderColor = CanvasPixels[(int)crossPosition.Y, (int)crossPosition.X].Color ?? Colors.Transparent;
            if (parametersSlider != null)
            {
                // Builds one point per axis with the slider value in dimension i and lower bounds
                // elsewhere. With lower (0,0,0) and sliders (0.5,1,2), axis 1 gets (0,1,0), which
                // marks the slider's position along that axis.
                for (int i = 0; i < Model.DimensionN; i++)
                {
                    var currentSPoint = new double[Model.DimensionN];

                    for (int j = 0; j < Model.DimensionN; j++)
                    {
                        if (i == j)
                            currentSPoint[j] = parametersSlider[j];
                        else
                            currentSPoint[j] = Model.LowerBounds[j];
                    }
                    var mappedSliderPoint = _legendRadialMapping.MapPoint(currentSPoint);
                    mappedSliderPoints.Add(mappedSliderPoint);
                }
            }
            _canvasRadialPlot.DrawLegendAxes(mappedOLegend, mappedCPLegend, Colors.White);
            // The radial graphics are drawn only once the cross has left the default position
            // (0,0).
            if (CurrentPosition != new Node2(0, 0))
            {
                _canvasRadialPlot.DrawRadialPlotGraphics(mappedOLegend, mappedCPLegend, mappedSliderPoints, csliderColor);
            }
        }

        /// <summary>
        /// draw graphic axes updates
        /// </summary>
        /// <param name="crossPosition">Current position of Cross graphic.</param>
        public void UpdateRadialPlot(Point crossPosition)
        {
            
            // Lighter than DrawRadialPlot: keeps the axes and only updates the slider points and
            // their colour.
            var parametersSlider = GhInOut.GetSliderValuesDouble();

            // Falls back to Gray here, whereas DrawRadialPlot uses Transparent, for pixels without
            // a colour.
            var cSliderColor = CanvasPixels[(int)crossPosition.Y, (int)crossPosition.X].Color ?? Colors.Gray;

            // The flag is set by the legend drawing in SetScaleBar, which runs just before this
            // call. It is reset after use so the outside colour applies only to this update.
            if (_canvasGraphicsLegend.outsideFlag)
            {
                Debug.WriteLine("PJ UpdateRadialPlot outside normal range " + _canvasGraphicsLegend.outsideFlag.ToString() + " " + _canvasGraphicsLegend.outsideColor.ToString());
                cSliderColor = _canvasGraphicsLegend.outsideColor;
                _canvasGraphicsLegend.outsideFlag = false;
            }

            // Map slider values only if the next available 2D coordinate is not of overlapping color
            var mappedSliderPoints = new List<Node2>();

            if (parametersSlider != null)
            {
                for (int i = 0; i < Model.DimensionN; i++)
                {
                    var currentSPoint = new double[Model.DimensionN];
                    for (int j = 0; j < Model.DimensionN; j++)
                    {
                        if (i == j)
                            currentSPoint[j] = parametersSlider[j];
                        else
                            currentSPoint[j] = Model.LowerBounds[j];
                    }

                        // Same per-axis construction as in DrawRadialPlot: slider value in
                        // dimension i, lower bounds in all other dimensions.
                        var mappedSliderPoint = _legendRadialMapping.MapPoint(currentSPoint);
                        mappedSliderPoints.Add(mappedSliderPoint);
                    
                }
            }
            _canvasRadialPlot.UpdateRadialPlotGraphics(mappedSliderPoints, cSliderColor);
        }

        /// <summary>
        /// draw graphics update based on mouse scroll wheel at radial plots
        /// </summary>
        /// <param name="par"></param>
        /// <param name="axisNumber"></param>
        public void SetParameterFromRadialPlot(double par, int axisNumber)
        {
            // par is a fraction of the axis: with lower 10, upper 30 and par 0.25 the new value is
            // 10 + 20 * 0.25 = 15.
            var lb = Model.LowerBounds[axisNumber];
            var ub = Model.UpperBounds[axisNumber];
            var newParameter = new decimal(lb + (ub - lb) * par);
            var parameters = GhInOut.GetSliderValues();

            // Integer variables are rounded with Math.Round on decimal, which rounds halves to
            // even, so 2.5 becomes 2 and 3.5 becomes 4.
            var isInteger  = GhInOut.Variables[axisNumber].Integer;
            parameters[axisNumber] = isInteger ? Math.Round(newParameter) : newParameter;

            // Only the chosen axis changes; every other variable keeps its current slider value.
            GhInOut.NewSolution(parameters);

            // The updated parameter vector is projected with the main map's mapping to find where
            // the cross must go.
            var mappedParams = _mapping.MapPoint(parameters.Select(value => (double)value).ToArray());
            UpdateInterfaceToNewCrossPosition(mappedParams.ToWpfPoint());
        }

        /// <summary>
        ///  updates graphics over convex hull polygons
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void ConvexHullLeftMouseClick(object sender, MouseEventArgs args)
        {
            // The position is taken relative to the hull polygon, which is drawn from origin
            // (0,0), and is then used directly as a CanvasPixels index.
            Point pos = args.GetPosition(_convexPolygon);
            // The sliders are set from the clicked pixel first, then the cross and legends follow
            // the same position.
            UpdateSlidersInterpolation(pos);
            UpdateInterfaceToNewCrossPosition(pos);
        }

        /// <summary>
        /// update UpdateInterfaceToNewCrossPosition() with the best simulated point
        /// </summary>
        private void SetCrossPositionBest()
        {
            // The best point's canvas position is used both to read interpolated parameters for
            // the sliders and to place the cross.
            UpdateSlidersInterpolation(new Point(BestSimulatedPoint.Position.x, BestSimulatedPoint.Position.y));
            UpdateInterfaceToNewCrossPosition(new Point(BestSimulatedPoint.Position.x, BestSimulatedPoint.Position.y));
        }

        /// <summary>
        /// moves cross ton new slider value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MoveCrossToSlider(object sender, GH_SliderEventArgs e)
        {
            // Projects the current slider values with the map's mapping, so a slider edit moves
            // the cross to the matching map position.
            var realPosition = _mapping.MapPoint(GhInOut.GetSliderValuesDouble());
            UpdateInterfaceToNewCrossPosition(new Point(realPosition.x, realPosition.y));
        }

        /// <summary>
        /// Same as MoveCrossToSlider but fired when a genepool's solution expires; the position
        /// still comes from GetSliderValuesDouble.
        /// </summary>
        private void MoveCrossToGenepool(object sender, GH_SolutionExpiredEventArgs e)
        {
            var realPosition = _mapping.MapPoint(GhInOut.GetSliderValuesDouble());
            UpdateInterfaceToNewCrossPosition(new Point(realPosition.x, realPosition.y));
        }


        /// <summary>
        ///  used to update all graphics components after move of cross
        /// </summary>
        /// <param name="newPosition"></param>
        public void UpdateInterfaceToNewCrossPosition(Point newPosition)
        {
            // SetScaleBar must run before UpdateRadialPlot, because the radial plot reads the
            // outside flag and colour that the legend drawing sets.
            SetScaleBar(newPosition);
            UpdateRadialPlot(newPosition);

            // The cross canvas is placed at the new position as given, without further offset
            // here.
            Canvas.SetLeft(_positionCross, newPosition.X);
            Canvas.SetTop(_positionCross, newPosition.Y);
            // Stored last. SimulateButton_Click uses it both as the point to simulate and as the
            // CanvasPixels cell to overwrite.
            CurrentPosition = newPosition.ToNode2();
        }

        /// <summary>
        /// update sliders positions 
        /// </summary>
        /// <param name="pos"></param>
        public void UpdateSlidersInterpolation(Point pos)
        {
            // Reads the parameters stored for the pixel under the position. Pixels outside the
            // hull or never filled keep a default PixelInfo with null Parameters, so the sliders
            // stay unchanged.
            var parameters = CanvasPixels[(int)pos.Y, (int)pos.X].Parameters;
            if (parameters == null) return;
            IList<decimal> newValues = new List<decimal>();
            for (int i = 0; i < parameters.Length; i++)
            {
                if (GhInOut.Variables[i].Integer)
                {

                    // The cast truncates toward zero, so 3.9 becomes 3 and -1.5 becomes -1;
                    // SetParameterFromRadialPlot rounds instead.
                    int parameter = (int)parameters[i];
                    newValues.Add((decimal)parameter);
                }
                else
                {
                    double parameter = parameters[i];
                    newValues.Add((decimal)parameter);
                }
            }

            // Sends all values at once, in the model's variable order, as a new solution to
            // Grasshopper.
            GhInOut.NewSolution(newValues);
         }

        /// <summary>
        /// update sliders position for simulated parameters
        /// </summary>
        /// <param name="param"></param>
        public void UpdateSlidersSimulated(double[] param)
        {
            // Converts the stored simulated parameters directly, without rounding integer
            // variables.
            if (param == null) return;
            IList<decimal> newValues = param.Select(par => (decimal)par).ToList();
            GhInOut.NewSolution(newValues);
        }
        #region Performance Map Drawing

        /// <summary>
        /// Asynchronously draws the RBF visualization canvas.
        /// </summary>
        private async Task<PixelInfo[,]> DrawRadialVisualization(CanvasGraphics canvasGraphicsMap, RbfOptModel model,
            RadialMapping mapping, Visualization.ColorPalettes.Palettes palette)
        {
            // Finishes the map after the background is computed. It adds the bitmap, the clickable
            // hull polygon, the labelled axes and the simulated points, then sets
            // BestSimulatedPoint.
            Stopwatch drawWatch = null;
            Stopwatch drawPointsWatch = null;
            

            // Second clear of the same canvas; DrawNewPerformanceMap has already cleared it before
            // calling here.
            canvasGraphicsMap.Clear();

            Utilities.BeginLog("BEGIN MainWindow / DrawRadialVisualization / DrawVisualizationTaskAsync", ref drawWatch);
            Debug.WriteLine($"MZ: sim points new => {SimulatedPointsNew.Count}");
            // The awaited task is already complete, so the rest of this method continues at once
            // on the same thread.
            var results = await DrawRadialBackgroundAsync(model, mapping, palette, canvasGraphicsMap);
            Utilities.EndLog("END MainWindow / DrawRadialVisualization / DrawVisualizationTaskAsync", ref drawWatch);
            Debug.WriteLine($"Results {results}");

            // Unpacks the positional result list by index: 0 pixels, 1 mapped origin, 2 mapped
            // corner points, 3 image. The order must match the list built at the end of
            // DrawRadialBackgroundAsync.
            var canvasPixels = results[0] as PixelInfo[,];

            var mappedOrigin = (Node2)results[1];
            Debug.WriteLine($"MZ: mappedOG = {mappedOrigin}");
            var mappedCornerPts = results[2] as Node2[];
            var image = results[3] as System.Windows.Controls.Image;
            

            // The mapped lower-bound vector doubles as the point the zoom border centres on.
            MapCenterForZoomBorder = mappedOrigin;
            GlobalCornerPoints = mappedCornerPts;
            Debug.WriteLine("1");
            // Added before the polygon, axes and points, so those later children are drawn on top
            // of the bitmap.
            canvasGraphicsMap.Canvas.Children.Add(image);

            OutputBoxMap.Background = Brushes.Black;

            Debug.WriteLine("2");
            // A fully transparent polygon over the convex hull that only serves as a click target;
            // SetupPositionCross attaches its left-click handler.
            _convexPolygon = CanvasGraphicsMap.DrawPolygon(new Node2(0, 0), _convexHull, 0, Colors.Transparent,
                Colors.Transparent);
            Debug.WriteLine("3");

            // An empty NickName falls back to the slider's ImpliedNickName.
            var labelsSlider = GhInOut.Sliders.Select(slider =>
            {
                if (slider.NickName != "" )
                {
                    return slider.NickName;
                }
                else
                {
                    return slider.ImpliedNickName;
                }
            }).ToArray();

            List<string> geneLabels = new List<string>();
            // Each gene gets a label built from the pool's nickname, its pool index and its gene
            // index. A pool "Pool" at index 1 with two genes gives "Pool1 - G0" and "Pool1 - G1".
            for (int i = 0; i < GhInOut.Genepools.Count; i++)
            {
                var gp = GhInOut.Genepools[i];
                string name = gp.NickName + $"{i} - ";
                for (int y = 0; y < gp.Count; y++)
                {
                    string nickName = name +"G" + $"{y}";
                    geneLabels.Add(nickName);
                }
            }
            // Slider labels come first, then gene labels, and DrawAxes receives them together with
            // the mapped corner points in that order.
            var labels = labelsSlider.Concat(geneLabels.ToArray()).ToArray();
            foreach (var label in labels)
            {
                Debug.WriteLine("MZ Label => " + label);
            }
            GlobalLabels = labels;
            Debug.WriteLine("Mapped Corner Points: " + mappedCornerPts.Count());
            canvasGraphicsMap.DrawAxes(mappedOrigin, mappedCornerPts, Colors.White, labels);

            canvasGraphicsMap.CornerPoints = mappedCornerPts;
            Utilities.BeginLog("BEGIN MainWindow / DrawRadialVisualization / DrawPoints", ref drawPointsWatch);
            // Creates the simulated-point markers from the vertex dictionary, which holds the
            // model points plus any newly simulated points.
            SimulatedPointsAll = canvasGraphicsMap.DrawPoints(PixelInfoDictionary, this);
            Debug.WriteLine($"Number of sim Points: {SimulatedPointsAll.Count}");
            Utilities.EndLog("END MainWindow / DrawRadialVisualization / DrawPoints", ref drawPointsWatch);
            // The best point is whatever DrawPoints placed last; Last() throws if the list is
            // empty.
            BestSimulatedPoint = SimulatedPointsAll.Last();
            // Marks the window as having a drawn map.
            IsClosed = false;

            return canvasPixels;
        }

        /// <summary>
        /// Remove the outlying values. This may result in discontinuities near the hull corners.
        /// Should be used to improve contour drawing. 
        /// </summary>
        /// <param name="pixelInfos"></param>
        /// <returns></returns>
        private List<PixelInfo> RemoveExtremes(PixelInfo[] pixelInfos)
        {
            Debug.WriteLine("MZ: try to remove stuff");

            var optType = _component.optimizationType;
            var pixels = pixelInfos.Select(pixel => pixel.Value).ToList();
            pixels.Sort();
            int count = pixels.Count();

            Debug.WriteLine($"MZ: before removing {count} nodes, value von n1 = {pixels[0]}");

            List<double> pixelsd = new List<double>();
            List<double> pixelsu = new List<double>();

            var median = Utilities.GetMedian(pixels);
            Debug.WriteLine($"MZ RemoveExtremes(): var med => {median}");

            for (int i = 0; i < count; i++)
            {
                if (pixels[i] < median)
                {
                    pixelsd.Add(pixels[i]);
                }
                else
                {
                    pixelsu.Add(pixels[i]);
                }
            }

            var medianLower = pixelsd.Count > 0 ? Utilities.GetMedian(pixelsd) : median;
            var medianUpper = Utilities.GetMedian(pixelsu);

            var range = medianUpper - medianLower;

            var upperF = medianUpper + range * 1.5;
            var lowerF = medianLower - range * 1.5;

            var newPixelInfos = new List<PixelInfo>();

            if (optType == OptimizationType.Minimize)
            {
                pixelInfos.Select(pixel => pixel).ToList().ForEach(pixel =>
                { if (pixel.Value < upperF || double.IsNaN(pixel.Value)) newPixelInfos.Add(pixel); });
            }
            else if (optType == OptimizationType.Maximize)
            {
                pixelInfos.Select(pixel => pixel).ToList().ForEach(pixel =>
                { if (pixel.Value > lowerF) newPixelInfos.Add(pixel); });
            }

            Debug.WriteLine("MZ: removed stuff");
            Debug.WriteLine($"MZ: after removing {newPixelInfos.Count}");
            return newPixelInfos;
        }

        private Dictionary<Node2, PixelInfo> RemoveExtremes(Dictionary<Node2, PixelInfo> pixelDict, out KeyValuePair<OptimizationType, double> extreme)
        {
            Debug.WriteLine("MZ: try to remove stuff");

            var optType = _component.optimizationType;
            var pixels = pixelDict.Select(kvp => kvp.Value.Value).ToList();
            pixels.Sort();
            int count = pixels.Count();

            Debug.WriteLine($"MZ: before removing {count} nodes, value von n1 = {pixels[0]}");

            List<double> pixelsd = new List<double>();
            List<double> pixelsu = new List<double>();

            var median = Utilities.GetMedian(pixels);
            Debug.WriteLine($"MZ RemoveExtremes(): var med => {median}");

            for (int i = 0; i < count; i++)
            {
                if (pixels[i] < median)
                {
                    pixelsd.Add(pixels[i]);
                }
                else
                {
                    pixelsu.Add(pixels[i]);
                }
            }

            var medianLower = pixelsd.Count > 0 ? Utilities.GetMedian(pixelsd) : median;
            var medianUpper = Utilities.GetMedian(pixelsu);

            var range = medianUpper - medianLower;

            var upperF = medianUpper + range * 1.5;
            var lowerF = medianLower - range * 1.5;

            var newPixelInfos = new List<PixelInfo>();

            var newPixelDict = new Dictionary<Node2, PixelInfo>();
            extreme = new KeyValuePair<OptimizationType, double>(optType, 0);
            if(optType == OptimizationType.Minimize)
                {
                    pixelDict.Select(kvp => kvp.Key).ToList().ForEach(node => 
                    { if (pixelDict[node].Value < upperF || double.IsNaN(pixelDict[node].Value)) newPixelDict.Add(node, pixelDict[node]); 
                    });
                    extreme = new KeyValuePair<OptimizationType, double>(optType, upperF);
            }
                
            else if(optType == OptimizationType.Maximize)
            {
                pixelDict.Select(kvp => kvp.Key).ToList().ForEach(node =>
                { if (pixelDict[node].Value > lowerF || double.IsNaN(pixelDict[node].Value)) newPixelDict.Add(node, pixelDict[node]); });
                extreme = new KeyValuePair<OptimizationType, double>(optType, lowerF);
            }
                
            Debug.WriteLine("MZ: removed stuff");
            Debug.WriteLine($"MZ: after removing {newPixelInfos.Count}");

            return newPixelDict;
        }

        /// <summary>
        /// Draws the background visualization of the RBF canvas asynchronously.
        /// </summary>
        /// <param name="model">RBF optimization model.</param>
        /// <param name="mapping">Radial mapping.</param>
        /// <param name="palette">Color palette.</param>
        /// <param name="canvasGraphicsMap">Canvas graphics instance.</param>
        /// <returns>Task containing computed pixel information.</returns>
        private Task<List<object>> DrawRadialBackgroundAsync(RbfOptModel model, RadialMapping mapping,
            Visualization.ColorPalettes.Palettes palette, CanvasGraphics canvasGraphicsMap)
        {

            // Runs entirely on the calling thread and wraps its result in a completed task. It
            // does not run asynchronously despite the Async suffix.
            Stopwatch drawVisualizationTask = null;
            Stopwatch getObjectiveRange = null;
            Stopwatch addCornerPoints = null;
            Stopwatch getProjectedPoints = null;
            Stopwatch createColorDictionary = null;
            Stopwatch additionalPoints = null;
            Stopwatch getTriangulation = null;
            Stopwatch sampleCanvas = null;
            Stopwatch setGlobalHull = null;
            Stopwatch interpolateParameters = null;
            Stopwatch interpolateValues = null;
            Stopwatch getObjectiveRangeNew = null;
            Stopwatch combinePixel = null;
            Stopwatch interpolatingCanvas = null;
            Stopwatch removeExtremePoints = null;
            Stopwatch extendingPixels = null;
            Stopwatch simulatedValues = null;
            Stopwatch writingBitmap = null;

            //get all mappings for designated parameters and pairs of corner points
            Utilities.BeginLog("BEGIN MainWindow / DrawVisualizationTaskAsync", ref drawVisualizationTask);
            Utilities.BeginLog("BEGIN MainWindow / DrawVisualizationTaskAsync / Get objective range", ref getObjectiveRange);
            Utilities.EndLog("END MainWindow / DrawVisualizationTaskAsync / Get objective range", ref getObjectiveRange);
            Utilities.BeginLog("BEGIN MainWindow / DrawVisualizationTaskAsync / Add corner points", ref addCornerPoints);
            // Same corner construction as in DrawRadialPlot: upper bound in one dimension and
            // lower bounds in the rest, one point per dimension.
            var cornerPoints = new List<double[]>();

            for (int i = 0; i < model.DimensionN; i++)
            {
                var currentCPoint = new double[model.DimensionN];

                for (int j = 0; j < model.DimensionN; j++)
                {
                    if (i == j)
                        currentCPoint[j] = model.UpperBounds[j];
                    else
                        currentCPoint[j] = model.LowerBounds[j];
                }
                cornerPoints.Add(currentCPoint);
            }
            Utilities.EndLog("END MainWindow / DrawVisualizationTaskAsync / Add corner points", ref addCornerPoints);

            Utilities.BeginLog("BEGIN MainWindow / DrawVisualizationTaskAsync / Get projected RadViz points", ref getProjectedPoints);
            Debug.WriteLine($"MZ Model Points => {model.Points[0].ElementAt(0)}");
            Debug.WriteLine($"MZ: model LB = {model.LowerBounds[0]}");
            Debug.WriteLine($"MZ: model UB = {model.UpperBounds[0]}");
            // Model points, axis corners and the lower-bound origin are all projected with the
            // same mapping, so they share one canvas coordinate system.
            var mappedPoints = mapping.MapPoints(model.Points);
            var mappedCornerPoints = mapping.MapPoints(cornerPoints);
            var mappedO = mapping.MapPoint(model.LowerBounds);
            Utilities.EndLog("END MainWindow / DrawVisualizationTaskAsync / Get projected RadViz points", ref getProjectedPoints);

            Utilities.BeginLog("BEGIN MainWindow / DrawVisualizationTaskAsync / Create color dictionary", ref createColorDictionary);
            // Keys are mapped 2D positions. If two model points land on the same position,
            // AddToVertexDictionary keeps the one with the smaller value.
            PixelInfoDictionary = CreateVertexDictionary(mappedPoints, model.Points, model.Values);
            Utilities.EndLog("END MainWindow / DrawVisualizationTaskAsync / Create color dictionary", ref createColorDictionary);

            // additional points handling
            Utilities.BeginLog("BEGIN MainWindow / DrawVisualizationTaskAsync / Additional points", ref additionalPoints);
            Debug.WriteLine($"MZ: sim points new => {SimulatedPointsNew.Count}");
            // Newly simulated points are merged in, so they become triangulation vertices and take
            // part in the hull and in the value override below.
            if (SimulatedPointsNew != null && SimulatedPointsNew.Count > 0)
            {
                var aParams = SimulatedPointsNew.Select(point => point.Params).ToList();
                var aValues = SimulatedPointsNew.Select(point => point.Value).ToArray();
                var mAPoints = mapping.MapPoints(aParams);
                PixelInfoDictionary = AddToVertexDictionary(PixelInfoDictionary, mAPoints, aParams, aValues);
            }
            Utilities.EndLog("END MainWindow / DrawVisualizationTaskAsync / Additional points", ref additionalPoints);


            Utilities.BeginLog("BEGIN MainWindow / DrawVisualizationTaskAsync / Get Triangulation", ref getTriangulation);
            var nodeL = new Node2List();
            // Only the dictionary keys are used, so each distinct 2D position enters the
            // triangulation once.
            PixelInfoDictionary.Select(kvp => kvp.Key).ToList().ForEach(x => nodeL.Append(x));

            Debug.WriteLine($"Number of nodes: {nodeL.Count}");

            // The Delaunay connectivity is later used to find the vertices around each grid sample
            // for barycentric interpolation.
            var delaunay = new Triangulation.DelaunayConnectivity(nodeL);

            nodeL.Select(x => x).ToList().ForEach(y => Debug.WriteLine($"MZ initialNodes => X: {y.x}, Y:{y.y}"));
            Utilities.EndLog("END MainWindow / DrawVisualizationTaskAsync / Get Triangulation", ref getTriangulation);


            Utilities.BeginLog("BEGIN MainWindow / DrawVisualizationTaskAsync / Sample canvas grid", ref sampleCanvas);
            Utilities.PrintLog($"widthStepSize " + GlobalWidthStepSize.ToString());
            // Samples a grid MapResolutionFactor times the canvas size, with GlobalWidthStepSize
            // between samples. For a width of 445 that is 4005 pixels, (4005 - 1) / 4 = 1001 steps
            // and 1002 samples per row.
            var newPoints = SampleCanvas(canvasGraphicsMap.Height * MapResolutionFactor, canvasGraphicsMap.Width * MapResolutionFactor, GlobalWidthStepSize, GlobalWidthStepSize).ToArray();
            var countPointsNew = newPoints.Length;
            Debug.WriteLine($"MZ number of newPoints: {countPointsNew}");
            Utilities.EndLog("END MainWindow / DrawVisualizationTaskAsync / Sample canvas grid", ref sampleCanvas);

            Utilities.BeginLog("BEGIN MainWindow / DrawVisualizationTaskAsync / Set global convex hull", ref setGlobalHull);
            Debug.WriteLine($"MZ: ConvexHull_Points: {PixelInfoDictionary.Select((pair => pair.Key)).ToArray().Length}");
            // The hull of all mapped vertices limits where parameters are interpolated and where
            // ExtendPixels fills gaps.
            _convexHull = Triangulation.GetConvexHull(PixelInfoDictionary.Select((pair => pair.Key)).ToArray());
            Utilities.EndLog("END MainWindow / DrawVisualizationTaskAsync / Set global convex hull", ref setGlobalHull);


            //interpolate new parameters & corresponding values

            Utilities.BeginLog("BEGIN MainWindow / DrawVisualizationTaskAsync / Interpolate new parameters", ref interpolateParameters);
            // One slot per grid sample. Samples outside the hull keep null parameters and NaN
            // values, and NaN later marks them as uncoloured.
            double[][] newParameters = new double[countPointsNew][];
            double[] newValues = new double[countPointsNew];
            var insideHullIndices = new List<int>();
            for (int i = 0; i < countPointsNew; i++)
            {
                if (Triangulation.PointInsidePoly(newPoints[i], _convexHull))
                {
                    // The neighbouring vertices of the sample and their N-dimensional parameters
                    // give the interpolation weights and the values to blend.
                    Node2[] points = delaunay.FindNeighbors(newPoints[i]);
                    double[][] paramsNeighbors =
                        points.Select((key => PixelInfoDictionary[key].Parameters)).ToArray();
                    newParameters[i] =
                        Interpolation.InterpolateParametersBarycentric(newPoints[i], points, paramsNeighbors);
                    // Records which grid slots were inside the hull, so the model results can be
                    // written back to the right place.
                    insideHullIndices.Add(i);
                }
                else
                {
                    newParameters[i] = null;
                    newValues[i] = double.NaN;
                }
            }
            Utilities.EndLog("END MainWindow / DrawVisualizationTaskAsync / Interpolate new parameters", ref interpolateParameters);

                Utilities.BeginLog("BEGIN MainWindow / DrawVisualizationTaskAsync / Get interpolated RBFOpt values", ref interpolateValues);
            Debug.WriteLine("Getting interpolated values!");

            var parametersToEvaluate = insideHullIndices.Select(index => newParameters[index]).ToList();
            Debug.WriteLine($"MZ params to evaluate count: {parametersToEvaluate.Count}");
            // Only the samples inside the hull are evaluated. insideHullIndices maps each result back to
            // its grid slot.
            var evaluatedValues = model.GetRbfOptNewValues(parametersToEvaluate, SimulatedPointsNew);
            Debug.WriteLine($"PJ parametersToEvaluate newValues evaluatedValues " + parametersToEvaluate.Count.ToString() + " " + newValues.Length.ToString() + " " + evaluatedValues.Length.ToString());

            if (parametersToEvaluate.Count > evaluatedValues.Length)
            {
                // If the model returned fewer values than requested, Array.Resize pads the end
                // with 0.0, so the write-back loop below stays within bounds.
                Array.Resize(ref evaluatedValues, parametersToEvaluate.Count);
            }
            else if (parametersToEvaluate.Count < evaluatedValues.Length)
            {
                parametersToEvaluate.Capacity = evaluatedValues.Length;
            }

            // Result i belongs to grid slot insideHullIndices[i]; slots outside the hull keep NaN.
            for (var i = 0; i < parametersToEvaluate.Count; i++)
            {
                var index = insideHullIndices[i];
                newValues[index] = evaluatedValues[i];
            }


            var keys = PixelInfoDictionary.Select(k => k.Key).ToList();
            var values = PixelInfoDictionary.Select(v => v.Value.Value).ToList();

            

            Utilities.BeginLog("BEGIN MainWindow / DrawVisualizationTaskAsync / Get simulated Pixel values", ref simulatedValues);
            if (keys != null && keys.Count > 0)
            {
                // Any grid sample closer than GlobalWidthStepSize to a vertex takes that vertex's
                // stored value instead of the model's. If several vertices qualify, the last one
                // in enumeration order wins, while the sample keeps its interpolated parameters.
                Parallel.For(0, countPointsNew, i =>
                {
                    // Each iteration writes only newValues[i], so the parallel iterations never
                    // write the same slot.
                    foreach (var kvp in PixelInfoDictionary.Where(kvp => (kvp.Value.CanvasPosition - newPoints[i]).Length() < GlobalWidthStepSize))
                    {
                        newValues[i] = kvp.Value.Value;
                    }
                });
            }
            Utilities.EndLog("END MainWindow / DrawVisualizationTaskAsync / Get simulated Pixel values", ref simulatedValues);
            Debug.WriteLine("Got interpolated values!");

            Utilities.EndLog("END MainWindow / DrawVisualizationTaskAsync / Get interpolated RBFOpt values", ref interpolateValues);
            

            //determine range of value, add to initial value , add log width, build color range

            Utilities.BeginLog("BEGIN MainWindow / DrawVisualizationTaskAsync / Get new objective range", ref getObjectiveRangeNew);
            // The colour range starts from the model's own values; Min and Max throw if the model
            // has no values.
            var minOV = model.Values.Min();
            var maxOV = model.Values.Max();
            // Points the model could not value are NaN and left out; with none valued, the model's
            // own range stands.
            var minVal = evaluatedValues.Where(v => !double.IsNaN(v)).DefaultIfEmpty(minOV).Min();
            var maxVal = evaluatedValues.Where(v => !double.IsNaN(v)).DefaultIfEmpty(maxOV).Max();

            Debug.WriteLine($"MZ ColorScale => newMin = {minVal}");

            // Candidate lower and upper ends: the model range, the evaluated range and, when
            // present, the range of newly simulated points.
            var minList = new List<double> { minOV, minVal };
            var maxList = new List<double> { maxOV, maxVal };

            List<double> allVals = model.Values.Select(x => x).ToList();
            evaluatedValues.Select(x => x).ToList().ForEach(y => allVals.Add(y));

            if (SimulatedPointsNew != null && SimulatedPointsNew.Count()> 0)
            {
                var newMin = SimulatedPointsNew.Min(point => point.Value);
                var newMax = SimulatedPointsNew.Max(point => point.Value);
                SimulatedPointsNew.Select(x => x).ToList().ForEach(y => allVals.Add(y.Value));
                minList = minList.Append(newMin).ToList();
                maxList = maxList.Append(newMax).ToList();
            }
            Utilities.GetBounds(allVals, _component.optimizationType, out var minVa, out var maxVa);

            var distanceExponent = Math.Floor(Math.Log10(maxVa - minList.Min()));
            Debug.WriteLine($"MZ ColorScale => minList.Min = {minList.Min()}");
            Debug.WriteLine($"MZ ColorScale => minList.Max = {minList.Max()}");
            Debug.WriteLine($"MZ ColorScale => maxList.Min = {maxList.Min()}");
            Debug.WriteLine($"MZ ColorScale => maxList.Max = {maxList.Max()}");
            Debug.WriteLine($"MZ ColorScale => log range = {distanceExponent}");
            var logWidthA = Math.Pow(10, distanceExponent + 2);
            Debug.WriteLine($"MZ ColorScale => logWidthA = {logWidthA}");
            Debug.WriteLine($"MZ ColorRange => OPTtYPE {_component.optimizationType} ");
            // The legend chooses the displayed range from the candidate lists and the optimization
            // type; index 0 is used as the minimum and index 1 as the maximum.
            var autoBounds = _canvasGraphicsLegend.SetColorRangeInput(maxList, minList, _component.optimizationType);
            Debug.WriteLine($"MZ ColorRange => auto bounds min = {autoBounds[0]}, max = {autoBounds[1]} ");
            // Assigned before any pixel is coloured, because the colouring below and the bilinear
            // interpolation both use this scale. A NaN LogWidth is what the ColorScale field
            // documents as linear.
            Colorscale = new ColorScale
            {
                Min = autoBounds[0],
                Max = autoBounds[1],
                Palette = palette,
                LogWidth = double.NaN

            };
            Utilities.EndLog("END MainWindow / DrawVisualizationTaskAsync / Get new objective range", ref getObjectiveRangeNew);

            //combine old and new pixels

            Utilities.BeginLog("BEGIN MainWindow / DrawVisualizationTaskAsync / Combine sampled pixel information", ref combinePixel);
            // Pixels are built in grid order, row by row, which InterpolateCanvas relies on to
            // find each sample's right and lower neighbours.
            PixelInfo[] pixels = new PixelInfo[newPoints.Length];
            for (int i = 0; i < newPoints.Length; i++)
            {
                Color? color = null;
                // NaN samples stay uncoloured, so cells touching them are skipped by the
                // interpolation.
                if(!double.IsNaN(newValues[i]))
                {
                    color = Visualization.ColorPalettes.GetScaledColor(newValues[i], Colorscale);
                }
                    
                pixels[i] = new PixelInfo(newParameters[i], newValues[i], newPoints[i], color);
            }
            
            Utilities.EndLog("END MainWindow / DrawVisualizationTaskAsync / Combine sampled pixel information", ref combinePixel);

            //interpolate missing points
            Utilities.BeginLog("BEGIN MainWindow / DrawVisualizationTaskAsync / Interpolating canvas", ref interpolatingCanvas);


            Debug.WriteLine("Interpolating Canvas");

            Utilities.BeginLog("BEGIN MainWindow / DrawVisualizationTaskAsync / Remove extreme points", ref removeExtremePoints);
            Utilities.EndLog("END MainWindow / DrawVisualizationTaskAsync / Remove extreme points", ref removeExtremePoints);

            // Fills every grid cell whose four corners all have values with bilinearly
            // interpolated pixels in a full-resolution [y, x] array.
            var pixelInfos = InterpolateCanvas(pixels, GlobalWidthStepSize, canvasGraphicsMap.Height*MapResolutionFactor, canvasGraphicsMap.Width*MapResolutionFactor, Colorscale);
            Utilities.EndLog("END MainWindow / DrawVisualizationTaskAsync / Interpolating canvas", ref interpolatingCanvas);

            // extend the pixels onto the borders
            Utilities.BeginLog("BEGIN MainWindow / DrawVisualizationTaskAsync / Extending pixels", ref extendingPixels);
            // Copies neighbouring pixels into uncoloured pixels inside the hull, for cells that
            // were skipped because a corner was NaN.
            pixelInfos = ExtendPixels(pixelInfos, _convexHull, canvasGraphicsMap.Height, canvasGraphicsMap.Width);
            Utilities.EndLog("END MainWindow / DrawVisualizationTaskAsync / Extending pixels", ref extendingPixels);

            //draw the bitmap
            Utilities.BeginLog("BEGIN MainWindow / DrawVisualizationTaskAsync / Writing bitmap", ref writingBitmap);
            // Renders the pixel array into an image, with Black passed as the colour argument.
            var image = canvasGraphicsMap.WriteBitmap(pixelInfos, Colors.Black);
            Utilities.EndLog("END MainWindow / DrawVisualizationTaskAsync / Writing bitmap", ref writingBitmap);
            

            // Positional result list; DrawRadialVisualization reads it back by these indices.
            var result = new List<object>(
                new object[] {pixelInfos,
                mappedO,
                mappedCornerPoints,
                image});
            Utilities.EndLog("END MainWindow / DrawVisualizationTaskAsync", ref drawVisualizationTask);
            return Task.FromResult(result);
        }

        /// <summary>
        /// Creates a dictionary mapping 2D positions to parameter-value pairs.
        /// </summary>
        /// <param name="points2D">List of 2D points.</param>
        /// <param name="pointsNd">List of N-dimensional points.</param>
        /// <param name="values">List of values corresponding to the points.</param>
        /// <returns>Dictionary mapping 2D positions to PixelInfo structure.</returns>
        private static Dictionary<Node2, PixelInfo> CreateVertexDictionary(IList<Node2> points2D, IList<double[]> pointsNd, IList<double> values)

        {
            // Starts from an empty dictionary, so the merging rules of AddToVertexDictionary also
            // settle collisions among the initial points.
            return AddToVertexDictionary(new Dictionary<Node2, PixelInfo>(), points2D, pointsNd, values);
        }


        /// <summary>
        /// Adds additional points to the vertex dictionary.
        /// </summary>
        /// <param name="vertices"></param>
        /// <param name="points2D"></param>
        /// <param name="parameters"></param>
        /// <param name="values"></param>
        /// <returns>Extended dictionary</returns>
        private static Dictionary<Node2, PixelInfo> AddToVertexDictionary(
                                                IDictionary<Node2, PixelInfo> vertices,
                                                IList<Node2> points2D,
                                                IList<double[]> parameters,
                                                IList<double> values)
        {
            // Debug.Assert runs only in debug builds; in release, missing values are filled with
            // NaN below instead.
            Debug.Assert(points2D.Count == values.Count,
                $"ParameterN ({parameters.Count()}) =! ValueN ({values.Count()})");

            // Works on a copy, so the dictionary passed in is never modified.
            Dictionary<Node2, PixelInfo> newVertices = new Dictionary<Node2, PixelInfo>(vertices);
            for (int i = 0; i < points2D.Count; i++)
            {
                // Points beyond the end of the value list get NaN.
                double value = i < values.Count ? values[i] : double.NaN;
                PixelInfo newPixel = new PixelInfo(parameters[i], value, points2D[i], null);
                // A collision happens when two N-dimensional points map to the same 2D key. The
                // new point wins if the stored value is NaN or the new value is smaller, so 3.2
                // replaces 5.0 but 7.0 does not.
                if (newVertices.ContainsKey(newPixel.CanvasPosition))
                {
                    double existingValue = newVertices[newPixel.CanvasPosition].Value;

                    if (double.IsNaN(existingValue) || newPixel.Value < existingValue)
                        newVertices[newPixel.CanvasPosition] = newPixel;
                }
                else
                    newVertices.Add(points2D[i], newPixel);



            }

            return newVertices;
        }

        /// <summary>
        /// Draws a matrix of pairwise contour plots and marks the parameters of the best value.
        /// </summary>
        /// <param name="lowerB">Lower bounds of the parameters.</param>
        /// <param name="upperB">Upper bounds of the parameters.</param>
        /// <param name="edge">Margin around each plot.</param>
        /// <param name="minParams">Parameters of the best value.</param>
        /// <param name="minValue">Best value.</param>
        /// <param name="newValues">Values to contour.</param>
        /// <param name="scale">Color scale.</param>
        private void DrawPlots(double[] lowerB, double[] upperB, int edge, double[] minParams, double minValue,
            double[] newValues, ColorScale scale)
        {
            int dimensions = lowerB.Length;
            int size = (int)(OutputBoxMap.Width > OutputBoxMap.Height ? OutputBoxMap.Height : OutputBoxMap.Width);
            int cellSize = size / dimensions;
            int plotSize = cellSize - edge * 2;
            int markerRadius = 3;
            ContourMatrix contourMatrix = new ContourMatrix(lowerB, upperB);
            System.Windows.Controls.Image[,] plots = contourMatrix.GetPlots(size, edge, scale, newValues);

            for (int row = 0; row < dimensions; row++)
            {
                for (int column = 0; column < dimensions; column++)
                {
                    double left = cellSize * column + (OutputBoxMap.Width - size) / 2d;
                    int bottom = cellSize * row;
                    System.Windows.Controls.Image plot = plots[row, column];
                    if (plot == null) continue;

                    Canvas.SetBottom(plot, bottom);
                    Canvas.SetLeft(plot, left);
                    OutputBoxMap.Children.Add(plot);

                    if (row != column)
                    {
                        var marker = new System.Windows.Shapes.Ellipse
                        {
                            Width = markerRadius * 2,
                            Height = markerRadius * 2,
                            Stroke = Brushes.Black,
                            StrokeThickness = 0.75,
                            Fill = new SolidColorBrush(Visualization.ColorPalettes.GetScaledColor(minValue, scale))
                        };
                        double relativeX = (minParams[column] - lowerB[column]) / (upperB[column] - lowerB[column]);
                        double relativeY = (minParams[row] - lowerB[row]) / (upperB[row] - lowerB[row]);
                        Canvas.SetBottom(marker, bottom + plotSize * relativeY + edge - markerRadius);
                        Canvas.SetLeft(marker, left + plotSize * relativeX + edge - markerRadius);
                        OutputBoxMap.Children.Add(marker);
                    }
                    else
                    {
                        double relative = (minParams[column] - lowerB[column]) / (upperB[column] - lowerB[column]);
                        double lineX = left + edge + plotSize * relative;
                        double lineY = OutputBoxMap.Height - bottom - edge;
                        var line = new System.Windows.Shapes.Line
                        {
                            X1 = lineX,
                            Y1 = lineY,
                            X2 = lineX,
                            Y2 = lineY - plotSize,
                            Stroke = Brushes.Black
                        };
                        OutputBoxMap.Children.Add(line);
                    }
                }
            }
        }

        /// <summary>
        /// Samples points on the canvas.
        /// </summary>
        /// <param name="canvasHeight">Height of the canvas.</param>
        /// <param name="canvasWidth">Width of the canvas.</param>
        /// <param name="stepHeight">Step size in height.</param>
        /// <param name="stepWidth">Step size in width.</param>
        /// <returns>Collection of sampled 2D points.</returns>
        private static IEnumerable<Node2> SampleCanvas(int canvasHeight, int canvasWidth, int stepHeight,
            int stepWidth)
        {
            // Counts the steps that fit between the first and last pixel. Height 9, width 13 and
            // step 4 give 2 vertical and 3 horizontal steps.
            int steps_Y = (canvasHeight - 1) / stepHeight;
            int steps_X = (canvasWidth - 1) / stepWidth;


            // Requires each dimension minus one to be an exact multiple of the step, so the grid's
            // last row and column fall on the canvas edge.
            Debug.Assert(stepHeight * steps_Y == canvasHeight - 1,
                $"Canvas Height: {canvasHeight} Step Size: {stepHeight} Steps: {steps_Y}");
            Debug.Assert(stepWidth * steps_X == canvasWidth - 1,
                $"Canvas Width: {canvasWidth} Step Size: {stepWidth} Steps: {steps_X}");


            // Row-major layout: with 4 points per row, the point at x = 8, y = 4 is stored at
            // index 2 + 1 * 4 = 6.
            Node2[] points = new Node2[(steps_Y + 1) * (steps_X + 1)];
            for (int i = 0; i < steps_Y + 1; i++)
            {
                for (int j = 0; j < steps_X + 1; j++)
                {
                    int y = i * stepHeight;
                    int x = j * stepWidth;
                    points[j + i * (steps_X + 1)] = new Node2(x, y);
                }
            }
            return points;
        }

        /// <summary>
        /// Treats each group of four neighbouring grid samples as a cell and writes its bilinearly
        /// interpolated pixels into a [y, x] array, processing cells in parallel.
        /// </summary>
        private static PixelInfo[,] InterpolateCanvas(IEnumerable<PixelInfo> sampledPixels, int widthStepSize,
            int canvasHeight, int canvasWidth, ColorScale scale)
        {
            int count = 0;
            int pixelcounter = 0;
            PixelInfo[] samples = sampledPixels.ToArray();

            PixelInfo[,] pixels = new PixelInfo[canvasHeight, canvasWidth];


            // Must equal the number of points per row that SampleCanvas produced for the same
            // width and step.
            int widthSamples = (canvasWidth - 1) / widthStepSize + 1;
            count = samples.Length - widthSamples;

            // The upper limit leaves out the last row, which has no row below it.
            Parallel.For(0, samples.Length - widthSamples, (i, loopState) =>
            {
                // Skips the last sample of each row, which has no right neighbour. With 4 per row,
                // i = 3, 7, 11 are skipped.
                if ((i + 1) % widthSamples == 0) return;

                // A and B are neighbours in one row, and C and D are the same two columns one row
                // further down. With 4 per row, i = 5 gives 5, 6, 9 and 10.
                int A = i;
                int B = i + 1;
                int C = i + widthSamples;
                int D = i + 1 + widthSamples;


                // A cell with any NaN corner is left as default pixels with no colour, for
                // ExtendPixels to fill.
                if (double.IsNaN(samples[A].Value) || double.IsNaN(samples[B].Value) ||
                    double.IsNaN(samples[C].Value) || double.IsNaN(samples[D].Value)) return;

                PixelInfo[] interpolated =
                    Interpolation.BilinearlyInterpolatePixels(samples[A], samples[B], samples[C], samples[D], scale)
                        .ToArray();

                pixelcounter = interpolated.Length;

                foreach (PixelInfo pixel in interpolated)
                {
                    // Each pixel is stored at its own position, so the index comes from the
                    // interpolated position and not from the loop variable.
                    pixels[(int)pixel.CanvasPosition.y, (int)pixel.CanvasPosition.x] = pixel;
                }

            });

            Utilities.PrintLog($"globalwidthstepsize samplecounter pixelcounter totalcounter " + GlobalWidthStepSize.ToString() + " " + count.ToString() + " " + pixelcounter.ToString() + " " + (count*pixelcounter).ToString());
            return pixels;
        }

        /// <summary>
        /// Extends interpolation towards the edges of the canvas.
        /// </summary>
        /// <param name="pixels">2D array of pixel information.</param>
        /// <param name="convexHull">Convex hull defining the region.</param>
        /// <param name="canvasHeight">Height of the canvas.</param>
        /// <param name="canvasWidth">Width of the canvas.</param>
        /// <returns>Extended 2D pixel information array.</returns>
        private static PixelInfo[,] ExtendPixels(PixelInfo[,] pixels, Node2[] convexHull,
            int canvasHeight, int canvasWidth)
        {
            // Collects the pixels inside the hull in row-major order; the order of the sweeps
            // below depends on it.
            var innerHullPixels = new List<Node2>();
            for (int i = 0; i < canvasHeight; i++)
            {
                for (int j = 0; j < canvasWidth; j++)
                {
                    Node2 position = new Node2(j, i);
                    if (Triangulation.PointInsidePoly(position, convexHull)) innerHullPixels.Add(position);


                }
            }

            // First sweep, left to right: an uncoloured pixel copies its left neighbour. Because
            // that neighbour was handled just before, a colour at x = 10 spreads across x = 11 to
            // 14 in a single pass.
            foreach (Node2 hullPixel in innerHullPixels)
                if (hullPixel.x > 0)
                    if((pixels[(int)hullPixel.y, (int)hullPixel.x].Color)==null)
                        pixels[(int)hullPixel.y, (int)hullPixel.x] = new PixelInfo(
                            pixels[(int)hullPixel.y, (int)hullPixel.x - 1].Parameters,
                            pixels[(int)hullPixel.y, (int)hullPixel.x - 1].Value,
                            new Node2(hullPixel.x, hullPixel.y),
                            pixels[(int)hullPixel.y, (int)hullPixel.x - 1].Color);
            // Second sweep, top to bottom, fills from the pixel above any gaps the horizontal
            // sweep could not reach.
            foreach (Node2 hullPixel in innerHullPixels)
                if (hullPixel.y > 0)
                    if((pixels[(int)hullPixel.y, (int)hullPixel.x].Color)==null)
                    pixels[(int)hullPixel.y, (int)hullPixel.x] = new PixelInfo(
                            pixels[(int)hullPixel.y - 1, (int)hullPixel.x].Parameters,
                            pixels[(int)hullPixel.y - 1, (int)hullPixel.x].Value,
                            new Node2(hullPixel.x, hullPixel.y),
                            pixels[(int)hullPixel.y - 1, (int)hullPixel.x].Color);



            // Reversing the order makes the last two sweeps run right to left and bottom to top,
            // so gaps at the left and top edges are filled from the other side.
            innerHullPixels.Reverse();

            // A copy takes the neighbour's parameters, value and colour but keeps its own
            // position; copying from an uncoloured neighbour leaves the pixel uncoloured.
            foreach (Node2 hullPixel in innerHullPixels)
                if (hullPixel.x < canvasWidth - 1)
                    if ((pixels[(int)hullPixel.y, (int)hullPixel.x].Color) == null)
                    pixels[(int)hullPixel.y, (int)hullPixel.x] =
                            new PixelInfo(pixels[(int)hullPixel.y, (int)hullPixel.x + 1].Parameters,
                                pixels[(int)hullPixel.y, (int)hullPixel.x + 1].Value,
                                new Node2(hullPixel.x, hullPixel.y),
                                pixels[(int)hullPixel.y, (int)hullPixel.x + 1].Color);
            foreach (Node2 hullPixel in innerHullPixels)
                if (hullPixel.y < canvasHeight - 1)
                    if ((pixels[(int)hullPixel.y, (int)hullPixel.x].Color) == null)
                    pixels[(int)hullPixel.y, (int)hullPixel.x] =
                            new PixelInfo(pixels[(int)hullPixel.y + 1, (int)hullPixel.x].Parameters,
                                pixels[(int)hullPixel.y + 1, (int)hullPixel.x].Value,
                                new Node2(hullPixel.x, hullPixel.y),
                                pixels[(int)hullPixel.y + 1, (int)hullPixel.x].Color);
            return pixels;
        }

        #endregion
        #endregion
        #region Button Interaction

        /// <summary>
        /// Event handler for "Simulate" button. Gets parameters for the current point (where the cross stands), gets simulation result & adjusts UI elements accordingly.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SimulateButton_Click(object sender, RoutedEventArgs e)
        {
            // check is point already simulated
            int index = SimulatedPointsAll.FindIndex(x => x.Position == CurrentPosition);
            // Any match, index 0 included, means the point was simulated already.
            if (index >= 0)
            {
                // Returns without simulating when the current position already matches a simulated
                // point.
                return;
            }

            

            // Simulators were counted in the constructor; this check catches the case where none
            // are left.
            if (GhInOut.Simulators.Count == 0)
            {
                ErrorMessage.ShowVOpossumError("No Simulators connected!");
            }
            else
            {
                // The simulators run only between this call and one of the DisableSimulators calls
                // below.
                GhInOut.EnableSimulators();
                var parameters = GhInOut.GetSliderValuesDouble();
                var values = GhInOut.GetObjectiveValues();

                if (values == null || values.Count == 0 || values.Contains(double.NaN))
                {
                    // The simulators are disabled again before the error is shown, so the window
                    // returns to its normal state.
                    GhInOut.DisableSimulators();
                    ErrorMessage.ShowVOpossumError("Invalid objective value found");
                }
                else
                {
                    Debug.WriteLine("PJ SimulateButton_Click Optimization Type " + GhInOut.Component.optimizationType.ToString());
                    // Maximized objectives are negated, so a smaller stored value is better in
                    // both modes: 12.5 is stored as -12.5.
                    if (GhInOut.Component.optimizationType == OptimizationType.Maximize && values != null && values.Count > 0)
                    {
                        for (int i = 0; i < values.Count; i++)
                        {
                            values[i] = -values[i];
                        }
                    }
                    
                    double value = 0;
                    if (values != null && values.Count > 0)
                    {
                        // Only the first objective value is used.
                        value = values[0];
                    }
                    var color = Visualization.ColorPalettes.GetScaledColor(value, Colorscale);
                    var pixel = new PixelInfo(parameters, value, CurrentPosition, color);
                    // Wraps the simulated result in a SimulatedPoint for the map canvas, coloured
                    // with the current scale.
                    var newPoint = new SimulatedPoint(this, CanvasGraphicsMap, pixel, Colorscale);

                    // Overwrites the pixel under the cross, so later clicks there read the
                    // simulated parameters and value.
                    CanvasPixels[(int)CurrentPosition.y, (int)CurrentPosition.x] = pixel;

                    // Stored in SimulatedPointsNew so the next Refresh adds it to the vertex
                    // dictionary and passes it to the model evaluation.
                    SimulatedPointsNew.Add(newPoint);
                    SimulatedPointsAll.Add(newPoint);

                    // Uses the same smaller-is-better rule as the negation above.
                    if (value < BestSimulatedPoint.Value) BestSimulatedPoint = newPoint;

                    // Redraws the legends at the same position, so they include the new point.
                    UpdateInterfaceToNewCrossPosition(CurrentPosition.ToWpfPoint());

                    GhInOut.DisableSimulators();
                    // Raises two synthetic wheel events with equal and opposite deltas of 5 and
                    // -5; the comparison with maxScaleX decides which comes first.
                    if(border.zoomFactor < ZoomBorder.maxScaleX)
                    {
                        SimulateMouseWheelScrollUp();
                        SimulateMouseWheelScrollDown();
                    }
                    else
                    {
                        SimulateMouseWheelScrollDown();
                        SimulateMouseWheelScrollUp();
                    }

                    // With the model's benchmark flag set, both benchmark routines run after each
                    // simulation.
                    if(Model.benchmarkFlag == true)
                    {
                        Model.benchmarkRbfOptModelSingleValue(this);
                        Model.benchmarkRbfOptModelMultipleValues(this);
                    }
                }
            }
        }

        /// <summary>
        /// handler for refresh button - when extra simulated values are generated, model gets recomputed by python
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void RefreshButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Rebuilds the model off the UI thread, then redraws the map, re-centres the cross and
            // resets the zoom state.
            Stopwatch refreshWatch = null;
            Stopwatch calculateWatch = null;
            Stopwatch getWatch = null;
            Stopwatch drawWatch = null;
            Stopwatch setWatch = null;

            Utilities.PrintLog(Environment.NewLine + " " + Environment.NewLine + "=====" + Environment.NewLine);
            Utilities.BeginLog("BEGIN MainWindow / RefreshButton_OnClick", ref refreshWatch);
            Debug.WriteLine($" MZ Refresh Loading Canvas => is init? {LoadingCanvas.IsInitialized}");
            // Shown for the whole rebuild and hidden again once the new map is drawn.
            LoadingCanvas.Visibility = Visibility.Visible;
            // Read here on the UI thread, so the background lambda below works with plain numbers.
            var width = CanvasGraphicsMap.Width;
            var height = CanvasGraphicsMap.Height;
            // Kept so the current model can be restored if the rebuild fails, since
            // CalculateRbfModel sets Model to null first.
            var previousModel = Model;
            // Building the model runs off the UI thread. If it fails, the old model and mapping are
            // kept, and the simulators, which its failure path enabled, stay disabled while the
            // window is open.
            await Task.Run(() =>
            {
                Utilities.BeginLog("BEGIN MainWindow / RefreshButton_OnClick / Calculate RBF", ref calculateWatch);
                if (!CalculateRbfModel())
                {
                    // Puts the previous model back after CalculateRbfModel cleared it on failure.
                    Model = previousModel;
                    GhInOut.DisableSimulators();
                }
                else
                {
                    Utilities.EndLog("END MainWindow / RefreshButton_OnClick / Calculate RBF", ref calculateWatch);
                    Utilities.BeginLog("BEGIN MainWindow / RefreshButton_OnClick / Get Radviz Mapping", ref getWatch);
                    // The mapping is replaced only together with a new model, so model and mapping
                    // always match.
                    _mapping = new RadialMapping(false, Model, new Node2(0, 0), new Node2(width, height), true, CrossSize, 0.8);
                    Utilities.EndLog("END MainWindow / RefreshButton_OnClick / Get Radviz Mapping", ref getWatch);
                }
            });
            var minVal = RangeMinInput.Text;
            var maxVal = RangeMaxInput.Text;
            Debug.WriteLine("MZ RefreshButton -> min:" + minVal + ", max: " + maxVal);
            Utilities.BeginLog("BEGIN MainWindow / RefreshButton_OnClick / DrawNewPerformanceMap", ref drawWatch);
            Debug.WriteLine($"MZ: sim points new => {SimulatedPointsNew.Count}");
            // Runs back on the UI thread after the await and redraws with whichever model and
            // mapping are now current.
            DrawNewPerformanceMap(CanvasGraphicsMap, _mapping, Palette);
            Utilities.EndLog("END MainWindow / RefreshButton_OnClick / DrawNewPerformanceMap", ref drawWatch);
            Utilities.BeginLog("BEGIN MainWindow / RefreshButton_OnClick / SetCrossPositionBest", ref setWatch);
            SetCrossPositionBest();
            Utilities.EndLog("END MainWindow / RefreshButton_OnClick / SetCrossPositionBest", ref setWatch);

            LoadingCanvas.Visibility = Visibility.Hidden;

            // Same paired wheel events as in SimulateButton_Click, with the order again chosen by
            // the comparison with maxScaleX.
            if (border.zoomFactor < ZoomBorder.maxScaleX)
            {
                SimulateMouseWheelScrollUp();
                SimulateMouseWheelScrollDown();
            }
            else
            {
                SimulateMouseWheelScrollDown();
                SimulateMouseWheelScrollUp();
            }


            // At zoom factor 1, every Border named "instructionTextBorder" among the logical
            // children of the map is made visible again.
            if (border.zoomFactor == 1)
            {
                var instructionTextBorderList = Utilities.GetLogicalChildCollection<Border>(OutputBoxMap);
                foreach (var instructionTextBorder in instructionTextBorderList)
                {
                    if (instructionTextBorder.Name == "instructionTextBorder")
                    { instructionTextBorder.Visibility = Visibility.Visible; }
                }
            }


            Utilities.EndLog("END MainWindow / RefreshButton_OnClick", ref refreshWatch);
        }
        #endregion

        #region To incorporate into the whole project
        /// <summary>
        /// unfinished method to save image into root directory
        /// </summary>
        /// <param name="fileName"></param>
        private void SaveOutputBox1(string fileName)
        {
            Rect bounds = new Rect(OutputBoxMap.RenderSize);
            var rtb = new RenderTargetBitmap((int)bounds.Right, (int)bounds.Bottom, 96d, 96d,
                PixelFormats.Default);
            rtb.Render(OutputBoxMap);

            BitmapEncoder pngEncoder = new PngBitmapEncoder();
            pngEncoder.Frames.Add(BitmapFrame.Create(rtb));

            MemoryStream ms = new MemoryStream();
            pngEncoder.Save(ms);
            ms.Close();

            File.WriteAllBytes("SuMO.png", ms.ToArray());
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Raises a synthetic MouseWheel event with delta 5 and timestamp 0 on the zoom border, as
        /// if the wheel had turned.
        /// </summary>
        public void SimulateMouseWheelScrollUp()
        { 
            MouseWheelEventArgs mouseWheelUpEvent = new MouseWheelEventArgs(Mouse.PrimaryDevice, 0, 5);
            mouseWheelUpEvent.RoutedEvent = MouseWheelEvent;
            border.RaiseEvent(mouseWheelUpEvent);
            }

        /// <summary>
        /// Same as SimulateMouseWheelScrollUp but with delta -5.
        /// </summary>
        public void SimulateMouseWheelScrollDown()
			{
            MouseWheelEventArgs mouseWheelDownEvent = new MouseWheelEventArgs(Mouse.PrimaryDevice, 0, -5);
            mouseWheelDownEvent.RoutedEvent = MouseWheelEvent;
            border.RaiseEvent(mouseWheelDownEvent);
            }

        /// <summary>
        /// Raises a synthetic PreviewMouseRightButtonDown event with the primary mouse device on
        /// the zoom border.
        /// </summary>
        public void SimulateMouseRightClickButton()
            {
            MouseButtonEventArgs mouseRightButtonDownEvent = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Right);
            mouseRightButtonDownEvent.RoutedEvent = PreviewMouseRightButtonDownEvent;
            border.RaiseEvent(mouseRightButtonDownEvent);
            }

        /// <summary>
        /// Raises a synthetic PreviewMouseLeftButtonDown event with the primary mouse device on the
        /// zoom border.
        /// </summary>
        public void SimulateMouseLeftClickButton()
            {
            MouseButtonEventArgs mouseLeftButtonDownEvent = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
            mouseLeftButtonDownEvent.RoutedEvent = PreviewMouseLeftButtonDownEvent;
            border.RaiseEvent(mouseLeftButtonDownEvent);
            }




        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+ | ^max$ | ^min$"); //regex that matches disallowed text
            e.Handled = regex.IsMatch(e.Text);
        }
        #endregion
    }
}
