using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using BelviLix.Plugins.Application.AHU;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.AHU;
using BelviLix.Plugins.Revit;
using ExSelectProBelviLixPlugin.RevitApplication;

/// <summary>
/// The application as a command builds it, on a new document, with its dialogs answered: each message is kept and
/// answered Yes, and the unit file to import is AhuFile. Air flows are given in l/s and pressure drops in Pa.
/// </summary>
internal class TestApplication : CustomerAhuPluginApplication
{
    public readonly List<string> Messages = new List<string>();
    public readonly UIDocument UiDoc = new UIDocument(new Document());
    public string AhuFile;

    public TestApplication()
    {
        InitCommand(new ExternalCommandData { Application = new UIApplication { ActiveUIDocument = UiDoc } });
    }

    protected override bool ShowMessage(string text, string caption, bool askYesNo)
    {
        Messages.Add(text);
        return true;
    }

    protected override string SelectAhuFile(CustomerData customerData) { return AhuFile; }

    public void Select(params Element[] elements) { UiDoc.Selection.SetElementIds(elements.Select(e => e.Id).ToList()); }

    /// <summary>Every unit of this manufacturer in the document.</summary>
    public List<BaseBelviLixAhu> SelectAll()
    {
        int next = new Element(UiDoc.Document).Id.IntegerValue;
        UiDoc.Selection.SetElementIds(Enumerable.Range(1, next - 1).Select(id => new ElementId(id)).ToList());
        return BelviLixMgr.SelectBelviLixAhuOrComponent(null, UiDoc, "", true, CustomerData, false, false);
    }

    public Element Duct(string classification, double airFlow, double pressureDrop)
    {
        Element duct = new Element(UiDoc.Document);
        duct.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM).Set(classification);
        duct.get_Parameter(BuiltInParameter.RBS_DUCT_FLOW_PARAM).Set(airFlow / 28.316846592);
        duct.get_Parameter(BuiltInParameter.RBS_PRESSURE_DROP).Set(pressureDrop / 3.280839895);
        return duct;
    }

    /// <summary>A unit of the manufacturer, placed and dimensioned for the same point on both sides.</summary>
    public PluginAhu Unit(CustomerData customerData, double airFlow, double pressureDrop)
    {
        FamilyInstance element = new FamilyInstance(UiDoc.Document);
        PluginAhu ahu = new PluginAhu
        {
            Name = "AHU-" + element.Id.IntegerValue, ElementId = element.Id.IntegerValue, Element = element, TechnicalData = "Rotary heat exchanger",
            SupplyAirFlow = airFlow, ExhaustAirFlow = airFlow, SupplyPressureDrop = pressureDrop, ExhaustPressureDrop = pressureDrop
        };
        BelviLixMgr.InstallAhu(UiDoc, ahu, customerData, false);
        return ahu;
    }

    /// <summary>Connects the unit to a new system holding one duct.</summary>
    public void Connect(PluginAhu unit, string classification, double airFlow, double pressureDrop)
    {
        MechanicalSystem system = new MechanicalSystem(UiDoc.Document);
        system.DuctNetwork.Add(Duct(classification, airFlow, pressureDrop));
        unit.Element.MEPModel.ConnectorManager.Connectors.Add(new Connector { IsConnected = true, Flow = airFlow, MEPSystem = system });
    }
}
