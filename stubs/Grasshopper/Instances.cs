// Stand-in for the Grasshopper host: the global instances the plug-ins reach (editor, canvas,
// cursors, settings). Only the members the plug-ins call.
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Grasshopper
{
    public static class Instances
    {
        /// <summary>The open editor; set when an editor is created.</summary>
        public static GH_DocumentEditor DocumentEditor { get; set; }

        public static GH_Canvas ActiveCanvas => DocumentEditor?.Canvas;

        public static GH_CursorServer CursorServer { get; } = new GH_CursorServer();

        public static void InvalidateCanvas()
        {
            ActiveCanvas?.Invalidate();
        }
    }

    public static class CentralSettings
    {
        public static bool CanvasObsoleteTags { get; set; } = true;
    }

    /// <summary>
    /// Maps the host's cursor names onto standard cursors.
    /// </summary>
    public class GH_CursorServer
    {
        private static readonly Dictionary<string, Cursor> Cursors = new Dictionary<string, Cursor>
        {
            { "GH_NewWire", System.Windows.Forms.Cursors.Cross },
            { "GH_AddWire", System.Windows.Forms.Cursors.UpArrow },
            { "GH_RemoveWire", System.Windows.Forms.Cursors.No },
            { "GH_Rewire", System.Windows.Forms.Cursors.SizeAll }
        };

        public void AttachCursor(Control control, string name)
        {
            control.Cursor = Cursors.TryGetValue(name, out var cursor) ? cursor : System.Windows.Forms.Cursors.Default;
        }
    }
}
