using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BelviLix.Plugins.Application;
using BelviLix.Plugins.Application.AHU;
using BelviLix.Plugins.Application.Views;
using BelviLix.Plugins.ExSelectPro.ConnectionModule;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.AHU;
using BelviLix.Plugins.Revit;
using BelviLix.Plugins.Revit.AHU;
using BelviLix.Plugins.Revit.UI;
using BelviLix.Plugins.Revit.ExSelectPro.Properties;
using AppCommon = BelviLix.Plugins.Application;
using RevitDB = Autodesk.Revit.DB;
using RevitUI = Autodesk.Revit.UI;

namespace ExSelectProBelviLixPlugin.RevitApplication
{
    /// <summary>
    /// Revit external application that adds the ribbon buttons and runs the air handling unit
    /// commands. Each command class builds its own instance, so instance fields are rebuilt per
    /// command while static fields live for the whole Revit session.
    /// </summary>
    public class CustomerAhuPluginApplication : RevitAhuPluginApplication, IExternalApplication
    {
        /// <summary>
        /// These names label the ribbon buttons; OnStartup adds buttons for Import, Validate and
        /// View.
        /// </summary>
        public const string Revit_Command_Insert_AHU = "Insert Solribex AHU";
        public const string Revit_Command_Import_AHU = "Import Solribex AHU";
        public const string Revit_Command_Validate_AHU = "Validate Solribex AHU";
        public const string Revit_Command_Update_AHU = "Update Solribex AHU";
        public const string Revit_Command_ViewData = "View Solribex AHU data";

        private const string customerName = "Solribex";

        /// <summary>
        /// Air handling unit dimensioning software name
        /// </summary>
        private const string ahuDimensioningSoftwareName = "EXselectPRO";

        // Logging configuration file
        private const string loggingConfigurationFileName = "BelviLix.Plugins.Revit.ExSelectPro.dll.log4net";

        private const string pluginNamePostfix = " BelviLix plugin for Revit";
        private const string thisPluginName = ahuDimensioningSoftwareName + pluginNamePostfix;

        // Settings for pluging registry
        private const string pluginsRegistrySubKey = "ExSelectPro";

        ExSelectProWebConnectorModule connectorModule;

        private static CustomerAhuPluginApplication instance;
        private static readonly object instanceLock = new object();
        /// <summary>
        /// Static so that once any command has passed the update check, later commands in the same
        /// session skip it, even though each command runs on a new instance.
        /// </summary>
        private static bool updateChecker = false;

        /// <summary>
        /// List of known types from the connected external software.
        /// These types are required to resolve possible serialization problems.
        /// </summary>
        private List<Type> knownTypes = new List<Type>();

        /// <summary>
        /// The updater executable is looked up in the folder of this assembly, so it has to be
        /// installed next to the plugin dll.
        /// </summary>
        private BelviLix.Plugins.Updater updater = new BelviLix.Plugins.Updater(
            System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\PluginUpdater.exe",
            "mcrev",
            thisPluginName,
            pluginsRegistrySubKey,
            true);

        // Constructor
        public CustomerAhuPluginApplication() : base(thisPluginName, loggingConfigurationFileName)
        {
            // Failures are shown to the user and not rethrown, so construction always completes.
            // Fields assigned after the failing step keep their defaults, and connectorModule can
            // then be null.
            try
            {
                CustomerData = CustomerData.CreateCustomerData(customerName,
                    thisPluginName,
                    "EXselectPROBelviLixPlugin",
                    "EXselectPROBelviLixPluginData",
                    "SolribexMagi.cuix");

                CustomerData.ManufacturerId = "d5c4a012-9197-494f-8f51-7735d4311c73";
                CustomerData.ModuleName = ahuDimensioningSoftwareName;

                // Installation information
                CustomerData.RegistryFolder = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Zenrilix\ProUnit";

				// Customer Logo
				CustomerData.Logo = Resources.logo;

				// Combination of known types
				knownTypes = AhuProject.GetKnownTypes();
                knownTypes.AddRange(BelviLixAhu.GetKnownTypes());

                CustomerData.XMLDownloadUrl = "https://units.example/ProUnit/Tempfiles/";
                CustomerData.WebApplicationUrl = "https://units.example/ProUnit/CAD2015.aspx";

#if STAGING
                // Staging service, only in builds that define STAGING.
                CustomerData.XMLDownloadUrl = "https://staging.example/ProUnit/Tempfiles/";
                CustomerData.WebApplicationUrl = "https://staging.example/ProUnit/CAD2015.aspx";
#endif

                // Each new instance starts its own session; CommandInsertAhu replaces it again for
                // every insert.
                CustomerData.SessionGuid = Guid.NewGuid();

                // Create module for communication with the dimensioning software
                connectorModule = new ExSelectProWebConnectorModule(
                    PluginName,
                    knownTypes);
            }
            catch (Exception ex)
            {
                ShowException(ex, thisPluginName);
            }
        }

        public CustomerAhuPluginApplication Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null) instance = new CustomerAhuPluginApplication();
                }

                return instance;
            }
        }

        /// <summary>
        /// Stores this object as the shared instance before the base startup, so Instance returns
        /// the object Revit created. If adding a button fails, startup reports Failed and buttons
        /// already added are not removed here.
        /// </summary>
        public override Autodesk.Revit.UI.Result OnStartup(UIControlledApplication application)
        {
            try
            {
                instance = this;
                base.OnStartup(application);

                RibbonPanel panel = GetPluginRibbonPanel(application);

                // The split button is named by the trimmed plugin name and shows the untrimmed one
                // as text; the commands below become its items.
                SplitButtonData data = new SplitButtonData(PluginName.Trim(), PluginName);
                SplitButton splitButton = panel.AddItem(data) as SplitButton;

                Assembly thisAssembly = Assembly.GetExecutingAssembly();

                AddPluginButton(thisAssembly,
                    splitButton,
                    Revit_Command_Import_AHU,
                    "BelviLix.Plugins.Revit.ExSelectPro.ImportAhu",
                    ToImageSource(new Bitmap(Resources.Import32x32)),
                    ToImageSource(new Bitmap(Resources.Import16x16)),
                    "Import Solribex air handling unit",
                    "Import Solribex air handling unit from file",
                    ToImageSource(new Bitmap(Resources.logo)),
                    true);

                AddPluginButton(thisAssembly,
                    splitButton,
                    Revit_Command_Validate_AHU,
                    "BelviLix.Plugins.Revit.ExSelectPro.ValidateAhu",
                    ToImageSource(new Bitmap(Resources.Validate32x32)),
                    ToImageSource(new Bitmap(Resources.Validate16x16)),
                    "Validate Solribex air handling unit",
                    "Validate Solribex air handling unit with current dimensioning point",
                    ToImageSource(new Bitmap(Resources.logo)),
                    true);

                AddPluginButton(thisAssembly,
                    splitButton,
                    Revit_Command_ViewData,
                    "BelviLix.Plugins.Revit.ExSelectPro.ViewAhu",
                    ToImageSource(new Bitmap(Resources.View32x32)),
                    ToImageSource(new Bitmap(Resources.View16x16)),
                    "View Solribex air handling unit's data",
                    "View technical data of the air handling unit or it's components",
                    ToImageSource(new Bitmap(Resources.logo)),
                    true);
            }
            catch (Exception ex)
            {
                ShowException(ex, PluginName);
                return Autodesk.Revit.UI.Result.Failed;
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Commands the insert ahu.
        /// </summary>
        public void CommandInsertAhu()
        {
            try
            {
                // The update check runs until one command gets past it. A positive result from
                // Check cancels this command and leaves the flag unset, so the next command checks
                // again.
                if (!updateChecker && updater.Check() > 0)
                {
                    return;
                }

                updateChecker = true;

                // Set by CommandInsertAhu, which resets it to false, and passed on to the install
                // dialog.
                bool insertAirFlows = false;
                AhuProject ahuProject = CommandInsertAhu(ref insertAirFlows, CustomerData);

                // If no ahus was selected or inserted
                if (ahuProject == null)
                    return;

                // Open dimensioning software
                bool? valueReceived;
                AhuProject receivedProject =
                    connectorModule.OpenDimensioningSoftware(
                    ahuProject,
                    CustomerData,
                    AppCommon.ViewModels.ConnectionMode.InsertAhu,
                    out valueReceived);

                // Don't check received project if status is default: there is no working internet connection.
                if (valueReceived.HasValue)
                {
                    if ((valueReceived == false) ||
                        (receivedProject == null || receivedProject.Ahus == null || receivedProject.Ahus.Count == 0))
                        return;
                }
                else
                {
                    // Nothing is installed when no status came back.
                    return;
                }

                ShowInstallDialog(insertAirFlows,
                    CustomerData,
                    receivedProject,
                    AppCommon.ViewModels.InstallViewMode.InsertOrUpdate);
            }
            catch (Exception ex)
            {
                ShowException(ex, CustomerData.GetApplicationNameVersion());
            }
        }

        public void CommandImportAhu()
        {
            try
            {
                if (!updateChecker && updater.Check(false) > 0)
                {
                    return;
                }

                updateChecker = true;

                CommandImportAhu(CustomerData, knownTypes);
            }
            catch (Exception ex)
            {
                ShowException(ex, CustomerData.GetApplicationNameVersion());
            }
        }

        public void CommandValidateAhu()
        {
            List<BaseBelviLixAhu> ahusToUpdate = null;

            try
            {
                if (!updateChecker && updater.Check(false) > 0)
                {
                    return;
                }

                updateChecker = true;

                // Validate selected air handling units
                ahusToUpdate = CommandValidateAhu(CustomerData, true);

                // Update system and its ducts if any system was modified
                if (ahusToUpdate != null && ahusToUpdate.Count > 0)
                {
                    UpdateAhu(ahusToUpdate);
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, CustomerData.GetApplicationNameVersion());
            }
        }

        public void CommandUpdateAhu()
        {
            try
            {
                if (!updateChecker && updater.Check(false) > 0)
                {
                    return;
                }

                updateChecker = true;

                UpdateAhu();
            }
            catch (Exception ex)
            {
                ShowException(ex, CustomerData.GetApplicationNameVersion());
            }
        }

        /// <summary>
        /// Starts a new session for every insert and resets validateSystems. The project always
        /// holds exactly one PluginAhu, which the duct selection fills; the prompt lets the user
        /// continue without data by pressing Esc.
        /// </summary>
        public override AhuProject CommandInsertAhu(ref bool validateSystems, CustomerData customerData)
        {
            customerData.SessionGuid = Guid.NewGuid();
            validateSystems = false;
            AhuProject ahuProject = new AhuProject();
            PluginAhu ahu = new PluginAhu();
            ahu.CustomerData = customerData;
            ahuProject.Ahus.Add(ahu);

            try
            {
                BelviLixMgr.GetAirFlowsAndPressureDrops(uiDoc, "Select all ductworks for air handling unit and hit Finish button or continue without data by pressing Esc button", ahuProject.Ahus[0], false);
            }
            catch (BelviLix.Plugins.ApplicationException ex)
            {
                throw ex;
            }

            return ahuProject;
        }

        /// <summary>
        /// Results are shown in dialogs only; the method returns null on every path.
        /// </summary>
        public override List<BaseBelviLixAhu> CommandValidateAhu(CustomerData customerData, bool separateInletAndOutlet = false)
        {
            List<BaseBelviLixAhu> validateAhus = BelviLixMgr.SelectBelviLixAhuOrComponent(app, uiDoc, "Select " + customerData.Customer + " air handling unit", true, customerData, false, separateInletAndOutlet);

            if (validateAhus == null || validateAhus.Count == 0)
            {
                System.Windows.MessageBox.Show("There is not found any " + customerData.Customer + " part. Validate command will be cancelled.", customerData.GetApplicationNameVersion());
                return null;
            }

            // One unconnected or uncalculated unit cancels validation for the whole selection.
            // Every selected item must be a BelviLixAhu, and a PluginAhu for Validate below, or
            // the cast throws InvalidCastException.
            if (validateAhus.Find(ahu => !((BelviLixAhu)ahu).IsConnectedToDucts()) != null)
            {
                System.Windows.MessageBox.Show("The selected air handling unit is not connected to ducts. Please connect the air handling unit to ducts. " + "Validate command will be cancelled.", customerData.GetApplicationNameVersion());
                return null;
            }

            if (validateAhus.Find(ahu => !((BelviLixAhu)ahu).IsCalculated()) != null)
            {
                System.Windows.MessageBox.Show("The selected air handling unit is not calculated. " + "Please balance ductwork before running this feature. Validate command will be cancelled.", customerData.GetApplicationNameVersion());
                return null;
            }

			// Warnings from all units are shown together, separated by blank lines, in a dialog
			// whose Update button is hidden.
			List<string> warningTexts = new List<string>();

			validateAhus.ForEach(a =>
			{
				warningTexts.AddRange(((PluginAhu)a).Validate(customerData, false));
			});
			if (warningTexts.Count > 0)
			{
				WarningView wv = new WarningView()
				{
			        DataContext = string.Join("\n\n", warningTexts.ToArray()),
			        UpdateButton = { Visibility = System.Windows.Visibility.Collapsed },
			        CancelButton = { Content = "Close" }
		        };
		        wv.ShowDialog();
	        }
	        else
	        {			
		        System.Windows.MessageBox.Show("Selected air handling unit matches to the requirements of the ductworks.", customerData.GetApplicationNameVersion());
	        }

            return null;
        }

        public void CommandViewData()
        {
            try
            {
                if (!updateChecker && updater.Check(false) > 0)
                {
                    return;
                }

                updateChecker = true;

                CommandViewAhu(CustomerData);
            }
            catch (Exception ex)
            {
                ShowException(ex, CustomerData.GetApplicationNameVersion());
            }
        }

        /// <summary>
        /// A null list is passed unchanged to CommandUpdateAhu. The received data is posted only
        /// when the status is true and at least one unit came back.
        /// </summary>
        void UpdateAhu(List<BaseBelviLixAhu> ahusToUpdate = null)
        {
            AhuProject ahuProject = CommandUpdateAhu(ahusToUpdate, CustomerData, true);

            if (ahuProject != null && ahuProject.Ahus.Count > 0)
            {
                // Open dimensioning software
                bool? valueReceived;
                AhuProject receivedProject =
                    connectorModule.OpenDimensioningSoftware(
                    ahuProject,
                    CustomerData,
                    AppCommon.ViewModels.ConnectionMode.UpdateAhu,
                    out valueReceived);

                // Don't check received project if status is default: there is no working internet connection.
                if (valueReceived.HasValue)
                {
                    if ((valueReceived == false) ||
                        (receivedProject == null || receivedProject.Ahus == null || receivedProject.Ahus.Count == 0))
                        return;
                }
                else
                {
                    return;
                }

                CommandUpdateAhuPost(ahuProject, receivedProject, CustomerData);
            }
        }

        /// <summary>
        /// GetHbitmap creates a GDI bitmap owned by the caller; the BitmapSource keeps its own
        /// copy, so the handle and the given bitmap are released right away. Skipping DeleteObject
        /// leaks one GDI handle per call.
        /// </summary>
        private ImageSource ToImageSource(Bitmap bitmap)
        {
            IntPtr hBitmap = bitmap.GetHbitmap();

            ImageSource wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                IntPtr.Zero, System.Windows.Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            bitmap.Dispose();

            if (!DeleteObject(hBitmap))
            {
                // Win32Exception without arguments reads the error code that SetLastError on
                // DeleteObject preserves.
                throw new System.ComponentModel.Win32Exception();
            }

            return wpfBitmap;
        }


        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}
