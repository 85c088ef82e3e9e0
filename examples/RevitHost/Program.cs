// Example, not Revit: does Revit's part for TelbeMex with the Revit stand-in in stubs/. It reads TelbeMex.addin, loads
// the add-in class from TelbeMex.dll, calls OnStartup and prints the ribbon it made, presses the button named on the
// command line in a blank project whose active view is a plan of one level, and calls OnShutdown.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // The manifest's Assembly is relative to the manifest's folder.
            string manifest = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TelbeMex.addin");
            XElement addIn = XDocument.Load(manifest).Root.Element("AddIn");
            string assembly = Path.Combine(Path.GetDirectoryName(manifest), addIn.Element("Assembly").Value);
            var application = (IExternalApplication)Assembly.LoadFrom(assembly).CreateInstance(addIn.Element("FullClassName").Value);

            var uiApplication = new UIControlledApplication();
            Console.WriteLine("OnStartup: " + application.OnStartup(uiApplication));
            foreach (string tab in uiApplication.Tabs)
            {
                Console.WriteLine("tab: " + tab);
                foreach (RibbonPanel panel in uiApplication.Panels.Where(p => p.Tab == tab))
                {
                    Console.WriteLine("  panel: " + panel.Name);
                    for (int i = 0; i < panel.Items.Count; i++)
                    {
                        var button = (PushButton)panel.Items[i];
                        bool slideOut = panel.SlideOutIndex >= 0 && i >= panel.SlideOutIndex;
                        Console.WriteLine($"    {button.Data.Name} | text: {button.Data.Text} | class: {button.Data.ClassName} | slide-out: {slideOut} | images: {button.Image != null && button.LargeImage != null}");
                    }
                }
            }

            var buttons = uiApplication.Panels.SelectMany(p => p.Items).Cast<PushButton>().ToList();
            PushButton pressed = buttons.FirstOrDefault(b => b.Data.Name == args.FirstOrDefault());
            if (pressed == null)
            {
                Console.WriteLine("buttons: " + string.Join(" ", buttons.Select(b => b.Data.Name)));
            }
            else
            {
                var command = (IExternalCommand)Assembly.LoadFrom(pressed.Data.AssemblyName).CreateInstance(pressed.Data.ClassName);
                var doc = new Document();
                var data = new ExternalCommandData();
                data.Application.ActiveUIDocument = new UIDocument(doc) { ActiveView = ViewPlan.Create(doc, Level.Create(doc, 0)) };
                string message = "";
                Result result = command.Execute(data, ref message, new ElementSet());
                Console.WriteLine($"{pressed.Data.Name}: {result} | message: {message}");
            }

            Console.WriteLine("OnShutdown: " + application.OnShutdown(uiApplication));
        }
    }
}
