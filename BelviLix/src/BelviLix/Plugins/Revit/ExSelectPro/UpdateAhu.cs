/*
 * Command that runs the update flow on a new plugin instance. InitCommand has to run first.
 * CommandUpdateAhu then runs the update check, sends the units to the dimensioning software and
 * posts results only when some come back. Revit gets Failed and the exception text when an
 * exception escapes.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;

using AppCommon = BelviLix.Plugins.Application;
using RevitDB = Autodesk.Revit.DB;
using RevitUI = Autodesk.Revit.UI;
using ExSelectProBelviLixPlugin.RevitApplication;

namespace BelviLix.Plugins.Revit.ExSelectPro
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class UpdateAhu : IExternalCommand
    {
        public RevitUI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Stays Failed unless both calls return.
            RevitUI.Result returnValue = RevitUI.Result.Failed;

            CustomerAhuPluginApplication plugin = new CustomerAhuPluginApplication();

            try
            {
                plugin.InitCommand(commandData);
                plugin.CommandUpdateAhu();

                returnValue = RevitUI.Result.Succeeded;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                plugin.ShowException(ex, plugin.CustomerData.GetApplicationNameVersion());
            }

            return returnValue;
        }
    }
}
