/*
 * Hands a unit project to the web dimensioning software and reads back its answer.
 * OpenDimensioningSoftware serializes the project with the known types given at construction and
 * uploads it to an address keyed by session, mode and manufacturer. It then blocks on a modal
 * browser window at the same address. Once that window closes, it downloads the session's XML
 * result. Upload or download failures are logged and give a null project, and valueReceived tells
 * which step failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.AHU;
using log4net;

namespace BelviLix.Plugins.ExSelectPro.ConnectionModule
{
    public class ExSelectProWebConnectorModule
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ExSelectProWebConnectorModule));

        private readonly string pluginName;
        private readonly List<Type> knownTypes;

        public ExSelectProWebConnectorModule(string pluginName, List<Type> knownTypes)
        {
            this.pluginName = pluginName;
            this.knownTypes = knownTypes;
        }

        /// <summary>
        /// Posts the project to the web application, shows it until the user closes it, then downloads the session's
        /// result. valueReceived: null when the application cannot be reached, false when there is no result.
        /// </summary>
        public AhuProject OpenDimensioningSoftware(AhuProject ahuProject, CustomerData customerData, ConnectionMode mode, out bool? valueReceived)
        {
            // The value is set to null before anything else, so a failed upload returns with this
            // value.
            valueReceived = null;
            // The mode appears by its enum name, for example mode=UpdateAhu.
            string address = string.Format("{0}?session={1}&mode={2}&manufacturer={3}",
                customerData.WebApplicationUrl, customerData.SessionGuid, mode, customerData.ManufacturerId);

            // One client serves both the upload and the later download.
            using (WebClient client = new WebClient())
            {
                try
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        // The whole project is serialized in memory first, so that UploadData can
                        // post it as a single byte array.
                        ahuProject.Save(stream, knownTypes);
                        client.UploadData(address, stream.ToArray());
                    }
                }
                catch (WebException ex)
                {
                    log.Warn("The dimensioning software could not be reached at " + address, ex);
                    return null;
                }

                // ShowDialog blocks until the user closes the window, so the download only starts
                // after the session has ended.
                ShowWebApplication(address, customerData);

                try
                {
                    // The session GUID and ".xml" are appended directly to XMLDownloadUrl, so that
                    // URL has to end where the file name begins.
                    byte[] received = client.DownloadData(customerData.XMLDownloadUrl + customerData.SessionGuid + ".xml");
                    // Only WebException is caught, so a result that cannot be deserialized throws
                    // to the caller.
                    AhuProject receivedProject = AhuProject.Load(new MemoryStream(received), knownTypes);
                    valueReceived = true;
                    return receivedProject;
                }
                catch (WebException ex)
                {
                    log.Info("The dimensioning software gave no result for session " + customerData.SessionGuid, ex);
                    valueReceived = false;
                    return null;
                }
            }
        }

        private void ShowWebApplication(string address, CustomerData customerData)
        {
            WebBrowser browser = new WebBrowser();
            Window window = new Window { Title = customerData.ModuleName + " - " + pluginName, Content = browser, Width = 1200, Height = 800 };
            browser.Navigate(address);
            // The browser lives only inside this modal window and nothing reads from it
            // afterwards.
            window.ShowDialog();
        }
    }
}
