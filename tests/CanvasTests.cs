/*
 * Drives the optimizer component's canvas attributes with hand-built mouse events, inside a fresh
 * TestHost per test that owns the example document, its editor and a list of captured messages.
 * Attributes lays out the document before each use, so hit tests against VariablesBox, the grips
 * and Bounds use placed rectangles, and At turns those places into events, mostly at a box centre
 * from Center. The tests check linking by dragging and by menu items, the licence window opened by
 * a double-click, tooltips and painting. Where links change, they also check the undo names the
 * document recorded, in order.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GalapagosComponents;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Opossum2_0_Proto_A;
using Xunit;

namespace Opossum.Tests
{
    /// <summary>
    /// Issue 6: the optimizer on the canvas, through its attributes as the host routes the mouse:
    /// grips, right-click menus, the licence gate on double-click, tooltips and painting.
    /// </summary>
    public class CanvasTests
    {
        /// <summary>
        /// Lays out every object, not just the optimizer, because the tests also aim at the
        /// sliders' and outputs' Bounds. It runs again on each call, so an object added after the
        /// first call, such as a gene pool, is placed too. The cast throws InvalidCastException if
        /// the optimizer's attributes are of another type.
        /// </summary>
        private static OptComponentAttributes Attributes(TestHost host)
        {
            // Layout as the canvas does before painting, so that boxes and grips have their places.
            foreach (var obj in host.Example.Document.Objects)
                obj.Attributes.PerformLayout();
            return (OptComponentAttributes)host.Example.Optimizer.Attributes;
        }

        /// <summary>
        /// Control point and canvas point both come from the same PointF, so the tests treat canvas
        /// and control coordinates as one. For example, (10.6, 3.2) gives control point (11, 3) and
        /// canvas point (10.6, 3.2). The button is left unless one is given.
        /// </summary>
        private static GH_CanvasMouseEvent At(PointF point, MouseButtons button = MouseButtons.Left)
            => new GH_CanvasMouseEvent(Point.Round(point), point, button);

        /// <summary>
        /// For a box at (10, 20) sized 40 by 10 this gives (30, 25).
        /// </summary>
        private static PointF Center(RectangleF box) => new PointF(box.X + box.Width / 2, box.Y + box.Height / 2);

        /// <summary>Opens the Variables box's right-click menu and clicks the item with the given text.</summary>
        private static void ClickVariablesMenuItem(TestHost host, string text)
        {
            var canvas = host.Editor.Canvas;
            var attributes = Attributes(host);
            // Handled shows that the attributes answered the right-click themselves by opening the
            // menu rather than passing it on to the canvas.
            Assert.Equal(GH_ObjectResponse.Handled, attributes.RespondToMouseDown(canvas, At(Center(attributes.VariablesBox), MouseButtons.Right)));
            // Runs the queued window messages so that the menu is actually shown and Visible
            // before the search below.
            Application.DoEvents();
            // Mono keeps every tool strip in ToolStripManager's list; the open menu is the visible drop-down
            // that no item owns (a submenu under the pointer may be open too).
            var strips = (IList)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Single throws on zero or several matches, so a root menu still open from an earlier
            // click would fail here; that is why the menu is closed at the end.
            var menu = strips.Cast<WeakReference>().Select(w => w.Target).OfType<ToolStripDropDownMenu>().Single(m => m.Visible && m.OwnerItem == null);
            var item = menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
            // A disabled item would ignore PerformClick and the test would then fail later on the
            // link list, so the state is asserted here with the item's text in the message.
            Assert.True(item.Enabled, text + " is disabled");
            item.PerformClick();
            // Closing and pumping again leave no visible root menu for the next call, and let the
            // attributes see that the menu has closed.
            menu.Close();
            Application.DoEvents();
        }

        [Fact]
        public void DragFromVariablesGripLinksASliderAndCtrlDragUnlinksIt()
        {
            using (var host = new TestHost())
            {
                var canvas = host.Editor.Canvas;
                var component = host.Example.Optimizer;
                var slider = host.Example.Sliders[1];
                // Starts from no links, so the result must be exactly the one slider.
                component.VariableGuids.Clear();
                var attributes = Attributes(host);

                // A left press on the Variables grip hands the drag to a VariablesLinker as the
                // canvas's active interaction.
                attributes.RespondToMouseDown(canvas, At(attributes.VariablesGrip));
                Assert.IsType<VariablesLinker>(canvas.ActiveInteraction);
                canvas.ActiveInteraction.RespondToMouseMove(canvas, At(Center(slider.Attributes.Bounds)));
                // Release ends the interaction; the slider under the release point is the one that
                // gets linked.
                Assert.Equal(GH_ObjectResponse.Release, canvas.ActiveInteraction.RespondToMouseUp(canvas, At(Center(slider.Attributes.Bounds))));
                Assert.Equal(new[] { slider.InstanceGuid }, component.VariableGuids);

                // The Control modifier is given to the constructor directly, so no second press is
                // needed to make the unlinking drag.
                var unlink = new VariablesLinker(canvas, At(attributes.VariablesGrip), component, Keys.Control);
                unlink.RespondToMouseUp(canvas, At(Center(slider.Attributes.Bounds)));
                Assert.Empty(component.VariableGuids);

                // Each change records its own undo entry: first the link, then the removal.
                Assert.Equal(new[] { Resources.OpossumComponent_UndoEvents_SetVariable, Resources.OpossumComponent_UndoEvents_RemoveVariable },
                    host.Example.Document.UndoNames);
            }
        }

        [Fact]
        public void DragFromObjectiveGripLinksAComponentOutput()
        {
            using (var host = new TestHost())
            {
                var canvas = host.Editor.Canvas;
                var component = host.Example.Optimizer;
                // The second output of the Objectives component, which the example's optimizer
                // does not link at the start.
                var f2 = host.Example.Objectives.Params.Output[1];
                var attributes = Attributes(host);

                attributes.RespondToMouseDown(canvas, At(attributes.ObjectiveGrip));
                Assert.IsType<ObjectiveLinker>(canvas.ActiveInteraction);
                canvas.ActiveInteraction.RespondToMouseUp(canvas, At(Center(f2.Attributes.Bounds)));

                // A plain drag replaces the links: f2 is now the only objective.
                Assert.Equal(new[] { f2.InstanceGuid }, component.ObjectiveGuids);
                // Last, because earlier entries in the undo list may come from the host's setup.
                Assert.Equal(Resources.OpossumComponent_UndoEvents_SetObjective, host.Example.Document.UndoNames.Last());
            }
        }

        [Fact]
        public void VariablesMenuAddsAllSlidersAndGenePoolsThenRemovesThem()
        {
            using (var host = new TestHost())
            {
                var component = host.Example.Optimizer;
                // Two genes, placed below the example's objects so that it has a place of its own
                // on the canvas.
                var pool = new GalapagosGeneListObject { Count = 2 };
                pool.Attributes.Pivot = new PointF(20, 300);
                host.Example.Document.AddObject(pool, false);
                // Cleared so that the menu's result alone fills the list.
                component.VariableGuids.Clear();

                ClickVariablesMenuItem(host, Resources.OpossumAttribs_ToolStripVariableMenuItem1_Text);
                // Sliders come first in the example's order, then the pool added just above.
                var expected = host.Example.Sliders.Select(s => s.InstanceGuid).Concat(new[] { pool.InstanceGuid });
                Assert.Equal(expected, component.VariableGuids);

                // A linked object that was deleted from the document is left out of the menu.
                component.VariableGuids.Add(Guid.NewGuid());
                // The fourth item empties the list, the unmatched Guid included.
                ClickVariablesMenuItem(host, Resources.OpossumAttribs_ToolStripVariableMenuItem4_Text);
                Assert.Empty(component.VariableGuids);
                // Once the menu has closed, a right-button release is no longer swallowed.
                var attributes = Attributes(host);
                // Ignore, not Handled: the attributes no longer hold on to right-button releases
                // once the menu has closed.
                Assert.Equal(GH_ObjectResponse.Ignore, attributes.RespondToMouseUp(host.Editor.Canvas, At(Center(attributes.VariablesBox), MouseButtons.Right)));
                // Each menu action is one undo record, even though the add changed four links at
                // once.
                Assert.Equal(new[] { Resources.OpossumComponent_UndoEvents_SetVariable, Resources.OpossumComponent_UndoEvents_RemoveVariable },
                    host.Example.Document.UndoNames);
            }
        }

        [Fact]
        public void DoubleClickWithoutKeyOpensLicenceWindowThatRejectsAWrongKey()
        {
            using (var host = new TestHost())
            {
                // Both stored values are cleared so that no saved key lets the double-click
                // through to the optimization window.
                Opossum2_0_Proto_A.Properties.Settings.Default.user_email = "";
                Opossum2_0_Proto_A.Properties.Settings.Default.user_key = "";
                var component = host.Example.Optimizer;
                var attributes = Attributes(host);

                // A double-click anywhere in the component's bounds; its centre is used here.
                attributes.RespondToMouseDoubleClick(host.Editor.Canvas, At(Center(attributes.Bounds)));
                var licence = component.LicenseWindow;
                Assert.NotNull(licence);
                Assert.True(licence.Visible);
                // The gate opens the licence window instead of the optimization window, not both.
                Assert.Null(component.OptimizationWindow);

                // Reads the window's private controls by field name through reflection, since the
                // window exposes no accessors for them.
                TextBox Box(string name) => (TextBox)typeof(WindowLicense).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(licence);
                var save = (Button)typeof(WindowLicense).GetField("button_save", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(licence);

                // A blank field does nothing.
                Box("textBox_email").Text = "";
                Box("textBox_key").Text = "ABCD-1234";
                // With the e-mail empty, save returns before any check; the key text staying
                // unchanged and the window staying open show that.
                save.PerformClick();
                Assert.Equal("ABCD-1234", Box("textBox_key").Text);
                Assert.True(licence.Visible);

                // Any non-empty address makes the click check the key; the address itself does not
                // matter here.
                Box("textBox_email").Text = "someone@example.com";
                save.PerformClick();
                // A wrong key is answered in the key box itself, and the window stays open and
                // undisposed so that it can be corrected.
                Assert.Equal("Key incorrect", Box("textBox_key").Text);
                Assert.True(licence.Visible && !licence.IsDisposed);
                Assert.Null(component.OptimizationWindow);
                // The rejected key is not stored in the settings.
                Assert.Equal("", Opossum2_0_Proto_A.Properties.Settings.Default.user_key);
            }
        }

        [Fact]
        public void VariablesBoxTooltipHasTheResourceTitle()
        {
            using (var host = new TestHost())
            {
                var attributes = Attributes(host);
                var point = Center(attributes.VariablesBox);
                // The centre of the Variables box must count as a tooltip region, or the host
                // would never ask SetupTooltip.
                Assert.True(attributes.IsTooltipRegion(point));
                var args = new GH_TooltipDisplayEventArgs();
                // SetupTooltip fills the given args; title and help text both come from the
                // resources.
                attributes.SetupTooltip(point, args);
                Assert.Equal(Resources.OpossumAttribs_TooltipVariableTitle, args.Title);
                Assert.Equal(Resources.OpossumAttribs_TooltipVariableHelptext, args.Text);
            }
        }

        [Fact]
        public void CanvasPaintsTheSelectedComponentAndItsLinks()
        {
            using (var host = new TestHost())
            {
                // Selected so that the paint pass draws the selected state and the component's
                // links.
                host.Example.Optimizer.Attributes.Selected = true;
                var canvas = host.Editor.Canvas;
                using (var bitmap = new Bitmap(canvas.Width, canvas.Height))
                {
                    // Renders the canvas control into the bitmap as it would appear on screen.
                    canvas.DrawToBitmap(bitmap, new Rectangle(Point.Empty, canvas.Size));
                    // The painted capsule differs from the background at the component's centre.
                    var center = Point.Round(Center(host.Example.Optimizer.Attributes.Bounds));
                    // Relies on canvas and control coordinates being the same, as At does; if the
                    // centre pixel keeps the background colour, nothing was painted there.
                    Assert.NotEqual(canvas.BackColor.ToArgb(), bitmap.GetPixel(center.X, center.Y).ToArgb());
                }
            }
        }
    }
}
