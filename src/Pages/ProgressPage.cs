using System;
using System.Windows.Forms;
using Obrabex.Sdx.Controls.Wizard;

namespace Obrabex.Sdx.DemLibrary.Pages
{
    /// <summary>
    /// Wizard page of a running task: a progress bar with the task's state, current file and
    /// further information. Tasks set these from worker threads, so every setter marshals to the UI
    /// thread.
    /// </summary>
    internal class ProgressPage : WizardPage
    {
        string _wizardTitle;
        string _wizardDescription;

        private Label labelState;
        private ProgressBar progressBar;
        private Label labelFilename;
        private Label labelInformation;

        public ProgressPage()
        {
            InitializeComponent();
        }

        protected override void OnPageActive(EventArgs args)
        {
            // A task without its own header leaves the one the workflow shows.
            if (_wizardTitle != null)
            {
                Wizard.HeaderTitle = _wizardTitle;
            }
            if (_wizardDescription != null)
            {
                Wizard.HeaderDescription = _wizardDescription;
            }

            base.OnPageActive(args);
        }

        /// <summary>
        /// Shows the dialog modally over the wizard on the UI thread and returns only once it is
        /// closed, so the caller can read what the dialog set.
        /// </summary>
        public void InvokeOnUIThread(Form dialog)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => dialog.ShowDialog(Wizard)));
            }
            else
            {
                dialog.ShowDialog(Wizard);
            }
        }

        /// <summary>
        /// Runs the action on the UI thread without waiting for it; calls keep their order.
        /// </summary>
        void RunOnUIThread(Action action)
        {
            if (InvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        #region Properties

        /// <summary>
        /// Header title shown while the page is active.
        /// </summary>
        public string WizardTitle
        {
            set { _wizardTitle = value; }
        }

        /// <summary>
        /// Header description shown while the page is active.
        /// </summary>
        public string WizardDescription
        {
            set { _wizardDescription = value; }
        }

        public ProgressBarStyle ProgressBarStyle
        {
            set { RunOnUIThread(() => progressBar.Style = value); }
        }

        /// <summary>
        /// Progress in percent. It sets the bar's range to 0-100, so it drives the same bar as
        /// ProgressBar.Value.
        /// </summary>
        public int Progress
        {
            set
            {
                RunOnUIThread(() =>
                {
                    progressBar.Maximum = 100;
                    // Copied bytes can run past the counted total, which would give more than 100.
                    progressBar.Value = Math.Max(0, Math.Min(100, value));
                });
            }
        }

        public string State
        {
            set { RunOnUIThread(() => labelState.Text = value); }
        }

        public string Filename
        {
            set { RunOnUIThread(() => labelFilename.Text = value); }
        }

        public string Information
        {
            set { RunOnUIThread(() => labelInformation.Text = value); }
        }

        /// <summary>
        /// The bar itself, for callers that set its range and value directly; use it on the UI
        /// thread only.
        /// </summary>
        public ProgressBar ProgressBar
        {
            get { return progressBar; }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            this.labelState = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.labelFilename = new System.Windows.Forms.Label();
            this.labelInformation = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelState
            // 
            this.labelState.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.labelState.AutoEllipsis = true;
            this.labelState.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            this.labelState.Location = new System.Drawing.Point(40, 60);
            this.labelState.Name = "labelState";
            this.labelState.Size = new System.Drawing.Size(490, 20);
            this.labelState.TabIndex = 0;
            this.labelState.UseMnemonic = false;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(40, 85);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(490, 22);
            this.progressBar.TabIndex = 1;
            // 
            // labelFilename
            // 
            this.labelFilename.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.labelFilename.AutoEllipsis = true;
            this.labelFilename.Location = new System.Drawing.Point(40, 115);
            this.labelFilename.Name = "labelFilename";
            this.labelFilename.Size = new System.Drawing.Size(490, 20);
            this.labelFilename.TabIndex = 2;
            this.labelFilename.UseMnemonic = false;
            // 
            // labelInformation
            // 
            this.labelInformation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInformation.Location = new System.Drawing.Point(40, 150);
            this.labelInformation.Name = "labelInformation";
            this.labelInformation.Size = new System.Drawing.Size(490, 40);
            this.labelInformation.TabIndex = 3;
            this.labelInformation.UseMnemonic = false;
            // 
            // ProgressPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelState);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.labelFilename);
            this.Controls.Add(this.labelInformation);
            this.Name = "ProgressPage";
            this.Size = new System.Drawing.Size(570, 340);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
