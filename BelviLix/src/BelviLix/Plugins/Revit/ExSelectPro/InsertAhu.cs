/*
 * Command that runs the insert flow. InitCommand binds Revit's command data to a new plugin
 * instance, then CommandInsertAhu asks for ductwork, opens the dimensioning software and installs
 * what comes back. Failed, with the exception text in message, is returned only when an exception
 * leaves those calls.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using ExSelectProBelviLixPlugin.RevitApplication;

namespace BelviLix.Plugins.Revit.ExSelectPro
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class InsertAhu : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Result returnValue = Result.Failed;

            CustomerAhuPluginApplication plugin = new CustomerAhuPluginApplication();

            try
            {
                plugin.InitCommand(commandData);
                plugin.CommandInsertAhu();

                returnValue = Result.Succeeded;
            }
            catch (System.Exception ex)
            {
                message = ex.Message;
                plugin.ShowException(ex, plugin.CustomerData.GetApplicationNameVersion());
            }

            return returnValue;
        }
    }
}
