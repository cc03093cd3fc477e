using System.Diagnostics;
using System.IO;

namespace BelviLix.Plugins
{
    /// <summary>
    /// Runs the plugin updater, whose exit code is the number of pending updates of the product.
    /// </summary>
    public class Updater
    {
        private readonly string updaterPath;
        private readonly string product;
        private readonly string pluginName;
        private readonly string registrySubKey;
        private readonly bool enabled;

        public Updater(string updaterPath, string product, string pluginName, string registrySubKey, bool enabled)
        {
            this.updaterPath = updaterPath;
            this.product = product;
            this.pluginName = pluginName;
            this.registrySubKey = registrySubKey;
            this.enabled = enabled;
        }

        /// <summary>
        /// Runs the updater with the product, plugin name and registry subkey, silently unless showDialog, waits for
        /// it and returns the number of pending updates: 0 when disabled or when the updater is not installed.
        /// </summary>
        public int Check(bool showDialog = true)
        {
            if (!enabled || !File.Exists(updaterPath))
                return 0;

            string arguments = string.Format("{0} \"{1}\" {2}{3}", product, pluginName, registrySubKey, showDialog ? "" : " /silent");
            using (Process process = Process.Start(updaterPath, arguments))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
