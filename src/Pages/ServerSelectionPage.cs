using System;
using System.Windows.Forms;
using Obrabex.Sdx.ClientServer.CommonData.Common;
using Obrabex.Sdx.Common;
using Obrabex.Sdx.Controls.Wizard;

namespace Obrabex.Sdx.DemLibrary.Pages
{
    /// <summary>
    /// Wizard page for picking the server to upload to, from the upload locations of the tray
    /// service's DEM policy. The first server starts selected.
    /// </summary>
    internal class ServerSelectionPage : WizardPage
    {
        private Label labelPrompt;
        private ListView listServers;
        private ColumnHeader columnName;
        private ColumnHeader columnAddress;

        /// <summary>
        /// Raised when the user double-clicks a server.
        /// </summary>
        public event EventHandler ItemDoubleClick;

        public ServerSelectionPage()
        {
            InitializeComponent();
        }

        protected override void OnPageActive(EventArgs args)
        {
            Wizard.HeaderTitle = "Upload Server";
            Wizard.HeaderDescription = "Choose the server to upload your package to";

            // Filled the first time the page is shown, so coming back to it keeps the user's
            // choice.
            if (listServers.Items.Count == 0)
            {
                LoadServers();
            }

            base.OnPageActive(args);
        }

        void LoadServers()
        {
            foreach (UploadLocation location in TrayServiceFactory.CreateService().DEMPolicy.UploadLocations)
            {
                ListViewItem item = new ListViewItem(location.Server.Name) { Tag = location };
                item.SubItems.Add(location.Server.UriString);
                listServers.Items.Add(item);
            }

            if (listServers.Items.Count > 0)
            {
                listServers.Items[0].Selected = true;
            }
        }

        void listServers_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Only a double-click on an item counts, not one on the empty part of the list.
            if (listServers.HitTest(e.Location).Item != null && ItemDoubleClick != null)
            {
                ItemDoubleClick(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The chosen location, or null when nothing is selected.
        /// </summary>
        public UploadLocation SelectedUploadLocation
        {
            get
            {
                return listServers.SelectedItems.Count > 0
                           ? (UploadLocation)listServers.SelectedItems[0].Tag
                           : null;
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            this.labelPrompt = new System.Windows.Forms.Label();
            this.listServers = new System.Windows.Forms.ListView();
            this.columnName = new System.Windows.Forms.ColumnHeader();
            this.columnAddress = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // labelPrompt
            // 
            this.labelPrompt.AutoSize = true;
            this.labelPrompt.Location = new System.Drawing.Point(40, 30);
            this.labelPrompt.Name = "labelPrompt";
            this.labelPrompt.Size = new System.Drawing.Size(200, 13);
            this.labelPrompt.TabIndex = 0;
            this.labelPrompt.Text = "&Server:";
            // 
            // listServers
            // 
            this.listServers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.listServers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnName,
            this.columnAddress});
            this.listServers.FullRowSelect = true;
            this.listServers.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listServers.HideSelection = false;
            this.listServers.Location = new System.Drawing.Point(40, 50);
            this.listServers.MultiSelect = false;
            this.listServers.Name = "listServers";
            this.listServers.Size = new System.Drawing.Size(490, 250);
            this.listServers.TabIndex = 1;
            this.listServers.UseCompatibleStateImageBehavior = false;
            this.listServers.View = System.Windows.Forms.View.Details;
            this.listServers.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listServers_MouseDoubleClick);
            // 
            // columnName
            // 
            this.columnName.Text = "Name";
            this.columnName.Width = 150;
            // 
            // columnAddress
            // 
            this.columnAddress.Text = "Address";
            this.columnAddress.Width = 315;
            // 
            // ServerSelectionPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelPrompt);
            this.Controls.Add(this.listServers);
            this.Name = "ServerSelectionPage";
            this.Size = new System.Drawing.Size(570, 340);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
