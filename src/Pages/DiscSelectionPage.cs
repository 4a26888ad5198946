/*
 * Hands ProjectSize to a DiscSearcher each time the page becomes active and listens to its
 * DiscChanged event, which records the disc and the erase flag and turns the Next button on or
 * off. Until a disc is reported only Cancel is offered. PageValidate refuses to leave the page
 * while Disc is null, so the page cannot be passed without a disc. ProjectSize is read when the
 * page becomes active, so it must be set before then.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obrabex.Sdx.Burn;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.DemLibrary.Burn;

namespace Obrabex.Sdx.DemLibrary.Pages
{
    /// <summary>
    /// Looks for a disc with room for the package when shown, and lets the user go on once one is
    /// found. It remembers the disc, whether it must be erased first, and the verify and eject
    /// choices.
    /// </summary>
    internal class DiscSelectionPage : WizardPage
    {
        private DiscSearcher discSearcher;
        private CheckBox checkVerify;
        private CheckBox checkEject;

        public DiscSelectionPage()
        {
            InitializeComponent();
            // Subscribed once here, so the handlers stay attached however often the page is shown.
            discSearcher.DiscChanged += DiscSearcher_DiscChanged;
            PageValidate += DiscSelectionPage_PageValidate;
        }

        public long ProjectSize { get; set; }
        public DiscInRecorder Disc { get; private set; }
        public bool Erase { get; private set; }

        public bool VerifyOnCompletion
        {
            get { return checkVerify.Checked; }
        }

        public bool EjectOnCompletion
        {
            get { return checkEject.Checked; }
        }

        protected override void OnPageActive(EventArgs args)
        {
            Wizard.HeaderTitle = "Write to Disc";
            Wizard.HeaderDescription = "Insert a blank or erasable disc to write the package to";
            // Next starts off; DiscChanged turns it on only when a disc is reported.
            Wizard.SetWizardButtons(WizardButtons.Cancel);
            discSearcher.Search(ProjectSize);

            base.OnPageActive(args);
        }

        private void DiscSearcher_DiscChanged(object sender, DiscChangedEventArgs e)
        {
            Disc = e.Disc;
            Erase = e.Erase;
            // Without a wizard the buttons are left alone, but the disc and erase flag are still
            // recorded.
            if (Wizard != null)
            {
                Wizard.SetWizardButtons(Disc != null ? WizardButtons.Next | WizardButtons.Cancel : WizardButtons.Cancel);
            }
        }

        private void DiscSelectionPage_PageValidate(object sender, CancelEventArgs e)
        {
            // Cancelling validation while no disc is known keeps the wizard on this page.
            e.Cancel = Disc == null;
        }

        #region Component Designer generated code

        void InitializeComponent()
        {
            this.discSearcher = new DiscSearcher();
            this.checkVerify = new CheckBox();
            this.checkEject = new CheckBox();
            this.SuspendLayout();
            // 
            // discSearcher
            // 
            this.discSearcher.Location = new System.Drawing.Point(20, 20);
            this.discSearcher.Name = "discSearcher";
            this.discSearcher.Size = new System.Drawing.Size(530, 80);
            this.discSearcher.TabIndex = 0;
            // 
            // checkVerify
            // 
            this.checkVerify.AutoSize = true;
            this.checkVerify.Checked = true;
            this.checkVerify.Location = new System.Drawing.Point(23, 120);
            this.checkVerify.Name = "checkVerify";
            this.checkVerify.TabIndex = 1;
            this.checkVerify.Text = "Verify the disc after writing";
            // 
            // checkEject
            // 
            this.checkEject.AutoSize = true;
            this.checkEject.Location = new System.Drawing.Point(23, 145);
            this.checkEject.Name = "checkEject";
            this.checkEject.TabIndex = 2;
            this.checkEject.Text = "Eject the disc when done";
            // 
            // DiscSelectionPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.discSearcher);
            this.Controls.Add(this.checkVerify);
            this.Controls.Add(this.checkEject);
            this.Name = "DiscSelectionPage";
            this.Size = new System.Drawing.Size(570, 340);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
