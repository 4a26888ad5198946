namespace Obrabex.Sdx.DemLibrary.WorkFlows
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;

    using Obrabex.Sdx.Common;
    using Obrabex.Sdx.DemLibrary.Pages;
    using Obrabex.Sdx.DemLibrary.Tasks;

    /// <summary>
    /// Base of the flows that upload a package to a server: the upload step, and the summary page,
    /// which shows the package's download address once the upload has started and, on Finish, can
    /// open a notification e-mail to the package's recipients.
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
            SummaryPage.PageValidate += SummaryPage_SendNotification;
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

        /// <summary>
        /// Leaving the summary by Finish with the notification box ticked opens a new message in
        /// the mail client to the package's plain e-mail recipients, with the mechanism's subject
        /// and plain text, which can hold the download address.
        /// </summary>
        private void SummaryPage_SendNotification ( object sender, CancelEventArgs e )
        {
            if ( !SummaryPage.SendNotification )
            {
                return;
            }

            DemTextParameters text = DemUtilities.GetDemText ( Project, TrayServiceFactory.CreateService ().DEMPolicy );
            string address = string.Format ( "mailto:{0}?subject={1}&body={2}",
                                             string.Join ( ",", Project.Recipients.GetPlainEmailList () ),
                                             Uri.EscapeDataString ( text.Subject ),
                                             Uri.EscapeDataString ( text.PlainTextMessage ) );
            if ( text.Bcc != null )
            {
                address += "&bcc=" + Uri.EscapeDataString ( text.Bcc );
            }

            try
            {
                Process.Start ( address );
            }
            catch ( Win32Exception ex )
            {
                // No mail client registered for mailto, write to trace
                Trace.WriteLine ( address + ": " + ex.Message );
            }
        }
        #endregion
    }
}
