/*
 * Shows the server of an upload location and turns the folder the user types into a path. Populate
 * fills the server labels and enables the folder box only for a non-null location; RemotePath
 * reads the box each time it is asked, so it gives whatever is typed at that moment.
 */
using System;
using System.Windows.Forms;
using Obrabex.Sdx.ClientServer.CommonData.Common;
using Obrabex.Sdx.Controls.Wizard;

namespace Obrabex.Sdx.DemLibrary.Pages
{
    /// <summary>
    /// Wizard page that shows the chosen upload server and lets the user type a folder on it.
    /// </summary>
    internal class UploadLocationPage : WizardPage
    {
        private Label labelServerCaption;
        private Label labelServerName;
        private Label labelServerAddress;
        private Label labelFolder;
        private TextBox textFolder;

        public UploadLocationPage()
        {
            InitializeComponent();
        }

        protected override void OnPageActive(EventArgs args)
        {
            Wizard.HeaderTitle = "Upload Location";
            Wizard.HeaderDescription = "Choose the folder on the server to upload your package to";

            base.OnPageActive(args);
        }

        /// <summary>
        /// Shows the location's server, or that no server is chosen when it is null.
        /// </summary>
        public void Populate(UploadLocation location)
        {
            if (location == null)
            {
                labelServerName.Text = "No server has been chosen.";
                labelServerAddress.Text = string.Empty;
            }
            else
            {
                labelServerName.Text = location.Server.Name;
                labelServerAddress.Text = location.Server.UriString;
            }
            // Without a server the folder box stays disabled, so a folder can only be typed once a
            // location is shown.
            textFolder.Enabled = location != null;
        }

        /// <summary>
        /// The typed folder as a URI path relative to the server address, e.g. "reports/2026/";
        /// empty when nothing is typed.
        /// </summary>
        public string RemotePath
        {
            get
            {
                string folder = textFolder.Text.Trim().Replace('\\', '/');
                // For example, "  reports\2026 " becomes "reports/2026" and then "reports/2026/".
                // "a/" is kept as it is, and an empty box gives an empty string rather than "/".
                return folder.Length == 0 || folder.EndsWith("/") ? folder : folder + "/";
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            this.labelServerCaption = new System.Windows.Forms.Label();
            this.labelServerName = new System.Windows.Forms.Label();
            this.labelServerAddress = new System.Windows.Forms.Label();
            this.labelFolder = new System.Windows.Forms.Label();
            this.textFolder = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // labelServerCaption
            // 
            this.labelServerCaption.AutoSize = true;
            this.labelServerCaption.Location = new System.Drawing.Point(40, 30);
            this.labelServerCaption.Name = "labelServerCaption";
            this.labelServerCaption.Size = new System.Drawing.Size(100, 13);
            this.labelServerCaption.TabIndex = 0;
            this.labelServerCaption.Text = "Server:";
            // 
            // labelServerName
            // 
            this.labelServerName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.labelServerName.AutoEllipsis = true;
            this.labelServerName.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            this.labelServerName.Location = new System.Drawing.Point(40, 50);
            this.labelServerName.Name = "labelServerName";
            this.labelServerName.Size = new System.Drawing.Size(490, 18);
            this.labelServerName.TabIndex = 1;
            this.labelServerName.UseMnemonic = false;
            // 
            // labelServerAddress
            // 
            this.labelServerAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.labelServerAddress.AutoEllipsis = true;
            this.labelServerAddress.Location = new System.Drawing.Point(40, 70);
            this.labelServerAddress.Name = "labelServerAddress";
            this.labelServerAddress.Size = new System.Drawing.Size(490, 18);
            this.labelServerAddress.TabIndex = 2;
            this.labelServerAddress.UseMnemonic = false;
            // 
            // labelFolder
            // 
            this.labelFolder.AutoSize = true;
            this.labelFolder.Location = new System.Drawing.Point(40, 110);
            this.labelFolder.Name = "labelFolder";
            this.labelFolder.Size = new System.Drawing.Size(300, 13);
            this.labelFolder.TabIndex = 3;
            this.labelFolder.Text = "&Folder on the server (leave empty for the server\'s own folder):";
            // 
            // textFolder
            // 
            this.textFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textFolder.Location = new System.Drawing.Point(40, 128);
            this.textFolder.Name = "textFolder";
            this.textFolder.Size = new System.Drawing.Size(490, 20);
            this.textFolder.TabIndex = 4;
            // 
            // UploadLocationPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelServerCaption);
            this.Controls.Add(this.labelServerName);
            this.Controls.Add(this.labelServerAddress);
            this.Controls.Add(this.labelFolder);
            this.Controls.Add(this.textFolder);
            this.Name = "UploadLocationPage";
            this.Size = new System.Drawing.Size(570, 340);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
