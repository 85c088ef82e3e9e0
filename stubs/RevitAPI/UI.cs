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

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType { Unknown, English_USA, Spanish, Turkish }

    public class Application
    {
        /// <summary>
        /// VersionNumber is a fixed string in this stub, unlike Revit, where it reports the version
        /// of the running program.
        /// </summary>
        public string VersionNumber { get; internal set; } = "2027";
        public string SharedParametersFilename { get; set; } = "";

        /// <summary>null when the file is missing or empty; its groups live in memory (per path) for the process.</summary>
        public DefinitionFile OpenSharedParameterFile() =>
            System.IO.File.Exists(SharedParametersFilename) && new System.IO.FileInfo(SharedParametersFilename).Length > 0 ? DefinitionFile.Of(SharedParametersFilename) : null;
    }

    public class ControlledApplication
    {
        /// <summary>
        /// Language starts as English_USA whatever the user runs, unlike Revit, which reports the
        /// language of the running session; the VersionNumber below is likewise fixed.
        /// </summary>
        public LanguageType Language { get; internal set; } = LanguageType.English_USA;
        public string VersionNumber { get; internal set; } = "2027";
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

    public enum Result { Succeeded, Cancelled, Failed }

    public class ExternalCommandData
    {
        public UIApplication Application { get; } = new UIApplication();
    }

    public class UIApplication
    {
        public UIDocument ActiveUIDocument { get; internal set; }
        public ApplicationServices.Application Application { get; } = new ApplicationServices.Application();
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class UIControlledApplication
    {
        public ApplicationServices.ControlledApplication ControlledApplication { get; } = new ApplicationServices.ControlledApplication();
        public IntPtr MainWindowHandle { get; internal set; }
        internal List<string> Tabs { get; } = new List<string>();
        internal List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();

        public void CreateRibbonTab(string tabName)
        {
            if (Tabs.Contains(tabName)) throw new ArgumentException("Tab exists: " + tabName);
            Tabs.Add(tabName);
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!Tabs.Contains(tabName)) throw new ArgumentException("No such tab: " + tabName);
            var panel = new RibbonPanel(tabName, panelName);
            Panels.Add(panel);
            return panel;
        }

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

    public enum UITheme { Light, Dark }

    public static class UIThemeManager
    {
        /// <summary>
        /// CurrentTheme starts as Light here and changes only through internal code, unlike Revit,
        /// which reports the theme the user has chosen.
        /// </summary>
        public static UITheme CurrentTheme { get; internal set; } = UITheme.Light;
    }

    public enum ContextualHelpType { Url }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType type, string path) { HelpType = type; HelpPath = path; }
        internal ContextualHelpType HelpType { get; }
        internal string HelpPath { get; }
    }

    public abstract class RibbonItemData
    {
        internal string Name { get; set; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        internal string Text { get; set; }
        internal string AssemblyName { get; set; }
        internal string ClassName { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name; Text = text; AssemblyName = assemblyName; ClassName = className;
        }
    }

    /// <summary>A ribbon panel that keeps the items and the slide-out position it was given.</summary>
    public class RibbonPanel
    {
        internal RibbonPanel(string tab, string name) { Tab = tab; Name = name; }
        internal string Tab { get; }
        internal string Name { get; }
        internal List<RibbonItem> Items { get; } = new List<RibbonItem>();
        internal int SlideOutIndex { get; private set; } = -1;

        public RibbonItem AddItem(RibbonItemData data)
        {
            // Only push-button data is accepted here and any other item data throws, unlike Revit,
            // whose AddItem also builds pulldown, split, combo box, text box and radio-group
            // items.
            if (!(data is PushButtonData)) throw new ArgumentException("Only push buttons are supported.");
            var item = new PushButton { Data = (PushButtonData)data };
            Items.Add(item);
            return item;
        }

        public void AddSlideOut() { SlideOutIndex = Items.Count; }
    }

    public class RibbonItem
    {
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        internal ContextualHelp Help { get; private set; }
        public void SetContextualHelp(ContextualHelp help) { Help = help; }
    }

    public class RibbonButton : RibbonItem
    {
        public System.Windows.Media.ImageSource Image { get; set; }
        public System.Windows.Media.ImageSource LargeImage { get; set; }
    }

    public class PushButton : RibbonButton
    {
        internal PushButtonData Data { get; set; }
    }
}
