using System.Windows.Forms;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.ClientServer.CommonData.Common;
using Obrabex.Sdx.Common;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.DemLibrary.WorkFlows;
using Obrabex.Sdx.Mail;
using Obrabex.Sdx.Project;

namespace Obrabex.Sdx.DemLibrary
{
    /// <summary>
    /// Sends a package for the desktop client: asks for its properties, resolves the delivery
    /// mechanisms that the policy allows, lets the user choose one and delivers the package by it.
    /// Each step runs in a wizard of its own; cancelling one ends the whole run. With autoClose, the
    /// delivery ends without its summary once the package is delivered.
    /// </summary>
    public static class DemWizard
    {
        public static DialogResult Send(SDXProject project, DEMApplication application, bool autoClose = false)
        {
            if (!GetProperties(project, application))
                return DialogResult.Cancel;

            ITrayServices trayServices = TrayServiceFactory.CreateService();
            var resolver = new ActiveDemResolver(trayServices.DEMPolicy, trayServices.ClassificationPolicy, project)
            {
                DemApplication = application,
                HasEmailClient = MailClient.IsInstalled
            };
            var preSelection = new PreDemSelectionWorkFlow(project, resolver);
            if (Run(preSelection) != DialogResult.OK || !preSelection.IsPackageValid || preSelection.Cancelled || preSelection.ActiveDEMInfo == null)
                return DialogResult.Cancel;

            var selection = new DemSelectionWorkFlow(preSelection.ActiveDEMInfo);
            if (Run(selection) != DialogResult.OK || selection.SelectedDem == null)
                return DialogResult.Cancel;
            project.DemMechanism = selection.SelectedDem;

            DemWizardWorkFlow delivery = CreateDeliveryWorkFlow(project.DemMechanism);
            delivery.Project = project;
            delivery.DemResolver = resolver;
            delivery.DemApplication = application;
            delivery.AutoClose = autoClose;
            return Run(delivery);
        }

        /// <summary>
        /// Puts the recipients, description and label on the project; from the e-mail client, the
        /// label alone.
        /// </summary>
        private static bool GetProperties(SDXProject project, DEMApplication application)
        {
            SecurityLabel label;
            if (application == DEMApplication.Explicit)
            {
                var classification = new ClassificationSelectionWorkFlow(application);
                if (Run(classification) != DialogResult.OK)
                    return false;
                label = classification.Selected;
            }
            else
            {
                var properties = new GetPackagePropertiesWorkFlow(project.Recipients, project.Description, project.Info.Properties.SecurityLabelId);
                if (Run(properties) != DialogResult.OK)
                    return false;
                project.Recipients = properties.Recipients;
                project.Description = properties.Description;
                label = properties.Classification;
            }

            if (label != null)
            {
                project.Info.Properties.SecurityLabelId = label.Id;
                project.Info.Properties.SecurityLabelName = label.Name;
            }
            return true;
        }

        /// <summary>
        /// The flow that delivers by the mechanism, from its tag or configuration.
        /// </summary>
        private static DemWizardWorkFlow CreateDeliveryWorkFlow(DataExchangeMechanism mechanism)
        {
            var upload = mechanism.Configuration as ServerUpload_DEMConfiguration;
            if (mechanism.Tag is LocalUploadLocation || (upload != null && upload.UploadLocation == null))
                return new ServerUploadLocalWorkflow();
            if (upload != null)
                return new ServerUploadWorkflow();
            if (mechanism.Configuration is EncryptedCD_DEMConfiguration)
                return new EncryptedDiscWorkflow();
            if (mechanism.Configuration is PlainTextEmail_DEMConfiguration)
                return new PlainTextEmailWorkFlow();
            return new EmailAttachmentWorkflow();
        }

        private static DialogResult Run(WorkFlow workFlow)
        {
            using (var wizard = new WizardForm(workFlow))
            {
                return wizard.ShowDialog();
            }
        }
    }
}
