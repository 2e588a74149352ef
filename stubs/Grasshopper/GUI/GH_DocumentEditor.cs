// Stand-in for the Grasshopper host: the editor window holding the canvas, and window helpers.
// Only the members the plug-ins call.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Grasshopper.GUI
{
    public class GH_TooltipDisplayEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public Image Icon { get; set; }
    }

    /// <summary>Keeps the windows a plug-in opens, so they close with the editor.</summary>
    public class GH_FormShepard
    {
        public List<Form> Forms { get; } = new List<Form>();

        public void RegisterForm(Form form)
        {
            if (!Forms.Contains(form))
                Forms.Add(form);
        }
    }

    public delegate void EditorFoldStateChangedEventHandler(GH_DocumentEditor sender, EventArgs e);

    public class GH_DocumentEditor : Form
    {
        private FormWindowState _foldState;

        /// <summary>Creates the editor with an empty canvas and makes it the current one.</summary>
        public GH_DocumentEditor()
        {
            Text = "Grasshopper (stand-in)";
            ClientSize = new Size(900, 600);
            Canvas = new GH_Canvas { Dock = DockStyle.Fill };
            Controls.Add(Canvas);
            Instances.DocumentEditor = this;
        }

        public GH_Canvas Canvas { get; }
        public GH_FormShepard FormShepard { get; } = new GH_FormShepard();

        public event EditorFoldStateChangedEventHandler EditorFoldStateChanged;

        /// <summary>Shows a document on the canvas.</summary>
        public void SetDocument(GH_Document document)
        {
            Canvas.Document = document;
            Text = "Grasshopper (stand-in) - " + document.DisplayName;
            Canvas.Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (WindowState == _foldState)
                return;
            _foldState = WindowState;
            EditorFoldStateChanged?.Invoke(this, e);
        }
    }

    public static class GH_WindowsFormUtil
    {
        /// <summary>
        /// The limitToScreen argument is ignored in this stub, which only keeps the form's top-left
        /// corner at non-negative coordinates; in Grasshopper, passing true keeps the form within
        /// the screen.
        /// </summary>
        public static void CenterFormOnWindow(Form form, Control window, bool limitToScreen)
        {
            if (window == null)
                return;
            var center = window.PointToScreen(new Point(window.Width / 2, window.Height / 2));
            form.Location = new Point(Math.Max(0, center.X - form.Width / 2), Math.Max(0, center.Y - form.Height / 2));
        }
    }
}

namespace Grasshopper.Kernel
{
    public static class GH_Convert
    {
        public static Rectangle ToRectangle(RectangleF rectangle) => Rectangle.Round(rectangle);

        public static Point ToPoint(PointF point) => Point.Round(point);
    }
}
