using System.IO;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.Project;

namespace Obrabex.Sdx.DemLibrary.WorkFlows
{
    /// <summary>
    /// Base of the flows that deliver a package by one mechanism. The caller sets the project, the
    /// resolver that chose the mechanism and the application before the wizard runs it.
    /// </summary>
    internal abstract class DemWizardWorkFlow : WorkFlow
    {
        public SDXProject Project { get; set; }

        public IActiveDemResolver DemResolver { get; set; }

        public DEMApplication DemApplication { get; set; }

        /// <summary>
        /// Close the wizard once the package is delivered, without a summary.
        /// </summary>
        public bool AutoClose { get; set; }

        /// <summary>
        /// Removes the container file.
        /// </summary>
        protected void DeleteContainerFile()
        {
            if (File.Exists(Project.ContainerSettings.FileName))
            {
                File.Delete(Project.ContainerSettings.FileName);
            }
        }
    }
}
