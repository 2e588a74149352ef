// Stand-in for the Grasshopper host: document objects. Only the members the plug-ins call.
using System;
using System.Drawing;
using System.Windows.Forms;
using GH_IO.Serialization;

namespace Grasshopper.Kernel
{
    public enum GH_Exposure { primary, secondary, tertiary, quarternary, quinary, senary, septenary, hidden }

    public enum GH_ObjectResponse { Ignore, Handled, Capture, Release }

    public interface IGH_DocumentObject
    {
        string Name { get; }
        string NickName { get; set; }
        string Description { get; }
        Guid ComponentGuid { get; }
        Guid InstanceGuid { get; }
        IGH_Attributes Attributes { get; set; }
        GH_Document OnPingDocument();
        void RecordUndoEvent(string name);
    }

    public abstract class GH_DocumentObject : IGH_DocumentObject
    {
        protected IGH_Attributes m_attributes;

        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
        }

        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public Guid InstanceGuid { get; private set; }
        public abstract Guid ComponentGuid { get; }
        public virtual bool Obsolete => false;
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        protected virtual Bitmap Icon => null;
        public Bitmap Icon_24x24 => Icon;

        /// <summary>Set when the object is added to a document.</summary>
        public GH_Document Document { get; set; }

        public IGH_Attributes Attributes
        {
            get
            {
                if (m_attributes == null)
                    CreateAttributes();
                return m_attributes;
            }
            set { m_attributes = value; }
        }

        public abstract void CreateAttributes();

        public void NewInstanceGuid()
        {
            InstanceGuid = Guid.NewGuid();
        }

        public void NewInstanceGuid(Guid id)
        {
            InstanceGuid = id;
        }

        public virtual GH_Document OnPingDocument() => Document;

        /// <summary>Disconnects the object's inputs from their sources.</summary>
        public void IsolateObject()
        {
            if (this is IGH_Component component)
                foreach (var input in component.Params.Input)
                    input.RemoveAllSources();
            else
                (this as IGH_Param)?.RemoveAllSources();
        }

        public void RecordUndoEvent(string name)
        {
            // Only the name is kept, with no state to restore, while Grasshopper records undo
            // actions that can be undone.
            OnPingDocument()?.UndoNames.Add(name);
        }

        public virtual bool Write(GH_IWriter writer)
        {
            writer.SetGuid("InstanceGuid", InstanceGuid);
            writer.SetString("NickName", NickName);
            return true;
        }

        public virtual bool Read(GH_IReader reader)
        {
            InstanceGuid = reader.GetGuid("InstanceGuid");
            NickName = reader.GetString("NickName");
            return true;
        }

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled = true)
        {
            var item = new ToolStripMenuItem(text) { Enabled = enabled };
            if (click != null)
                item.Click += click;
            menu.Items.Add(item);
            return item;
        }

        public static ToolStripSeparator Menu_AppendSeparator(ToolStrip menu)
        {
            var separator = new ToolStripSeparator();
            menu.Items.Add(separator);
            return separator;
        }
    }

    public class GH_SolutionExpiredEventArgs : EventArgs
    {
    }

    /// <summary>An object that takes part in solutions and can be locked (disabled).</summary>
    public abstract class GH_ActiveObject : GH_DocumentObject
    {
        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
        }

        public bool Locked { get; set; }
        public bool Hidden { get; set; }

        public event EventHandler<GH_SolutionExpiredEventArgs> SolutionExpired;

        /// <summary>Tells listeners the data changed; recompute runs a new document solution.</summary>
        public void ExpireSolution(bool recompute)
        {
            // Nothing downstream is expired here, while Grasshopper also expires the objects that
            // read this one's data.
            SolutionExpired?.Invoke(this, new GH_SolutionExpiredEventArgs());
            if (recompute)
                OnPingDocument()?.NewSolution(false);
        }

        /// <summary>Computes this object's output data from its sources.</summary>
        internal abstract void Solve();
    }
}
