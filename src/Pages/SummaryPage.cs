/*
 * Final wizard page that shows the outcome of package creation in two lists: a summary list of
 * image and text rows and an action list of image and link rows. AddDefaultSummaryItems reads an
 * SDXProject and adds rows for size and file count, duration, recipient access and date
 * restrictions. Through CheckBilling it can also add a credit warning and an add-credit action.
 * The email checkbox appears only when it is requested and a mailto handler is registered, and
 * SendNotification needs both. Rows build up until ClearSummary, ClearActions or ClearAll is
 * called.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Obrabex.Sdx.ClientServer.CSLib.cp.v1;
using Obrabex.Sdx.Common;
using Obrabex.Sdx.ControlsLibrary;
using Obrabex.Sdx.Controls;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.DemLibrary.Properties;
using Obrabex.Sdx.Project;
using Microsoft.Win32;

namespace Obrabex.Sdx.DemLibrary.Pages
{
    internal class SummaryPage : WizardPage
    {
        /// <summary>
        /// True only when showing was requested and a mailto handler existed at that moment.
        /// </summary>
        bool _showSendNotification;

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private SectionHeading sectionHeading1;
        private SectionHeading sectionHeading2;
        private FlowLayoutPanel flowLayoutPanel1;
        private SdxListView ActionList;
        private CheckBox CheckSendEmailNotification;
        private FlowLayoutPanel flowLayoutPanel2;
        private SdxListView SummaryList;
        public RecipientUrlControl DownloadControl;

        public SummaryPage()
        {
            InitializeComponent();

            // Hidden from the start, although the designer leaves it checked;
            // ShowSendEmailNotification decides whether it becomes visible.
            CheckSendEmailNotification.Visible = false;
        }

        protected override void OnPageActive(EventArgs args)
        {
            // As the last page it offers only Finish and turns the close button back on.
            Wizard.SetWizardButtons(WizardButtons.Finish);
            Wizard.HeaderDescription = "Review the information below and click Finish when done";
            Wizard.HeaderTitle = "Package Creation Complete";
            Wizard.HeaderImage = Resources.document_info4848;
            ((Form)Wizard).Icon = Resources.DocumentInfo;
            Wizard.EnableCloseButton(true);

            base.OnPageActive(args);
        }

        public void AddDefaultSummaryItems(TimeSpan duration, SDXProject project)
        {
            Image success = Resources.check1616;
            // The container length wins when settings exist and the length is positive; otherwise
            // the project size is used, so a length of 0 falls back to project.Size.
            long contSize = project.ContainerSettings != null && project.ContainerSettings.Length > 0 ? project.ContainerSettings.Length : project.Size;
            // The plural suffix follows FileCount: 1 gives "1 file", 3 gives "3 files".
            AddSummaryItem(success,
                           String.Format("Package {0} with {1} in {2} file{3} was created successfully",
                                         !String.IsNullOrEmpty(project.MediaLabel) ? project.MediaLabel : String.Empty,
                                         SDXProject.FormatSize(contSize),
                                         project.FileCount,
                                         project.FileCount == 1 ? string.Empty : "s"));

            // A zero duration leaves out the timing row, so callers pass TimeSpan.Zero to hide it.
            if (duration != TimeSpan.Zero)
            {
                AddSummaryItem(success, "Package creation took " + CommonToolBox.FormatTimeSpan(duration));
            }

            if (project.Recipients != null && project.Recipients.Count > 0)
            {
                // Order matters here. An anonymous filter, matched without regard to case,
                // outranks the "*@*" wildcard, which is matched exactly. Only when neither is
                // present is the plain recipient count shown.
                if (project.Recipients.Find(x => x.Filter.Equals("anonymous@user", StringComparison.CurrentCultureIgnoreCase)) != null)
                {
                    AddSummaryItem(success, "Package can be accessed by anyone");
                }
                else if (project.Recipients.Find(x => x.Filter.Equals("*@*")) != null)
                {
                    AddSummaryItem(success, "Package can be accessed by any authenticated user");
                }
                else
                {
                    AddSummaryItem(success,
                                   String.Format("Package can be accessed by {0} recipient{1}",
                                                 project.Recipients.Count,
                                                 project.Recipients.Count == 1 ? String.Empty : "s"));
                }

                // The billing check uses the full recipient count even when access is anonymous or
                // wildcard.
                CheckBilling(project.Recipients.Count);
            }

            // Either bound on its own is enough to add the restriction row.
            if (project.NotAfterUtc != null || project.NotBeforeUtc != null)
            {
                AddSummaryItem(success, "Package has date and time restrictions");
            }
        }

        public void AddSummaryItem(Image image, string text)
        {
            SummaryRow row = new SummaryRow { Image = image, Text = text };
            SummaryList.Rows.Add(row);
        }

        public void AddActionItem(Image image, string text, EventHandler clicked)
        {
            ActionRow row = new ActionRow { Image = image, Text = text };
            // The handler is attached to the row's link cell, so it runs when the link text is
            // clicked.
            row.Click += clicked;
            ActionList.Rows.Add(row);
        }

        public void ClearSummary()
        {
            SummaryList.Rows.Clear();
        }

        public void ClearActions()
        {
            ActionList.Rows.Clear();
        }

        /// <summary>
        /// Warns only for Pseudo or Prepaid billing in currency "CCC". It adds a warning row and an
        /// add-credit action when there is no balance or the balance is below the recipient count;
        /// for example, a balance of 2 with 3 recipients gives both rows.
        /// </summary>
        void CheckBilling(int recipientCount)
        {
            // A tray service is created again on every call.
            ITrayServices trayService = TrayServiceFactory.CreateService();
            BillingInfo billingInfo = trayService.Session.GetBillingInfo();

            if (billingInfo.BillingLevel == BillingLevel.Pseudo ||
                billingInfo.BillingLevel == BillingLevel.Prepaid)
            {
                if (billingInfo.CurrencyCode == "CCC")
                {
                    if (billingInfo.Balance == null ||
                        billingInfo.Balance.Value < recipientCount)
                    {
                        AddSummaryItem(Resources.warning1616,
                                       "You have insufficient credits on your account for the number of recipients defined to access your package");

                        AddActionItem(Resources.bullet_ball_yellow1616, "Add credits to your account", OnAddCredit);
                    }
                }
            }
        }

        static void OnAddCredit(object sender, EventArgs args)
        {
            // Opens the billing URL through the shell.
            Process.Start(SwitchUrlHandler.BillingURL);
        }

        /// <summary>
        /// AddDefaultSummaryItems only appends, so clear first to avoid duplicate rows when the
        /// page is filled again.
        /// </summary>
        internal void ClearAll()
        {
            ClearActions();
            ClearSummary();
        }

        #region Properties

        [Browsable(false)]
        public bool ShowSendEmailNotification
        {
            get { return _showSendNotification; }
            set
            {
                // Acts only on a change. The stored value is the request ANDed with the registry
                // check, so setting true with no handler stores false, and a later true runs the
                // check again.
                if (_showSendNotification != value)
                {
                    CheckSendEmailNotification.Visible = _showSendNotification = value && RegisteredMailToHandler;
                }
            }
        }

        public bool SendNotification
        {
            // Both conditions must hold; the checkbox starts checked, so showing it alone is
            // enough unless the user unticks it.
            get { return _showSendNotification && CheckSendEmailNotification.Checked; }
        }

        public static bool RegisteredMailToHandler
        {
            get
            {
                // Reads the default value of HKCR\mailto\shell\open\command and is true only when
                // the key exists and that value is non-empty; the key is disposed after reading.
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey("mailto\\shell\\open\\command"))
                    return key != null && !string.IsNullOrEmpty(Convert.ToString(key.GetValue(null)));
            }
        }

        # endregion

        #region Nested items

        /// <summary>
        /// Image in column 0 and plain text in column 1; rows cannot be selected.
        /// </summary>
        class SummaryRow : Row
        {
            readonly ImageCell _image = new ImageCell();
            readonly TextCell _info = new TextCell();

            public SummaryRow()
            {
                _image.ContentAlignment = ContentAlignment.MiddleCenter;

                Cells.Add(0, _image);
                Cells.Add(1, _info);

                Selectable = false;
            }

            public Image Image
            {
                get { return _image.Image; }
                set { _image.Image = value; }
            }

            public string Text
            {
                get { return _info.Text; }
                set { _info.Text = value; }
            }
        }

        /// <summary>
        /// Like SummaryRow, but column 1 is a clickable link cell.
        /// </summary>
        class ActionRow : Row
        {
            readonly ImageCell _image = new ImageCell();
            readonly LinkCell _link = new LinkCell();

            public ActionRow()
            {
                _image.ContentAlignment = ContentAlignment.MiddleCenter;

                Cells.Add(0, _image);
                Cells.Add(1, _link);

                Selectable = false;
            }

            public Image Image
            {
                get { return _image.Image; }
                set { _image.Image = value; }
            }

            public string Text
            {
                get { return _link.Text; }
                set
                {
                    _link.Text = value;
                    // The link area covers the whole text, so every character is clickable.
                    _link.LinkArea = new LinkArea(0, _link.Text.Length);
                }
            }

            public event EventHandler Click
            {
                // Subscribers are attached straight to the link cell's LinkClick.
                add { _link.LinkClick += value; }
                remove { _link.LinkClick -= value; }
            }
        }

        # endregion

        # region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container owns both list views, which are created with it, so
            // disposing it releases them.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Obrabex.Sdx.Controls.Column column1 = new Obrabex.Sdx.Controls.Column();
            Obrabex.Sdx.Controls.Column column2 = new Obrabex.Sdx.Controls.Column();
            Obrabex.Sdx.Controls.Column column3 = new Obrabex.Sdx.Controls.Column();
            Obrabex.Sdx.Controls.Column column4 = new Obrabex.Sdx.Controls.Column();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.sectionHeading1 = new Obrabex.Sdx.ControlsLibrary.SectionHeading();
            this.sectionHeading2 = new Obrabex.Sdx.ControlsLibrary.SectionHeading();
            this.CheckSendEmailNotification = new System.Windows.Forms.CheckBox();
            this.ActionList = new Obrabex.Sdx.Controls.SdxListView(this.components);
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.SummaryList = new Obrabex.Sdx.Controls.SdxListView(this.components);
            this.DownloadControl = new RecipientUrlControl();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ActionList)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SummaryList)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.sectionHeading1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.sectionHeading2, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 44.44444F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 55.55556F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(570, 340);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // sectionHeading1
            // 
            this.sectionHeading1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sectionHeading1.Location = new System.Drawing.Point(10, 13);
            this.sectionHeading1.Margin = new System.Windows.Forms.Padding(10, 3, 10, 3);
            this.sectionHeading1.Name = "sectionHeading1";
            this.sectionHeading1.SectionText = "Summary";
            this.sectionHeading1.Size = new System.Drawing.Size(550, 24);
            this.sectionHeading1.TabIndex = 0;
            // 
            // sectionHeading2
            // 
            this.sectionHeading2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sectionHeading2.Location = new System.Drawing.Point(10, 162);
            this.sectionHeading2.Margin = new System.Windows.Forms.Padding(10, 3, 10, 3);
            this.sectionHeading2.Name = "sectionHeading2";
            this.sectionHeading2.SectionText = "Action";
            this.sectionHeading2.Size = new System.Drawing.Size(550, 24);
            this.sectionHeading2.TabIndex = 1;
            // 
            // CheckSendEmailNotification
            // 
            this.CheckSendEmailNotification.AutoSize = true;
            this.CheckSendEmailNotification.Checked = true;
            this.CheckSendEmailNotification.CheckState = System.Windows.Forms.CheckState.Checked;
            this.CheckSendEmailNotification.Location = new System.Drawing.Point(83, 90);
            this.CheckSendEmailNotification.Margin = new System.Windows.Forms.Padding(83, 10, 3, 3);
            this.CheckSendEmailNotification.Name = "CheckSendEmailNotification";
            this.CheckSendEmailNotification.Size = new System.Drawing.Size(237, 17);
            this.CheckSendEmailNotification.TabIndex = 4;
            this.CheckSendEmailNotification.Text = "Send notification email to package recipients";
            this.CheckSendEmailNotification.UseVisualStyleBackColor = true;
            // 
            // ActionList
            // 
            this.ActionList.BackColor = System.Drawing.Color.Transparent;
            this.ActionList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ActionList.ColumnHeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            column1.Clickable = false;
            column1.Image = null;
            column1.MinimumWidth = 0;
            column1.Resizable = true;
            column1.Text = "Image";
            column1.Width = 20;
            column2.Clickable = false;
            column2.Image = null;
            column2.MinimumWidth = 0;
            column2.Resizable = true;
            column2.Text = "Text";
            column2.Width = 500;
            this.ActionList.Columns.Add(column1);
            this.ActionList.Columns.Add(column2);
            this.ActionList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ActionList.ItemComparer = null;
            this.ActionList.Location = new System.Drawing.Point(80, 2);
            this.ActionList.Margin = new System.Windows.Forms.Padding(80, 2, 15, 3);
            this.ActionList.MinimumSize = new System.Drawing.Size(0, 75);
            this.ActionList.MultiSelect = false;
            this.ActionList.Name = "ActionList";
            this.ActionList.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.ActionList.ShowItemToolTips = true;
            this.ActionList.Size = new System.Drawing.Size(440, 75);
            this.ActionList.TabIndex = 2;
            this.ActionList.Text = "ActionList";
            this.ActionList.VirtualListSize = 0;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.ActionList);
            this.flowLayoutPanel1.Controls.Add(this.CheckSendEmailNotification);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 192);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(564, 145);
            this.flowLayoutPanel1.TabIndex = 2;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.Controls.Add(this.SummaryList);
            this.flowLayoutPanel2.Controls.Add(this.DownloadControl);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(3, 43);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(564, 113);
            this.flowLayoutPanel2.TabIndex = 3;
            // 
            // SummaryList
            // 
            this.SummaryList.BackColor = System.Drawing.Color.White;
            this.SummaryList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.SummaryList.ColumnHeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            column3.Clickable = false;
            column3.Image = null;
            column3.MinimumWidth = 0;
            column3.Resizable = true;
            column3.Text = "Image";
            column3.Width = 20;
            column4.Clickable = false;
            column4.Image = null;
            column4.MinimumWidth = 0;
            column4.Resizable = true;
            column4.Text = "Text";
            column4.Width = 400;
            this.SummaryList.Columns.Add(column3);
            this.SummaryList.Columns.Add(column4);
            this.SummaryList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SummaryList.ItemComparer = null;
            this.SummaryList.Location = new System.Drawing.Point(80, 2);
            this.SummaryList.Margin = new System.Windows.Forms.Padding(80, 2, 15, 3);
            this.SummaryList.MinimumSize = new System.Drawing.Size(0, 80);
            this.SummaryList.MultiSelect = false;
            this.SummaryList.Name = "SummaryList";
            this.SummaryList.ShowItemToolTips = true;
            this.SummaryList.Size = new System.Drawing.Size(440, 80);
            this.SummaryList.TabIndex = 1;
            this.SummaryList.Text = "SummaryList";
            this.SummaryList.VirtualListSize = 0;
            // 
            // DownloadControl
            // 
            this.DownloadControl.AutoSize = true;
            this.DownloadControl.Location = new System.Drawing.Point(80, 88);
            this.DownloadControl.Margin = new System.Windows.Forms.Padding(80, 3, 3, 3);
            this.DownloadControl.Name = "DownloadControl";
            this.DownloadControl.Size = new System.Drawing.Size(256, 23);
            this.DownloadControl.TabIndex = 2;
            this.DownloadControl.Url = null;
            // 
            // SummaryPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SummaryPage";
            this.Size = new System.Drawing.Size(570, 340);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ActionList)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SummaryList)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
