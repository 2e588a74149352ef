// Stand-in for the Grasshopper host: the document that holds the objects and computes solutions.
// Only the members the plug-ins call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
    public class GH_Document
    {
        private readonly List<IGH_DocumentObject> _objects = new List<IGH_DocumentObject>();

        /// <summary>The saved file, or null for a document that was never saved.</summary>
        public string FilePath { get; set; }

        public string DisplayName => FilePath == null ? "unnamed" : System.IO.Path.GetFileNameWithoutExtension(FilePath);

        public IList<IGH_DocumentObject> Objects => _objects.AsReadOnly();

        /// <summary>Names of the recorded undo events, newest last.</summary>
        public List<string> UndoNames { get; } = new List<string>();

        public bool AddObject(IGH_DocumentObject obj, bool update)
        {
            ((GH_DocumentObject)obj).Document = this;
            _objects.Add(obj);
            if (update)
                NewSolution(false);
            return true;
        }

        /// <summary>Top-level objects, and with topLevelOnly false also the components' parameters.</summary>
        private IEnumerable<IGH_DocumentObject> AllObjects(bool topLevelOnly)
        {
            foreach (var obj in _objects)
            {
                yield return obj;
                if (!topLevelOnly && obj is IGH_Component component)
                    foreach (var param in component.Params)
                        yield return param;
            }
        }

        public IGH_DocumentObject FindObject(Guid id, bool onlyTopLevelObjects)
        {
            return AllObjects(onlyTopLevelObjects).FirstOrDefault(o => o.InstanceGuid == id);
        }

        public IGH_Attributes FindAttribute(Guid id)
        {
            return FindObject(id, false)?.Attributes;
        }

        /// <summary>
        /// Recomputes every object, sources before the objects that read them.
        /// </summary>
        public void NewSolution(bool expireAllObjects)
        {
            var done = new HashSet<GH_ActiveObject>();
            foreach (var obj in _objects.OfType<GH_ActiveObject>())
                Solve(obj, done);
        }

        private void Solve(GH_ActiveObject obj, HashSet<GH_ActiveObject> done)
        {
            if (!done.Add(obj))
                return;
            var inputs = obj is GH_Component component ? component.Params.Input : new List<IGH_Param> { (IGH_Param)obj };
            foreach (var source in inputs.SelectMany(p => p.Sources))
            {
                var param = (GH_Param)source;
                Solve(param.Owner as GH_ActiveObject ?? param, done);
            }
            obj.Solve();
        }
    }
}
