/*
 * Border that pans and zooms its single child through a TransformGroup of a scale followed by a
 * translate, installed when the child is set. Each wheel step changes both scales by 0.2 within
 * fixed limits while keeping the main window's current position at the same screen point, then
 * counter-scales named crosses, points and lines and rebuilds the arrow annotations for the new
 * scale. Left-dragging captures the mouse and moves the translate by the mouse travel; the
 * release, like Reset, triggers simulated scroll steps through the main window so that redraw runs
 * again. A right press resets scale and offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Opossum2_0_Proto_B
{
    /// <summary>
    /// This class functions as class for the "MapArea", meaning the border in which the visualization displayed.
    /// It offers zoom- and translate-functionality.
    /// </summary>
    public class ZoomBorder : Border
    {
        /// <summary>
        /// Looked up with FindName to get the canvas whose annotation children are replaced on each
        /// wheel step.
        /// </summary>
        public const string displayCanvasName = "OutputBoxMap";

        /// <summary>
        /// Zooming out is refused only once ScaleX or ScaleY is already below this, so from exactly
        /// 1 a scroll down can still reach 0.8.
        /// </summary>
        public const double minScaleX = 1;
        /// <summary>
        /// Zooming in is refused once either scale has reached this value.
        /// </summary>
        public const double maxScaleX = 15;
        /// <summary>
        /// Each wheel event moves both scales by this amount, whatever the size of its delta.
        /// </summary>
        public const double zoomBorderDelta = 0.2;
        public const string zoomBorderName = "border";

        /// <summary>
        /// Every handler goes through this reference, so it must be set before any mouse input
        /// arrives.
        /// </summary>
        public MainWindow mainWindow;
        public double Zoom = zoomBorderDelta;
        /// <summary>
        /// Copied from ScaleX after each wheel step; DragAndDropControl divides by it to locate the
        /// cross centre.
        /// </summary>
        public double zoomFactor = 1;

        private UIElement child = null;
        /// <summary>
        /// Translate offset and mouse position captured on a left press; panning adds the mouse
        /// travel since then to this offset.
        /// </summary>
        private Point origin;
        private Point start;

        #region Private Methods

        /// <summary>
        /// Both getters expect the TransformGroup built by Initialize; the cast fails on any other
        /// RenderTransform.
        /// </summary>
        public TranslateTransform GetTranslateTransform(UIElement element) => (TranslateTransform)((TransformGroup)element.RenderTransform)
                                                                              .Children.First(tr => tr is TranslateTransform);

        public ScaleTransform GetScaleTransform(UIElement element) => (ScaleTransform)((TransformGroup)element.RenderTransform)
                                                                      .Children.First(tr => tr is ScaleTransform);

        public override UIElement Child
        {
            get
            {
                return base.Child;
            }
            set
            {
                // Initialize runs before base.Child is replaced, and only for a non-null element
                // different from the current one.
                if (value != null && value != Child) Initialize(value);
                base.Child = value;
            }
        }

        public void Initialize(UIElement element)
        {
            child = element;
            if (child != null)
            {
                // Pan & Zoom.
                TransformGroup group = new TransformGroup();

                // Scale is added before translate, so a child point p appears at p * scale +
                // offset; the wheel and pan handlers rely on this order, and origin (0,0) anchors
                // scaling at the child's top-left.
                ScaleTransform scaling = new ScaleTransform();
                group.Children.Add(scaling);

                TranslateTransform translating = new TranslateTransform();
                group.Children.Add(translating);

                child.RenderTransform = group;
                child.RenderTransformOrigin = new Point(0.0, 0.0);

                // Handlers are attached to the border itself, so mouse input anywhere over it
                // drives pan and zoom.
                MouseWheel += child_MouseWheel;
                MouseLeftButtonDown += child_MouseLeftButtonDown;
                MouseLeftButtonUp += child_MouseLeftButtonUp;
                MouseMove += child_MouseMove;
                PreviewMouseRightButtonDown += child_PreviewMouseRightButtonDown;
            }
        }

        public void Reset()
        { /*
           * If no child is present, resetting would throw an exception.
           */
            if (child != null)
            {
                // Restores the content of the child to initial state.
                ScaleTransform scale = GetScaleTransform(child);
                scale.ScaleX = 1.0;
                scale.ScaleY = 1.0;

                TranslateTransform tt = GetTranslateTransform(child);
                tt.X = 0.0;
                tt.Y = 0.0;

                //Restore cross position and line thickness, and arrow-annotations
                mainWindow.SimulateMouseWheelScrollUp();
                mainWindow.SimulateMouseWheelScrollDown();
                //Show welcome instructions
                List<Border> instructions = Utilities.GetLogicalChildCollection<Border>(child);
                // Shows the instruction borders again, which every wheel step hides.
                foreach (Border border in instructions)
                {
                    if (border.Name == "instructionTextBorder")
                    {
                        border.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        public void ResetZoomOnly()
        {
            // Restores the content of the child to initial state.
            ScaleTransform scale = GetScaleTransform(child);
            // Unlike Reset, this leaves the pan offset and instructions alone and does not check
            // for a child, so Initialize must already have run.
            scale.ScaleX = 1.0;
            scale.ScaleY = 1.0;

            // Only necessary to restore cross position and line thickness
            mainWindow.SimulateMouseWheelScrollUp();
            mainWindow.SimulateMouseWheelScrollDown();
        }

        #endregion Private Methods

        #region Event Handlers

        private void child_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (child != null)
            {
                ScaleTransform scale = GetScaleTransform(child);
                TranslateTransform transform = GetTranslateTransform(child);

                // A zero delta counts as a zoom out.
                var dScale = (e.Delta > 0) ? zoomBorderDelta : -zoomBorderDelta;
                if (e.Delta <= 0 && ((scale.ScaleX < minScaleX) || (scale.ScaleY < minScaleX))) return;
                if (e.Delta > 0 && ((scale.ScaleX >= maxScaleX) || (scale.ScaleY >= maxScaleX))) return;

                // The current position is the zoom anchor: px, py is where it appears on screen
                // under scale-then-translate before the step.
                System.Windows.Point currentPositionPoint = mainWindow.CurrentPosition.ToWpfPoint();
                double px = (currentPositionPoint.X * scale.ScaleX) + transform.X;
                double py = (currentPositionPoint.Y * scale.ScaleY) + transform.Y;

                // Taken from the scale before the step, for the counter-scaling transforms applied
                // below.
                double oldScaleX = Utilities.GetOldScale(scale.ScaleX, dScale);
                double oldScaleY = Utilities.GetOldScale(scale.ScaleY, dScale);
                double oldOriginX = transform.X;
                double oldOriginY = transform.Y;

                // Example: anchor x 100, scale 1, offset 0 gives px 100; at the new scale 1.2 the
                // offset becomes 100 - 120 = -20, so the anchor still shows at 100.
                scale.ScaleX += dScale;
                scale.ScaleY += dScale;

                // zoomFactor and the slider mirror ScaleX only; ScaleY always receives the same
                // step.
                mainWindow.border.zoomFactor = scale.ScaleX;
                mainWindow.ZoomSlider.Value = mainWindow.border.zoomFactor;

                mainWindow.ZoomSliderToolTip.Content = mainWindow.CanvasGraphicsMap.GetZoomSliderToolTipContent();

                // ensures that zoom position chosen by user stays fixed.
                transform.X = px - (currentPositionPoint.X * scale.ScaleX);
                transform.Y = py - (currentPositionPoint.Y * scale.ScaleY);

                List<Line> lines = Utilities.GetLogicalChildCollection<Line>(child);

                // Adjusts cross and line thickness.
                foreach (Line l in lines)
                {
                    // Cross lines, and below the data-point ellipses, get a fresh render transform
                    // built from the pre-step scale rather than following the child's new scale.
                    if (l.Name == "positionCrossLine")
                    {
                        l.RenderTransform = Utilities.GetOldScaleTransform(oldScaleX, oldScaleY);
                    }
                }

                List<Ellipse> ellipses = Utilities.GetLogicalChildCollection<Ellipse>(child);

                // Adjusts cross and line thickness.
                foreach (Ellipse ellipse in ellipses)
                {
                    if (ellipse.Name == "dataPointEllipse")
                    {
                        ellipse.RenderTransform = Utilities.GetOldScaleTransform(oldScaleX, oldScaleY);
                    }
                }

                //Keep line thickness of connection line at grid level,
                List<Line> lineCollection = Utilities.GetLogicalChildCollection<Line>(child);
                foreach (Line l in lineCollection)
                {
                    if (l.Name == "axisLine")
                    {
                        if (scale.ScaleX != 0)
                        {
                            // Dividing by the scale keeps the rendered width fixed: at scale 2
                            // half the base thickness is set, which draws at the base width.
                            l.StrokeThickness = CanvasGraphics.axisStrokeThickness / scale.ScaleX;
                        }
                    }
                }

                // Redraws Graphics of Arrow Point Annotations (easier than restoring rendertransform properties since these are not stored)
                Canvas parentCanvas = (Canvas)FindName(displayCanvasName);

                CanvasGraphics cG = mainWindow.CanvasGraphicsMap;

                //Clear old annotation shapes
                List<Border> arrowPointBorderCollection = Utilities.GetLogicalChildCollection<Border>(child);
                // Old arrow borders, labels and arrow lines are removed from the display canvas
                // before new ones are added, so each step leaves a single set.
                foreach (Border border in arrowPointBorderCollection)
                {
                    if (border.Name == "arrowPointBorder")
                    {
                        parentCanvas.Children.Remove(border);
                    }
                }

                //Clear old text box annotations
                List<TextBlock> labelTextBoxCollection = Utilities.GetLogicalChildCollection<TextBlock>(child);
                foreach (TextBlock textBlock in labelTextBoxCollection)
                {
                    if (textBlock.Name == "labelTextBlock")
                    {
                        parentCanvas.Children.Remove(textBlock);
                    }
                }

                //Clear Lines from annotation shapes
                List<Line> arrowPointLineCollection = Utilities.GetLogicalChildCollection<Line>(child);
                foreach (Line line in arrowPointLineCollection)
                {
                    if (line.Name == "arrowPointLine")
                    {
                        parentCanvas.Children.Remove(line);
                    }
                }

                // One arrow is rebuilt per corner point from the map centre and that corner, with
                // its length divided by the scale; GlobalLabels needs an entry for every corner,
                // and an empty label is passed on as null.
                for (int i = 0; i < mainWindow.GlobalCornerPoints.Length; i++)
                {
                    //Use userLabels if given
                    string userLabel = mainWindow.GlobalLabels[i];
                    if (String.IsNullOrEmpty(userLabel))
                    {
                        userLabel = null;
                    }
                    cG.AddArrowPoint(mainWindow.MapCenterForZoomBorder.ToWpfVector(), new System.Windows.Vector(mainWindow.GlobalCornerPoints[i].x, mainWindow.GlobalCornerPoints[i].y), CanvasGraphics.arrowPointLength / scale.ScaleX, userLabel, Colors.White);
                }

                //Set line thickness
                List<Line> arrowPointLines = Utilities.GetLogicalChildCollection<Line>(child);

                // Adjusts cross and line thickness.
                foreach (Line l in arrowPointLines)
                {
                    // Lines are queried again after AddArrowPoint so the rebuilt arrow lines get
                    // the scale-corrected stroke.
                    if (l.Name == "arrowPointLine")
                    {
                        if (scale.ScaleX != 0)
                        {
                            l.StrokeThickness = CanvasGraphics.arrowPointStrokeThickness / scale.ScaleX;
                        }
                    }
                }

                //Adjust arrow point annotation shapes to have constant size
                List<Border> arrowPointBorderCollectionClone = Utilities.GetLogicalChildCollection<Border>(child);
                foreach (Border border in arrowPointBorderCollectionClone)
                {
                    if (border.Name == "arrowPointBorder")
                    {
                        // Rebuilt arrow borders are made visible, centred, and counter-scaled with
                        // the same pre-step transform as the cross.
                        border.Visibility = Visibility.Visible;
                        border.HorizontalAlignment = HorizontalAlignment.Center;
                        border.VerticalAlignment = VerticalAlignment.Center;
                        border.RenderTransform = Utilities.GetOldScaleTransform(oldScaleX, oldScaleY);
                    }
                }

                //Clear welcome instructions
                List<Border> instructions = Utilities.GetLogicalChildCollection<Border>(child);
                foreach (Border border in instructions)
                {
                    // Any wheel step hides the welcome instructions; Reset shows them again.
                    if (border.Name == "instructionTextBorder")
                    {
                        border.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        private void child_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (child != null)
            {
                var tt = GetTranslateTransform(child);
                // The press point is in border coordinates, which stay fixed while the child is
                // translated, so mouse travel measured from it does not drift during the pan.
                start = e.GetPosition(this);
                origin = new Point(tt.X, tt.Y);
                Cursor = Cursors.Hand;
                // Capture keeps move events arriving when the pointer leaves the child and marks a
                // pan as active for child_MouseMove.
                child.CaptureMouse();
            }
        }

        private void child_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (child != null)
            {
                // Ends the pan; the simulated scroll pair below makes the wheel handler's cross
                // and annotation handling run again after the move.
                child.ReleaseMouseCapture();
                Cursor = Cursors.Arrow;
                // When the zoom is at or above the maximum, the scroll order is down then up, because
                // a scroll up at the upper limit is refused.
                if (mainWindow.border.zoomFactor < maxScaleX)
                {
                    mainWindow.SimulateMouseWheelScrollUp();
                    mainWindow.SimulateMouseWheelScrollDown();
                }
                else
                {
                    mainWindow.SimulateMouseWheelScrollDown();
                    mainWindow.SimulateMouseWheelScrollUp();
                }
            }
        }

        private void child_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // As a preview handler this runs on the way down to the child, so any right press
            // inside the border resets zoom and pan before the child's own right-button handlers.
            Reset();
        }

        private void child_MouseMove(object sender, MouseEventArgs e)
        {
            if (child != null)
            {
                if (child.IsMouseCaptured)
                {
                    var tt = GetTranslateTransform(child);
                    // The offset is origin plus the mouse travel since the press: pressed at
                    // (50,50) and now at (70,40), the content moves 20 right and 10 up from
                    // origin.
                    Vector v = start - e.GetPosition(this);
                    tt.X = origin.X - v.X;
                    tt.Y = origin.Y - v.Y;
                }
            }
        }

        #endregion Event Handlers
    }
}
