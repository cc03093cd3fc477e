// Stand-in for the Revit UI API (RevitAPIUI.dll), as plain as DB.cs: the ribbon only records its items, and picks
// return the elements last given to Selection.SetElementIds, or are cancelled (Esc) when there are none.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIApplication
    {
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Selection.Selection();
        }

        public Document Document { get; private set; }
        public Selection.Selection Selection { get; private set; }
    }

    public class UIControlledApplication
    {
        private readonly List<RibbonPanel> panels = new List<RibbonPanel>();

        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            RibbonPanel panel = new RibbonPanel { Name = panelName };
            panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels() { return new List<RibbonPanel>(panels); }
    }

    public class RibbonItemData
    {
        public RibbonItemData(string name, string text) { Name = name; Text = text; }
        public string Name { get; private set; }
        public string Text { get; private set; }
    }

    public class SplitButtonData : RibbonItemData
    {
        public SplitButtonData(string name, string text) : base(name, text) { }
    }

    public class PushButtonData : RibbonItemData
    {
        /// <summary>
        /// The assembly and class names are dropped, while in Revit they name the command the
        /// button runs.
        /// </summary>
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text) { }
        public ImageSource LargeImage { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource ToolTipImage { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
    }

    /// <summary>Also stands for a panel, whose items are its Items.</summary>
    public class RibbonItem
    {
        internal readonly List<RibbonItem> Items = new List<RibbonItem>();
        public string Name { get; internal set; }
        public bool Enabled { get; set; }

        internal T Add<T>(T item, RibbonItemData itemData) where T : RibbonItem
        {
            // The item takes the data's text as its Name, where Revit's RibbonItem.Name is the
            // data's name.
            item.Name = itemData.Text;
            item.Enabled = true;
            Items.Add(item);
            return item;
        }
    }

    public class PushButton : RibbonItem { }

    public class SplitButton : RibbonItem
    {
        public PushButton AddPushButton(PushButtonData buttonData) { return Add(new PushButton(), buttonData); }
    }

    public class RibbonPanel : RibbonItem
    {
        /// <summary>
        /// Any data yields a SplitButton here, while Revit creates the button kind that matches the
        /// data.
        /// </summary>
        public RibbonItem AddItem(RibbonItemData itemData) { return Add(new SplitButton(), itemData); }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Element }

    public class Selection
    {
        private ICollection<ElementId> elementIds = new List<ElementId>();

        public void SetElementIds(ICollection<ElementId> elementIds) { this.elementIds = elementIds; }

        public IList<Reference> PickObjects(ObjectType objectType, string statusPrompt)
        {
            if (elementIds.Count == 0) throw new Exceptions.OperationCanceledException("The user cancelled the pick.");
            return elementIds.Select(id => new Reference(id)).ToList();
        }

        public Reference PickObject(ObjectType objectType, string statusPrompt)
        {
            return PickObjects(objectType, statusPrompt)[0];
        }

        public XYZ PickPoint(string statusPrompt) { return new XYZ(0, 0, 0); }
    }
}
