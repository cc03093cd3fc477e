// Stand-in for PluginUpdater.exe, the manufacturer's updater that the plugin runs from its own folder. Its exit code
// is the number of pending updates for the product named by its first argument, read from updates.txt beside it
// (one "product version" a line); with no such file there are none.
using System;
using System.IO;
using System.Linq;

public static class Program
{
    public static int Main(string[] args)
    {
        string updates = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "updates.txt");
        return File.Exists(updates) ? File.ReadAllLines(updates).Count(line => line.Split(' ')[0] == args[0]) : 0;
    }
}
