/*
 * Runs a wizard that builds a package and starts its upload to a server location: server
 * selection, upload directory, container creation, upload start, then a summary. When the
 * mechanism's Tag is a LocalUploadLocation, OnLoaded takes the location from it and the server
 * page is skipped. Otherwise the server page's validation stores the selected location. Both
 * routes fill _uploadLocation, which later steps read for the directory page, the server address
 * and the summary text.
 */
namespace Obrabex.Sdx.DemLibrary.WorkFlows
{
    using System;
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

    internal class ServerUploadLocalWorkflow : BaseServerUploadWorkflow
    {
        #region Data Members

        private readonly ServerSelectionPage _serverSelection = new ServerSelectionPage ();
        private readonly UploadLocationPage _uploadLocationPage = new UploadLocationPage ();
        /// <summary>
        /// The chosen target. It is set in OnLoaded or on server page validation, and its
        /// Server.Uri is rewritten when container creation starts.
        /// </summary>
        private UploadLocation _uploadLocation;
        #endregion
        #region Constructors

        public ServerUploadLocalWorkflow ()
        {
            var serverElement  = new PageElement (_serverSelection);
            var locationElement  = new PageElement (_uploadLocationPage);

            serverElement.BeforeActive += ServerElement_BeforeActive;
            locationElement.BeforeActive += LocationElement_BeforeActive;
            
            Elements.Add (serverElement);
            Elements.Add (locationElement);
            Elements.Add (CreateContainerTask);
            Elements.Add (_startUpload);
            Elements.Add (new PageElement (SummaryPage));

            // Double-clicking moves forward only when a server is selected, so a click on nothing
            // leaves the page in place.
            _serverSelection.ItemDoubleClick += ( o, a ) =>
                {
                    if ( _serverSelection.SelectedUploadLocation != null )
                    {
                        Wizard.ProcessNextElement ();
                    }
                };
            _serverSelection.PageValidate += ServerSelection_PageValidate;
            _uploadLocationPage.PageActive += UploadLocationPage_PageActive;
            _startUpload.BeforeActive += StartUpload_BeforeActive;

            SummaryPage.PageActive += SummaryPage_PageActive;
        }
        #endregion

        #region Methods

        private void SummaryPage_PageActive ( object sender, EventArgs e )
        {
            // Checks run in a fixed order, so a cancelled creation reports only the cancellation
            // even if an error or size problem also exists. Only a created, size-valid package
            // reaches the upload result and the outbox action.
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
                    SummaryPage.AddSummaryItem ( Resources.check1616, string.Format ( "The package upload to site {0} has started", _uploadLocation.Server.UriString ) );
                }
                else
                {
                    SummaryPage.AddSummaryItem ( Resources.error1616, "Failed to start upload" );
                    SummaryPage.AddSummaryItem ( Resources.warning1616, _startUpload.Error.Message );
                }
                // Email notification is offered for every application except PocketThis.
                SummaryPage.ShowSendEmailNotification = ( DemApplication != DEMApplication.PocketThis );
                SummaryPage.AddActionItem ( Resources.box_preferences, "View upload progress", OnOpenOutbox );
            }
        }

        private void ServerSelection_PageValidate ( object sender, System.ComponentModel.CancelEventArgs e )
        {
            // Skipped when the location came from the mechanism's Tag, so the preset location is
            // not replaced.
            if ( Project.DemMechanism.Tag is LocalUploadLocation == false )
            {
                _uploadLocation = _serverSelection.SelectedUploadLocation;
            }
        }

        private void ServerElement_BeforeActive ( object sender, System.ComponentModel.CancelEventArgs e )
        {
            if ( Project.DemMechanism.Tag is LocalUploadLocation )
            {
                e.Cancel = true;
            }
        }

        private void LocationElement_BeforeActive ( object sender, System.ComponentModel.CancelEventArgs e )
        {
            // With no location yet the page is shown; otherwise it is skipped when the location
            // does not allow choosing a directory.
            if ( _uploadLocation != null )
            {
                e.Cancel = !_uploadLocation.CanChooseUploadDirectory;
            }
        }
        protected override void OnCreationTaskComplete ( EventArgs e )
        {
            base.OnCreationTaskComplete ( e );

            // The upload step is marked cancelled when creation was cancelled or failed. It
            // receives the container file path and the target location either way.
            _startUpload.Cancelled = CreateContainerTask.Cancelled || CreateContainerTask.Error != null;
            _startUpload.MediaInfo = Project.MediaInfo;
            _startUpload.DataExchangeMechanism = Project.DemMechanism;
            _startUpload.ContainerFile = new FileInfo ( Project.ContainerSettings.FileName );
            _startUpload.UploadLocation = _uploadLocation;
        }

        private void UploadLocationPage_PageActive ( object sender, EventArgs e )
        {
            _uploadLocationPage.Populate ( _uploadLocation );
        }

        protected override void OnCreationTaskStarting ( System.ComponentModel.CancelEventArgs e )
        {
            base.OnCreationTaskStarting ( e );

            // A null or empty temp path keeps the existing FileName. Otherwise the path and label
            // are joined directly, for example tmp/ and Report give tmp/Report.switch, so the path
            // needs its trailing separator.
            string ulDirPath = CreateContainerTask.GetTempLocation ( Wizard, Project.Size );

            if ( !string.IsNullOrEmpty ( ulDirPath ) )
            {
                Project.ContainerSettings.FileName = string.Format ( CultureInfo.InvariantCulture, "{0}{1}.switch", ulDirPath, Project.ProjectLabel );
            }

            _uploadLocation.Server.Uri = new Uri ( _uploadLocation.Server.Uri, _uploadLocationPage.RemotePath );
        }

        protected override void OnLoaded ( EventArgs args )
        {
            base.OnLoaded ( args );

            if ( Project.DemMechanism.Tag is LocalUploadLocation localUploadLocation )
            {
                _uploadLocation = localUploadLocation.UploadLocation;
            }
        }
        #endregion
    }
}
