// Stand-in for the Revit UI API (Autodesk.Revit.UI and Autodesk.Revit.Attributes), not Revit: the command and
// application interfaces, and UI objects that record what the add-in asks of them. Written from TelbeMex's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }

    public enum RegenerationOption { Manual }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        internal TransactionMode Mode { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { Option = option; }
        internal RegenerationOption Option { get; }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class ThemeChangedEventArgs : EventArgs { }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        internal List<ElementId> Ids { get; } = new List<ElementId>();
        public ICollection<ElementId> GetElementIds() => Ids.ToList();
    }
}

namespace Autodesk.Revit.UI
{
    using Autodesk.Revit.UI.Events;

    public enum Result { Succeeded }

    public class ExternalCommandData { }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnShutdown(UIControlledApplication application);
    }

    public class UIControlledApplication
    {
        internal List<EventHandler<ThemeChangedEventArgs>> ThemeHandlers { get; } = new List<EventHandler<ThemeChangedEventArgs>>();

        public event EventHandler<ThemeChangedEventArgs> ThemeChanged
        {
            add => ThemeHandlers.Add(value);
            remove => ThemeHandlers.Remove(value);
        }
    }

    public class UIDocument
    {
        internal UIDocument(Document doc) { Document = doc; }
        public Document Document { get; }
        public View ActiveView { get; internal set; }
        public Selection.Selection Selection { get; } = new Selection.Selection();
    }

    public class RibbonButton
    {
        public System.Windows.Media.ImageSource Image { get; set; }
        public System.Windows.Media.ImageSource LargeImage { get; set; }
    }

    public class PushButton : RibbonButton { }
}
