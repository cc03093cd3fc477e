/*
 * Holds the shared command logic of a manufacturer's Revit plugin. Each command must call
 * InitCommand first, because it stores the application and active document in the app and uiDoc
 * fields, which the selection and install steps use. Commands gather units from the model or from
 * a file and wrap them in an AhuProject. ShowInstallDialog then writes that project into the model
 * in one transaction after the user answers Yes. CommandUpdateAhu prepares a project and a new
 * session for the web connection, and CommandUpdateAhuPost maps the answer back onto the sent
 * elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.AHU;
using BelviLix.Plugins.Revit.AHU;
using log4net;
using log4net.Config;
using Win32 = Microsoft.Win32;

namespace BelviLix.Plugins.Revit.UI
{
    /// <summary>
    /// Base of a manufacturer's Revit application and its commands. Only ShowMessage and SelectAhuFile show dialogs.
    /// </summary>
    public abstract class RevitAhuPluginApplication
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(RevitAhuPluginApplication));

        /// <summary>
        /// These fields are null until InitCommand runs.
        /// </summary>
        protected UIApplication app;
        protected UIDocument uiDoc;

        /// <summary>
        /// Configures log4net from the file of that name beside the plugin assembly.
        /// </summary>
        protected RevitAhuPluginApplication(string pluginName, string loggingConfigurationFileName)
        {
            PluginName = pluginName;
            // GetType() resolves to the concrete subclass, so the configuration file is looked for
            // beside that subclass's assembly.
            XmlConfigurator.Configure(new FileInfo(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), loggingConfigurationFileName)));
        }

        public string PluginName { get; private set; }

        public CustomerData CustomerData { get; set; }

        public virtual Result OnStartup(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public virtual Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public void InitCommand(ExternalCommandData commandData)
        {
            app = commandData.Application;
            uiDoc = app.ActiveUIDocument;
            // This is the plugin's own ApplicationException, because the enclosing
            // BelviLix.Plugins namespace is searched before System.
            if (uiDoc == null)
                throw new ApplicationException("Open a Revit document before running " + PluginName + " commands.");
        }

        public void ShowException(Exception ex, string title)
        {
            log.Error(title, ex);
            // The log keeps the full exception, while the user sees only its message.
            ShowMessage(ex.Message, title, false);
        }

        /// <summary>
        /// With askYesNo, Yes and No buttons; true when the user chose Yes.
        /// </summary>
        protected virtual bool ShowMessage(string text, string caption, bool askYesNo)
        {
            // With OK only, the result is never Yes, so the method returns false.
            return MessageBox.Show(text, caption, askYesNo ? MessageBoxButton.YesNo : MessageBoxButton.OK) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// The unit file that the user picks; null when cancelled.
        /// </summary>
        protected virtual string SelectAhuFile(CustomerData customerData)
        {
            Win32.OpenFileDialog dialog = new Win32.OpenFileDialog
            {
                Title = "Import " + customerData.Customer + " air handling unit",
                Filter = "Air handling unit files (*.xml)|*.xml|All files (*.*)|*.*"
            };
            // ShowDialog returns bool?, and comparing it with true maps both cancel and null to
            // null.
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        public RibbonPanel GetPluginRibbonPanel(UIControlledApplication application)
        {
            // An existing panel with the plugin's name is reused, so a second call does not create
            // a second panel.
            return application.GetRibbonPanels().FirstOrDefault(panel => panel.Name == PluginName)
                ?? application.CreateRibbonPanel(PluginName);
        }

        public void AddPluginButton(Assembly assembly, SplitButton splitButton, string name, string className, ImageSource largeImage, ImageSource image, string toolTip, string longDescription, ImageSource toolTipImage, bool enabled)
        {
            // The name serves as both the button's internal name and its text, and className must
            // name a command class in that assembly.
            PushButtonData buttonData = new PushButtonData(name, name, assembly.Location, className)
            {
                LargeImage = largeImage,
                Image = image,
                ToolTip = toolTip,
                LongDescription = longDescription,
                ToolTipImage = toolTipImage
            };
            splitButton.AddPushButton(buttonData).Enabled = enabled;
        }

        public abstract AhuProject CommandInsertAhu(ref bool validateSystems, CustomerData customerData);

        public abstract List<BaseBelviLixAhu> CommandValidateAhu(CustomerData customerData, bool separateInletAndOutlet = false);

        public void CommandImportAhu(CustomerData customerData, List<Type> knownTypes)
        {
            string fileName = SelectAhuFile(customerData);
            if (fileName == null)
                return;

            AhuProject ahuProject;
            // Read or deserialization errors propagate to the caller.
            using (Stream stream = File.OpenRead(fileName))
            {
                ahuProject = AhuProject.Load(stream, knownTypes);
            }

            // Imported units keep their ElementId, so units with a nonzero id update existing
            // elements and the others are placed new. Air flows are not written to the flow
            // parameters here.
            ShowInstallDialog(false, customerData, ahuProject, InstallViewMode.InsertOrUpdate);
        }

        public void CommandViewAhu(CustomerData customerData)
        {
            // This is a single, optional pick with separateInletAndOutlet set to true, so a
            // component is read on its own. Only the first result is shown.
            List<BaseBelviLixAhu> ahus = BelviLixMgr.SelectBelviLixAhuOrComponent(app, uiDoc, "Select " + customerData.Customer + " air handling unit or component", false, customerData, false, true);
            if (ahus.Count == 0)
                ShowMessage("There is not found any " + customerData.Customer + " part. View command will be cancelled.", customerData.GetApplicationNameVersion(), false);
            else
                ShowMessage(ahus[0].Name + "\n\n" + ahus[0].TechnicalData, customerData.GetApplicationNameVersion(), false);
        }

        /// <summary>
        /// The given units or, when ahus is null, the ones the user selects (none: null); with readAirFlows each
        /// takes what its ductwork asks now. Starts a new session.
        /// </summary>
        public AhuProject CommandUpdateAhu(List<BaseBelviLixAhu> ahus, CustomerData customerData, bool readAirFlows)
        {
            // Here the pick allows several elements, and components resolve to their parent unit.
            // An element that is picked twice yields one unit.
            if (ahus == null)
                ahus = BelviLixMgr.SelectBelviLixAhuOrComponent(app, uiDoc, "Select " + customerData.Customer + " air handling units", true, customerData, false, false);

            if (ahus.Count == 0)
            {
                ShowMessage("There is not found any " + customerData.Customer + " air handling unit. Update command will be cancelled.", customerData.GetApplicationNameVersion(), false);
                return null;
            }

            // The cast requires each unit to be a BelviLixAhu, as the PluginAhu objects from
            // selection are. ReadConnectedDuctwork zeroes the unit's flows and pressure drops
            // before refilling them from the ductwork.
            if (readAirFlows)
                ahus.ForEach(ahu => BelviLixMgr.ReadConnectedDuctwork((BelviLixAhu)ahu, ahu));

            // A new GUID on each call gives the web session, and the result file named after it, a
            // fresh identity.
            customerData.SessionGuid = Guid.NewGuid();
            AhuProject ahuProject = new AhuProject();
            ahuProject.Ahus.AddRange(ahus);
            return ahuProject;
        }

        /// <summary>
        /// The received units take the element ids of the sent ones, in order, so that they update those elements.
        /// </summary>
        public void CommandUpdateAhuPost(AhuProject sentProject, AhuProject receivedProject, CustomerData customerData)
        {
            // Units are paired by position. With 3 sent and 2 received, the first 2 take the sent
            // ids. Any extra received unit keeps its own id, and any extra sent unit is ignored.
            for (int i = 0; i < Math.Min(sentProject.Ahus.Count, receivedProject.Ahus.Count); i++)
                receivedProject.Ahus[i].ElementId = sentProject.Ahus[i].ElementId;

            ShowInstallDialog(false, customerData, receivedProject, InstallViewMode.InsertOrUpdate);
        }

        public void ShowInstallDialog(bool insertAirFlows, CustomerData customerData, AhuProject ahuProject, InstallViewMode mode)
        {
            // A null or empty project returns silently, without asking the user.
            if (ahuProject == null || ahuProject.Ahus == null || ahuProject.Ahus.Count == 0)
                return;

            // Each unit gets one line in the prompt, such as "AHU-1 (update)" or "AHU-2 (new)",
            // depending on whether it has an element id.
            string units = string.Join("\n", ahuProject.Ahus.Select(ahu => ahu.Name + (ahu.ElementId == 0 ? " (new)" : " (update)")));
            if (!ShowMessage("Install these air handling units?\n\n" + units, customerData.GetApplicationNameVersion(), true))
                return;

            // All installs share one transaction. If an exception leaves Commit unreached,
            // disposing the started transaction rolls back every change.
            using (Transaction transaction = new Transaction(uiDoc.Document, "Install " + customerData.Customer + " air handling units"))
            {
                transaction.Start();
                // InstallAhu downloads the family and asks for a placement point for each new unit
                // while the transaction is open.
                ahuProject.Ahus.ForEach(ahu => BelviLixMgr.InstallAhu(uiDoc, ahu, customerData, insertAirFlows));
                transaction.Commit();
            }
        }
    }
}
