// Stand-in for Revit itself, doing Revit's part and no more: reads an .addin manifest, creates its application,
// calls OnStartup (reporting a failure, as Revit does, and going on) and prints the ribbon items, then builds a small
// document with a supply and an exhaust duct, both selected, and runs each command class named on the command line.
// Usage: RevitAPI.exe <manifest.addin> [full command class name ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Autodesk.Revit
{
    public static class Revit
    {
        public static int Main(string[] args)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(args[0]));
            UIControlledApplication controlledApplication = new UIControlledApplication();
            List<Assembly> addIns = new List<Assembly>();

            // An add-in's dependencies are taken from its folder, whatever version they are asked for in.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string path = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };

            foreach (XElement addIn in XElement.Load(args[0]).Elements("AddIn"))
            {
                addIns.Add(Assembly.LoadFrom(Path.Combine(folder, (string)addIn.Element("Assembly"))));
                if ((string)addIn.Attribute("Type") != "Application") continue;
                try
                {
                    IExternalApplication application = (IExternalApplication)addIns.Last().CreateInstance((string)addIn.Element("FullClassName"));
                    Console.WriteLine("OnStartup: " + application.OnStartup(controlledApplication));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("OnStartup failed: " + ex.GetBaseException().Message);
                }
            }

            foreach (RibbonPanel panel in controlledApplication.GetRibbonPanels()) Print(panel, "");

            Document document = new Document();
            UIDocument uiDoc = new UIDocument(document);
            uiDoc.Selection.SetElementIds(new List<ElementId> { Duct(document, "Supply Air", 17.657, 30.48).Id, Duct(document, "Exhaust Air", 15.892, 24.384).Id });
            ExternalCommandData commandData = new ExternalCommandData { Application = new UIApplication { ActiveUIDocument = uiDoc } };

            foreach (string name in args.Skip(1))
            {
                string message = "";
                try
                {
                    Type type = addIns.Select(a => a.GetType(name)).First(t => t != null);
                    Result result = ((IExternalCommand)Activator.CreateInstance(type)).Execute(commandData, ref message, new ElementSet());
                    Console.WriteLine(name + ": " + result + " " + message);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(name + " failed: " + ex.GetBaseException().Message);
                }
            }
            return 0;
        }

        /// <summary>A duct of a system classification, with its flow and pressure drop in Revit's internal units.</summary>
        private static Element Duct(Document document, string classification, double flow, double pressureDrop)
        {
            Element duct = new Element(document) { Name = classification + " duct" };
            duct.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM).Set(classification);
            duct.get_Parameter(BuiltInParameter.RBS_DUCT_FLOW_PARAM).Set(flow);
            duct.get_Parameter(BuiltInParameter.RBS_PRESSURE_DROP).Set(pressureDrop);
            return duct;
        }

        private static void Print(RibbonItem item, string indent)
        {
            Console.WriteLine(indent + item.Name);
            foreach (RibbonItem child in item.Items) Print(child, indent + "  ");
        }
    }
}
