using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BelviLix.Plugins.Application.AHU;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.AHU;
using BelviLix.Plugins.Revit.AHU;
using RevitExceptions = Autodesk.Revit.Exceptions;

namespace BelviLix.Plugins.Revit
{
    public static class BelviLixMgr
    {
        /// <summary>
        /// Revit's internal units of air flow (cubic feet per second) in l/s and of pressure in Pa.
        /// </summary>
        private const double litresPerSecond = 28.316846592;
        private const double pascals = 3.280839895;

        /// <summary>
        /// Prefix of the element's parameters that keep the unit's data.
        /// </summary>
        private const string parameterPrefix = "BelviLix ";

        /// <summary>
        /// Per side, the unit gets the largest air flow and the summed pressure drops of the ducts that the user picks.
        /// Esc: the unit gets no data, or, when required, ApplicationException.
        /// </summary>
        public static void GetAirFlowsAndPressureDrops(UIDocument uiDoc, string prompt, BaseBelviLixAhu ahu, bool required)
        {
            IList<Reference> references;
            try
            {
                references = uiDoc.Selection.PickObjects(ObjectType.Element, prompt);
            }
            catch (RevitExceptions.OperationCanceledException)
            {
                if (required)
                    throw new ApplicationException("No ducts were selected for the air handling unit.");
                return;
            }

            ReadDuctwork(references.Select(reference => uiDoc.Document.GetElement(reference.ElementId)), ahu);
        }

        /// <summary>
        /// Reads the ducts of the systems of the unit's connectors as GetAirFlowsAndPressureDrops does.
        /// </summary>
        public static void ReadConnectedDuctwork(BelviLixAhu unit, BaseBelviLixAhu ahu)
        {
            List<Element> ducts = new List<Element>();
            List<int> systemIds = new List<int>();
            foreach (Connector connector in unit.GetConnectors())
            {
                MechanicalSystem system = connector.MEPSystem as MechanicalSystem;
                if (system == null || systemIds.Contains(system.Id.IntegerValue))
                    continue;
                systemIds.Add(system.Id.IntegerValue);
                ducts.AddRange(system.DuctNetwork.Cast<Element>());
            }

            ReadDuctwork(ducts, ahu);
        }

        /// <summary>
        /// Supply air ducts make the supply side, return and exhaust air ducts the exhaust side.
        /// </summary>
        private static void ReadDuctwork(IEnumerable<Element> ducts, BaseBelviLixAhu ahu)
        {
            ahu.SupplyAirFlow = ahu.ExhaustAirFlow = ahu.SupplyPressureDrop = ahu.ExhaustPressureDrop = 0;
            foreach (Element duct in ducts)
            {
                Parameter classification = duct.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
                if (classification == null)
                    continue;

                double airFlow = duct.get_Parameter(BuiltInParameter.RBS_DUCT_FLOW_PARAM).AsDouble() * litresPerSecond;
                double pressureDrop = duct.get_Parameter(BuiltInParameter.RBS_PRESSURE_DROP).AsDouble() * pascals;
                switch (classification.AsString())
                {
                    case "Supply Air":
                        ahu.SupplyAirFlow = Math.Max(ahu.SupplyAirFlow, airFlow);
                        ahu.SupplyPressureDrop += pressureDrop;
                        break;
                    case "Return Air":
                    case "Exhaust Air":
                        ahu.ExhaustAirFlow = Math.Max(ahu.ExhaustAirFlow, airFlow);
                        ahu.ExhaustPressureDrop += pressureDrop;
                        break;
                }
            }
        }

        /// <summary>
        /// The customer's units among the elements that the user picks, with the data that InstallAhu stored; a
        /// component stands for its unit unless separateInletAndOutlet. Esc: none, or, when required,
        /// ApplicationException.
        /// </summary>
        public static List<BaseBelviLixAhu> SelectBelviLixAhuOrComponent(UIApplication app, UIDocument uiDoc, string prompt, bool allowMultiple, CustomerData customerData, bool required, bool separateInletAndOutlet)
        {
            List<BaseBelviLixAhu> ahus = new List<BaseBelviLixAhu>();
            IList<Reference> references;
            try
            {
                references = allowMultiple
                    ? uiDoc.Selection.PickObjects(ObjectType.Element, prompt)
                    : new List<Reference> { uiDoc.Selection.PickObject(ObjectType.Element, prompt) };
            }
            catch (RevitExceptions.OperationCanceledException)
            {
                if (required)
                    throw new ApplicationException("No " + customerData.Customer + " air handling unit was selected.");
                return ahus;
            }

            foreach (Reference reference in references)
            {
                FamilyInstance element = uiDoc.Document.GetElement(reference.ElementId) as FamilyInstance;
                if (element != null && !separateInletAndOutlet && element.SuperComponent is FamilyInstance)
                    element = (FamilyInstance)element.SuperComponent;

                Parameter manufacturer = element == null ? null : Data(element, "Manufacturer");
                if (manufacturer == null || manufacturer.AsString() != customerData.ManufacturerId ||
                    ahus.Exists(ahu => ahu.ElementId == element.Id.IntegerValue))
                    continue;

                ahus.Add(new PluginAhu
                {
                    Name = Data(element, "Name").AsString(),
                    ElementId = element.Id.IntegerValue,
                    SupplyAirFlow = Data(element, "SupplyAirFlow").AsDouble(),
                    ExhaustAirFlow = Data(element, "ExhaustAirFlow").AsDouble(),
                    SupplyPressureDrop = Data(element, "SupplyPressureDrop").AsDouble(),
                    ExhaustPressureDrop = Data(element, "ExhaustPressureDrop").AsDouble(),
                    FamilyFile = Data(element, "FamilyFile").AsString(),
                    TechnicalData = Data(element, "TechnicalData").AsString(),
                    Element = element,
                    CustomerData = customerData
                });
            }

            return ahus;
        }

        /// <summary>
        /// A unit with an ElementId updates that element; one without is placed at a picked point from its family
        /// file, downloaded into the data folder. The element gets the manufacturer and the unit's data and, with
        /// insertAirFlows, its air flows in the instance's flow parameters.
        /// </summary>
        public static void InstallAhu(UIDocument uiDoc, BaseBelviLixAhu ahu, CustomerData customerData, bool insertAirFlows)
        {
            Document document = uiDoc.Document;
            FamilyInstance element;
            if (ahu.ElementId != 0)
            {
                element = (FamilyInstance)document.GetElement(new ElementId(ahu.ElementId));
            }
            else
            {
                string familyPath = Path.Combine(customerData.DataFolder, Path.GetFileName(ahu.FamilyFile));
                Directory.CreateDirectory(customerData.DataFolder);
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(ahu.FamilyFile, familyPath);
                }

                Family family;
                if (!document.LoadFamily(familyPath, out family))
                    throw new ApplicationException("The family of the air handling unit " + ahu.Name + " could not be loaded.");

                FamilySymbol symbol = (FamilySymbol)document.GetElement(family.GetFamilySymbolIds().First());
                if (!symbol.IsActive)
                    symbol.Activate();

                XYZ location = uiDoc.Selection.PickPoint("Pick the location of the air handling unit " + ahu.Name);
                element = document.Create.NewFamilyInstance(location, symbol, StructuralType.NonStructural);
                ahu.ElementId = element.Id.IntegerValue;
            }

            Data(element, "Manufacturer").Set(customerData.ManufacturerId);
            Data(element, "Name").Set(ahu.Name);
            Data(element, "SupplyAirFlow").Set(ahu.SupplyAirFlow);
            Data(element, "ExhaustAirFlow").Set(ahu.ExhaustAirFlow);
            Data(element, "SupplyPressureDrop").Set(ahu.SupplyPressureDrop);
            Data(element, "ExhaustPressureDrop").Set(ahu.ExhaustPressureDrop);
            Data(element, "FamilyFile").Set(ahu.FamilyFile);
            Data(element, "TechnicalData").Set(ahu.TechnicalData);

            if (insertAirFlows)
            {
                element.LookupParameter("Supply Air Flow").Set(ahu.SupplyAirFlow / litresPerSecond);
                element.LookupParameter("Exhaust Air Flow").Set(ahu.ExhaustAirFlow / litresPerSecond);
            }
        }

        private static Parameter Data(Element element, string name)
        {
            return element.LookupParameter(parameterPrefix + name);
        }
    }
}
