/*
 * Runs the upload wizard for a server fixed by the mechanism's configuration: upload directory,
 * container creation, upload start and summary, with no server choice. OnLoaded casts the
 * configuration to ServerUpload_DEMConfiguration, and every later step reads its UploadLocation,
 * so OnLoaded must run before any page or task becomes active. When AutoClose is set, the wizard
 * closes with OK instead of showing the summary.
 */
namespace Obrabex.Sdx.DemLibrary.WorkFlows
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;

    using Obrabex.Sdx.ClientServer.CommonData.Common;
    using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
    using Obrabex.Sdx.Common;
    using Obrabex.Sdx.Controls.Wizard;
    using Obrabex.Sdx.DemLibrary.Pages;
    using Obrabex.Sdx.DemLibrary.Properties;
    using Obrabex.Sdx.DemLibrary.Tasks;
    using Obrabex.Sdx.Project;

    internal class ServerUploadWorkflow : BaseServerUploadWorkflow
    {
        #region Data Members

        private readonly UploadLocationPage _uploadLocationPage = new UploadLocationPage ();
        /// <summary>
        /// Set by an as cast in OnLoaded, which yields null when the configuration is of another
        /// type.
        /// </summary>
        private ServerUpload_DEMConfiguration _configuration;
        #endregion
        #region Constructors

        public ServerUploadWorkflow ()
        {
            var summaryPage  = new PageElement (SummaryPage);
            var locationElement  = new PageElement (_uploadLocationPage);

            locationElement.BeforeActive += LocationElement_BeforeActive;
            
            Elements.Add (locationElement);
            Elements.Add (CreateContainerTask);
            Elements.Add (_startUpload);
            Elements.Add (summaryPage);

            _startUpload.BeforeActive += StartUpload_BeforeActive;
            _uploadLocationPage.PageActive += UploadLocationPage_PageActive;
            SummaryPage.PageActive += SummaryPage_PageActive;

            summaryPage.BeforeActive += OnBeforeSummaryPageActive;
        }


        /// <summary>
        /// Cancelling BeforeActive keeps the summary page from showing, and the wizard closes with
        /// DialogResult OK.
        /// </summary>
        private void OnBeforeSummaryPageActive ( object sender, CancelEventArgs e )
        {
            // if we are closing after upload has completed then then dont bother showing the results
            if ( AutoClose )
            {
                e.Cancel = true;
                Wizard.DialogResult = System.Windows.Forms.DialogResult.OK;
                Wizard.Close ();
            }
            
        }
        #endregion
        #region Methods

        private void SummaryPage_PageActive ( object sender, EventArgs e )
        {
            // Checks run in a fixed order: cancellation, then creation error, then the size check.
            // Only a created, size-valid package reports whether the upload started.
            if ( CreateContainerTask.Cancelled )
            {
                SummaryPage.AddSummaryItem ( Resources.error1616, "Package creation was cancelled" );
            }
            else
            if ( CreateContainerTask.Error != null )
            {
                SummaryPage.AddSummaryItem ( Resources.error1616, "Package create failed" );
                SummaryPage.AddSummaryItem ( Resources.error1616, CreateContainerTask.Error.Message );
            }
            else
            if ( !CreateContainerTask.ContainerSizeValid ) // ServerUpload does not need to create a physical container so just check for size
            {
                SummaryPage.AddSummaryItem ( Resources.error1616, "Unable to send message" );
                SummaryPage.AddSummaryItem ( Resources.error1616, "Package exceeds max upload size" );
                SummaryPage.AddActionItem ( Resources.disk_blue_edit, "Save package as file", OnSavePackage );
            }
            else
            {
                SummaryPage.AddDefaultSummaryItems ( CreateContainerTask.Duration, Project );

                if ( _startUpload.Error == null )
                {
                    SummaryPage.AddSummaryItem ( Resources.check1616, string.Format ( "The package upload to site {0} has started", _configuration.UploadLocation.Server.UriString ) );
                }
                else
                {
                    SummaryPage.AddSummaryItem ( Resources.error1616, "Failed to start upload");
                    SummaryPage.AddSummaryItem ( Resources.warning1616, _startUpload.Error.Message );
                }

                // Email notification is offered for every application except PocketThis.
                SummaryPage.ShowSendEmailNotification = ( DemApplication != DEMApplication.PocketThis );
                SummaryPage.AddActionItem ( Resources.box_preferences, "View upload progress", OnOpenOutbox );
            }
        }

        private void LocationElement_BeforeActive ( object sender, CancelEventArgs e )
        {
            // The directory page is skipped when the configured location does not allow choosing a
            // directory.
            e.Cancel = ! _configuration.UploadLocation.CanChooseUploadDirectory;
        }

        protected override void OnCreationTaskComplete ( EventArgs e )
        {
            base.OnCreationTaskComplete ( e );

            // A cancelled or failed creation marks the upload step cancelled; the file path and
            // configured location are passed either way.
            _startUpload.Cancelled = CreateContainerTask.Cancelled || CreateContainerTask.Error != null;
            _startUpload.MediaInfo = Project.MediaInfo;
            _startUpload.DataExchangeMechanism = Project.DemMechanism;
            _startUpload.ContainerFile = new FileInfo ( Project.ContainerSettings.FileName );
            _startUpload.UploadLocation = _configuration.UploadLocation;
        }

        private void UploadLocationPage_PageActive ( object sender, EventArgs e )
        {
            _uploadLocationPage.Populate ( _configuration.UploadLocation );
        }

        protected override void OnCreationTaskStarting ( CancelEventArgs e )
        {
            base.OnCreationTaskStarting ( e );

            // A null or empty temp path keeps the existing FileName. Otherwise the path and label
            // are joined directly, for example tmp/ and Report give tmp/Report.switch.
            string ulDirPath = CreateContainerTask.GetTempLocation ( Wizard, Project.Size );

            if ( !string.IsNullOrEmpty ( ulDirPath ) )
            {
                Project.ContainerSettings.FileName = string.Format ( CultureInfo.InvariantCulture, "{0}{1}.switch", ulDirPath, Project.ProjectLabel );
            }

            //
            // Check if the user has specified a subdirectory
            //
            if (_configuration.UploadLocation.CanChooseUploadDirectory)
            {
                _configuration.UploadLocation.Server.Uri = new Uri(_configuration.UploadLocation.Server.Uri, _uploadLocationPage.RemotePath);
            }
        }

        protected override void OnLoaded ( EventArgs args )
        {
            base.OnLoaded ( args );

            _configuration = Project.DemMechanism.Configuration as ServerUpload_DEMConfiguration;
        }
        #endregion
    }
}
