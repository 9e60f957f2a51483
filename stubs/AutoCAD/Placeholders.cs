// Stand-in for AutoCAD's .NET API, written for this project: namespaces the code imports but takes no type
// from, and types named only by unused aliases. One small placeholder each so the imports resolve.

namespace Autodesk.AutoCAD.DatabaseServices.Filters { internal static class FiltersNamespace { } }
namespace Autodesk.AutoCAD.Windows.Data { internal static class DataNamespace { } }
namespace Autodesk.AutoCAD.GraphicsInterface { internal static class GraphicsInterfaceNamespace { } }
namespace Autodesk.AutoCAD.Internal { internal static class InternalNamespace { } }
namespace Autodesk.AutoCAD.BoundaryRepresentation { internal static class BoundaryRepresentationNamespace { } }

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Polyline3d : DBObject { }
    public class Xrecord : DBObject { }
    public class DBDictionary : DBObject { }
    public class Layout : DBObject { }
    public class LayoutManager { }
    public class PlotSettings : DBObject { }
    public class PlotSettingsValidator { }
}

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>The drawing window of a document; Handle is what the palette gives focus to.</summary>
    public class Window
    {
        public System.IntPtr Handle { get; internal set; }
    }

    /// <summary>A dockable palette window; here it only keeps its tabs. Nothing draws on a screen.</summary>
    public class PaletteSet
    {
        private readonly System.Collections.Generic.List<System.Windows.Media.Visual> visuals = new System.Collections.Generic.List<System.Windows.Media.Visual>();

        public PaletteSet(string name) { Name = name; }

        public string Name { get; }
        public bool Visible { get; set; }

        public void AddVisual(string name, System.Windows.Media.Visual control) => visuals.Add(control);
    }
}
