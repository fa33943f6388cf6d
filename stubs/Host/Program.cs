// The host example (the start): a stand-in for the CAFE client window. It loads the recorder
// server's data, loads every module in its folder, connects, restores the views saved at the last
// close and shows the main window.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PELMEDEX.Cafe.Library.Services;
using PELMEDEX.Recorder.Server;

namespace PELMEDEX.Cafe.Host
{
    static class Program
    {
        /// <summary>Host.exe [data file] [saved views file]; both default to files beside the program.</summary>
        [STAThread]
        static void Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string dataFile = args.Length > 0 ? args[0] : Path.Combine(folder, "recorder-data.txt");
            string stateFile = args.Length > 1 ? args[1] : Path.Combine(folder, "views.state");

            Application.EnableVisualStyles();
            RecorderServer server = RecorderServer.Load(dataFile);
            CafeHost host = new CafeHost(server, server.SessionUserId);
            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                try
                {
                    host.LoadModules(Assembly.LoadFrom(file));
                }
                catch (ReflectionTypeLoadException)
                {
                    // not a module assembly
                }
            }
            host.Start();

            MainWindow window = new MainWindow(host, stateFile);
            host.RestoreViews(stateFile);
            Application.Run(window);
        }//end of Main
    }
}
