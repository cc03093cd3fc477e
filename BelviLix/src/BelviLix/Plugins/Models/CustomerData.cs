using System;
using System.Drawing;
using System.IO;

namespace BelviLix.Plugins.Models
{
    /// <summary>
    /// The manufacturer's settings that the commands and the connection to the dimensioning software use.
    /// </summary>
    public class CustomerData
    {
        public string Customer { get; set; }
        public string ApplicationName { get; set; }
        public string ProgramFolder { get; set; }
        public string DataFolder { get; set; }
        public string MenuFile { get; set; }
        public string ManufacturerId { get; set; }
        public string ModuleName { get; set; }
        public string RegistryFolder { get; set; }
        public Bitmap Logo { get; set; }
        public string XMLDownloadUrl { get; set; }
        public string WebApplicationUrl { get; set; }
        public Guid SessionGuid { get; set; }

        /// <summary>
        /// The program folder is placed under the program files folder and the data folder, where unit families
        /// are downloaded, under the user's application data folder.
        /// </summary>
        public static CustomerData CreateCustomerData(string customer, string applicationName, string programFolder, string dataFolder, string menuFile)
        {
            return new CustomerData
            {
                Customer = customer,
                ApplicationName = applicationName,
                ProgramFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), programFolder),
                DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), dataFolder),
                MenuFile = menuFile
            };
        }

        /// <summary>
        /// The application name followed by the version of the plugin assembly.
        /// </summary>
        public string GetApplicationNameVersion()
        {
            return ApplicationName + " " + typeof(CustomerData).Assembly.GetName().Version;
        }
    }
}
