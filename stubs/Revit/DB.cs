// Stand-in for the Revit API: Revit is a CAD host and is not rebuilt here. It holds only the types and members that
// the add-in calls, with plain behaviour, plus the constructors and setters that a test or Revit.cs needs to build a
// model. Transactions do nothing; a parameter looked up by name is made empty on first use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public ElementId(int id) { IntegerValue = id; }
        public int IntegerValue { get; private set; }
    }

    public class Reference
    {
        public Reference(ElementId id) { ElementId = id; }
        public ElementId ElementId { get; private set; }
    }

    public class XYZ
    {
        /// <summary>
        /// Coordinates are dropped here, unlike Revit's XYZ, which keeps them as X, Y and Z.
        /// </summary>
        public XYZ(double x, double y, double z) { }
    }

    public enum BuiltInParameter { RBS_SYSTEM_CLASSIFICATION_PARAM, RBS_DUCT_FLOW_PARAM, RBS_PRESSURE_DROP }

    public class Parameter
    {
        private object value;
        public double AsDouble() { return value is double ? (double)value : 0; }
        public string AsString() { return value as string; }
        public bool Set(double value) { this.value = value; return true; }
        public bool Set(string value) { this.value = value; return true; }
    }

    public class Element
    {
        private readonly Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();

        public Element(Document document) { Id = document.Add(this); }
        public ElementId Id { get; private set; }
        public string Name { get; set; }

        public Parameter LookupParameter(string name)
        {
            // An unknown name gets a new empty parameter, where Revit's LookupParameter returns
            // null.
            if (!parameters.ContainsKey(name)) parameters[name] = new Parameter();
            return parameters[name];
        }

        public Parameter get_Parameter(BuiltInParameter parameterId) { return LookupParameter(parameterId.ToString()); }
    }

    public class ElementSet : List<Element> { }

    public class Document
    {
        private readonly List<Element> elements = new List<Element>();

        public Document() { Create = new Creation.Document(this); }
        public Creation.Document Create { get; private set; }

        internal ElementId Add(Element element)
        {
            elements.Add(element);
            return new ElementId(elements.Count);
        }

        /// <summary>
        /// An id outside 1 to the element count throws here, where Revit's GetElement returns null.
        /// </summary>
        public Element GetElement(ElementId id) { return elements[id.IntegerValue - 1]; }

        /// <summary>Makes a family with one symbol, both named after the file; false when there is no such file.</summary>
        public bool LoadFamily(string filename, out Family family)
        {
            string name = Path.GetFileNameWithoutExtension(filename);
            family = File.Exists(filename) ? new Family(this) { Name = name, Symbol = new FamilySymbol(this) { Name = name } } : null;
            return family != null;
        }
    }

    public class Transaction : IDisposable
    {
        public Transaction(Document document, string name) { }
        /// <summary>
        /// Revit throws when a document is changed outside a started transaction; here nothing
        /// checks that.
        /// </summary>
        public void Start() { }
        public void Commit() { }
        public void Dispose() { }
    }

    public class Family : Element
    {
        public Family(Document document) : base(document) { }
        internal FamilySymbol Symbol;
        public ISet<ElementId> GetFamilySymbolIds() { return new HashSet<ElementId> { Symbol.Id }; }
    }

    public class FamilySymbol : Element
    {
        public FamilySymbol(Document document) : base(document) { }
        public bool IsActive { get; private set; }
        public void Activate() { IsActive = true; }
    }

    public class FamilyInstance : Element
    {
        public FamilyInstance(Document document) : base(document) { MEPModel = new MEPModel(); }
        public MEPModel MEPModel { get; private set; }
        public Element SuperComponent { get; set; }
    }

    public class MEPModel
    {
        public MEPModel() { ConnectorManager = new ConnectorManager(); }
        public ConnectorManager ConnectorManager { get; private set; }
    }

    public class ConnectorManager
    {
        public ConnectorManager() { Connectors = new ConnectorSet(); }
        public ConnectorSet Connectors { get; private set; }
    }

    public class ConnectorSet : List<Connector> { }

    public class Connector
    {
        public bool IsConnected { get; set; }
        /// <summary>Air flow in Revit's internal unit, cubic feet per second.</summary>
        public double Flow { get; set; }
        public MEPSystem MEPSystem { get; set; }
    }

    public class MEPSystem : Element
    {
        public MEPSystem(Document document) : base(document) { }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class MechanicalSystem : MEPSystem
    {
        public MechanicalSystem(Document document) : base(document) { DuctNetwork = new ElementSet(); }
        public ElementSet DuctNetwork { get; private set; }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural }
}

namespace Autodesk.Revit.Creation
{
    public class Document
    {
        private readonly DB.Document document;
        internal Document(DB.Document document) { this.document = document; }

        public DB.FamilyInstance NewFamilyInstance(DB.XYZ location, DB.FamilySymbol symbol, StructuralType structuralType)
        {
            // The location and structural type are ignored and the symbol need not be active,
            // whereas Revit places the instance at the point and refuses an inactive symbol.
            return new DB.FamilyInstance(document) { Name = symbol.Name };
        }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual }
    public enum RegenerationOption { Manual }

    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { }
    }

    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { }
    }
}

namespace Autodesk.Revit.Exceptions
{
    /// <summary>The user cancelled a pick (Esc).</summary>
    public class OperationCanceledException : Exception
    {
        public OperationCanceledException(string message) : base(message) { }
    }
}
