using System;
using System.IO;
using System.Windows.Forms;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.DemLibrary;
using Obrabex.Sdx.Project;

namespace Obrabex.Sdx.DemClient
{
    /// <summary>
    /// Plays the desktop client: puts the files and folders named on the command line into a new
    /// package and sends it. --app=Explicit (or FileTransfer, Download, PocketThis) says from where;
    /// --auto-close ends the delivery without its summary.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            var application = DEMApplication.FileTransfer;
            bool autoClose = false;
            var project = new SDXProject();
            foreach (var arg in args)
            {
                if (arg.StartsWith("--app="))
                {
                    application = (DEMApplication)Enum.Parse(typeof(DEMApplication), arg.Substring(6), true);
                    continue;
                }
                if (arg == "--auto-close")
                {
                    autoClose = true;
                    continue;
                }

                string path = Path.GetFullPath(arg);
                if (Directory.Exists(path))
                {
                    foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                        project.AddFile(file, Path.GetFileName(path) + file.Substring(path.Length).Replace('\\', '/'));
                }
                else
                {
                    project.AddFile(path, Path.GetFileName(path));
                }
            }
            project.MediaLabel = project.ProjectLabel = "Package " + DateTime.Now.ToString("yyyy-MM-dd HH.mm");

            Application.EnableVisualStyles();
            DialogResult result = DemWizard.Send(project, application, autoClose);
            Console.WriteLine("The wizard ended with {0}", result);
            return result == DialogResult.OK ? 0 : 1;
        }
    }
}
