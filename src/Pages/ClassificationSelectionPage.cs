using System;
using System.Windows.Forms;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.Common;
using Obrabex.Sdx.Controls.Wizard;

namespace Obrabex.Sdx.DemLibrary.Pages
{
    /// <summary>
    /// Wizard page for picking a security label. Each time it is shown it lists the labels of the
    /// tray service's classification policy that the application may show, with the policy's
    /// default for that application selected.
    /// </summary>
    internal class ClassificationSelectionPage : WizardPage
    {
        private Label labelPrompt;
        private ListBox listLabels;

        public ClassificationSelectionPage()
        {
            InitializeComponent();
        }

        protected override void OnPageActive(EventArgs args)
        {
            Wizard.HeaderTitle = "Package Classification";
            Wizard.HeaderDescription = "Choose the security label for your package";
            LoadLabels();

            base.OnPageActive(args);
        }

        /// <summary>
        /// The e-mail client (Explicit) has its own label visibility and default; every other
        /// application uses the packager's.
        /// </summary>
        void LoadLabels()
        {
            ClassificationPolicy policy = TrayServiceFactory.CreateService().ClassificationPolicy;
            bool emailClient = Application == DEMApplication.Explicit;
            string defaultId = emailClient ? policy.DefaultEmailLabelId : policy.DefaultLabelId;

            listLabels.Items.Clear();
            foreach (SecurityLabel label in policy.Labels)
            {
                if (emailClient ? label.ShowInEmailClient : label.ShowInPackager)
                {
                    listLabels.Items.Add(label);
                    if (label.Id == defaultId)
                    {
                        listLabels.SelectedItem = label;
                    }
                }
            }
        }

        void listLabels_Format(object sender, ListControlConvertEventArgs e)
        {
            e.Value = ((SecurityLabel)e.ListItem).Name;
        }

        #region Properties

        /// <summary>
        /// The application the label is for; it decides which labels are listed and which is the
        /// default.
        /// </summary>
        public DEMApplication Application { get; set; }

        /// <summary>
        /// The chosen label, or null when none is selected.
        /// </summary>
        public SecurityLabel Selected
        {
            get { return (SecurityLabel)listLabels.SelectedItem; }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            this.labelPrompt = new System.Windows.Forms.Label();
            this.listLabels = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // labelPrompt
            // 
            this.labelPrompt.AutoSize = true;
            this.labelPrompt.Location = new System.Drawing.Point(40, 30);
            this.labelPrompt.Name = "labelPrompt";
            this.labelPrompt.Size = new System.Drawing.Size(200, 13);
            this.labelPrompt.TabIndex = 0;
            this.labelPrompt.Text = "&Security label:";
            // 
            // listLabels
            // 
            this.listLabels.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.listLabels.FormattingEnabled = true;
            this.listLabels.IntegralHeight = false;
            this.listLabels.Location = new System.Drawing.Point(40, 50);
            this.listLabels.Name = "listLabels";
            this.listLabels.Size = new System.Drawing.Size(490, 250);
            this.listLabels.TabIndex = 1;
            this.listLabels.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.listLabels_Format);
            // 
            // ClassificationSelectionPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelPrompt);
            this.Controls.Add(this.listLabels);
            this.Name = "ClassificationSelectionPage";
            this.Size = new System.Drawing.Size(570, 340);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
