namespace Obrabex.Sdx.DemLibrary.WorkFlows
{
    using System;
    using System.ComponentModel;

    using Obrabex.Sdx.Common;
    using Obrabex.Sdx.DemLibrary.Pages;
    using Obrabex.Sdx.DemLibrary.Tasks;

    /// <summary>
    /// Base of the flows that upload a package to a server: the upload step, and the summary page,
    /// which shows the package's download address once the upload has started.
    /// </summary>
    internal abstract class BaseServerUploadWorkflow : SdxContainerCreationWorkFlowBase
    {
        #region Data Members

        protected readonly StartUploadAction _startUpload = new StartUploadAction ();
        #endregion
        #region Constructors

        protected BaseServerUploadWorkflow ()
        {
            SummaryPage = new SummaryPage ();
            SummaryPage.PageActive += SummaryPage_ShowDownloadUrl;
        }
        #endregion
        #region Properties

        public SummaryPage SummaryPage { get; private set; }
        #endregion
        #region Methods

        /// <summary>
        /// The upload is skipped when the package was not created.
        /// </summary>
        protected void StartUpload_BeforeActive ( object sender, CancelEventArgs e )
        {
            e.Cancel = _startUpload.Cancelled;
        }

        protected void OnOpenOutbox ( object sender, EventArgs e )
        {
            TrayServiceFactory.CreateService ().ShowOutbox ();
        }

        private void SummaryPage_ShowDownloadUrl ( object sender, EventArgs e )
        {
            SummaryPage.DownloadControl.Url = Project.MediaInfo.Properties.DownloadUrl;
            SummaryPage.DownloadControl.Visible = !string.IsNullOrEmpty ( SummaryPage.DownloadControl.Url );
        }
        #endregion
    }
}
