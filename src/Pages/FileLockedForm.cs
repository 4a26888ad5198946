/*
 * Shows the name of a locked file and writes the user's choice back into the LockedFileEventArgs
 * it was given. Each button's Click handler sets Result to Abort, Ignore or Retry, and the
 * button's DialogResult then closes the dialog. The caller reads the choice from that same args
 * object after ShowDialog returns.
 */
using System;
using System.Windows.Forms;
using Obrabex.Sdx.DemLibrary.Packagers;

namespace Obrabex.Sdx.DemLibrary.Pages
{
    /// <summary>
    /// Asks what to do about a file that another program holds locked. Every button closes the
    /// dialog with DialogResult.OK, so the caller can tell the choice apart only through
    /// args.Result; closing the window leaves Result as it was.
    /// </summary>
    internal class FileLockedForm : Form
    {
        /// <summary>
        /// Shared with the caller: setting Result here is the only way the choice gets back to it.
        /// </summary>
        private readonly LockedFileEventArgs _eventArgs;

        private System.ComponentModel.IContainer components;
        private global::Obrabex.Sdx.ControlsLibrary.DialogHeader.DialogHeader Header;
        private Label labelFileName;
        private ToolTip toolTip;
        private Obrabex.Sdx.Controls.GradientPanel obrabexGradientPanel;
        private Button buttonAbort;
        private Button buttonIgnore;
        private Button buttonRetry;

        public FileLockedForm(LockedFileEventArgs args)
        {
            InitializeComponent();

            _eventArgs = args;
            // UseMnemonic is off on this label, so an ampersand in the path is shown as itself and
            // does not mark an access key.
            labelFileName.Text = _eventArgs.FileName;
            // The tooltip repeats the full path because the label cuts long text off with an
            // ellipsis.
            toolTip.SetToolTip(labelFileName, labelFileName.Text);
        }

        private void buttonAbort_Click(object sender, EventArgs e)
        {
            // The Click handler runs before ShowDialog returns, so Result is already set when the
            // caller looks at it.
            _eventArgs.Result = LockedFileResult.Abort;
        }

        /// <summary>
        /// Leaves the file out of the package.
        /// </summary>
        private void buttonIgnore_Click(object sender, EventArgs e)
        {
            _eventArgs.Result = LockedFileResult.Ignore;
        }

        private void buttonRetry_Click(object sender, EventArgs e)
        {
            _eventArgs.Result = LockedFileResult.Retry;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the container that holds the tooltip.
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
            this.Header = new global::Obrabex.Sdx.ControlsLibrary.DialogHeader.DialogHeader();
            this.labelFileName = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.obrabexGradientPanel = new Obrabex.Sdx.Controls.GradientPanel();
            this.buttonAbort = new System.Windows.Forms.Button();
            this.buttonIgnore = new System.Windows.Forms.Button();
            this.buttonRetry = new System.Windows.Forms.Button();
            this.obrabexGradientPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // Header
            // 
            this.Header.BackColor = System.Drawing.Color.White;
            this.Header.Dock = System.Windows.Forms.DockStyle.Top;
            this.Header.HeaderDescription = "The file below is in use by another program and cannot be read.";
            this.Header.HeaderTextColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(145)))), ((int)(((byte)(199)))));
            this.Header.HeaderTitle = "File Locked";
            this.Header.Location = new System.Drawing.Point(0, 0);
            this.Header.Name = "Header";
            this.Header.Size = new System.Drawing.Size(426, 74);
            this.Header.TabIndex = 8;
            // 
            // labelFileName
            // 
            this.labelFileName.AutoEllipsis = true;
            this.labelFileName.BackColor = System.Drawing.Color.Transparent;
            this.labelFileName.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelFileName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(145)))), ((int)(((byte)(199)))));
            this.labelFileName.Location = new System.Drawing.Point(12, 91);
            this.labelFileName.Name = "labelFileName";
            this.labelFileName.Size = new System.Drawing.Size(402, 76);
            this.labelFileName.TabIndex = 9;
            this.labelFileName.UseMnemonic = false;
            // 
            // obrabexGradientPanel
            // 
            this.obrabexGradientPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(210)))), ((int)(((byte)(226)))), ((int)(((byte)(242)))));
            this.obrabexGradientPanel.Controls.Add(this.buttonAbort);
            this.obrabexGradientPanel.Controls.Add(this.buttonIgnore);
            this.obrabexGradientPanel.Controls.Add(this.buttonRetry);
            this.obrabexGradientPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.obrabexGradientPanel.Location = new System.Drawing.Point(0, 179);
            this.obrabexGradientPanel.Name = "obrabexGradientPanel";
            this.obrabexGradientPanel.Size = new System.Drawing.Size(426, 48);
            this.obrabexGradientPanel.TabIndex = 10;
            this.obrabexGradientPanel.Theme = Obrabex.Sdx.Controls.GradientThemes.BlueLight;
            // 
            // buttonAbort
            // 
            this.buttonAbort.BackColor = System.Drawing.SystemColors.Control;
            this.buttonAbort.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonAbort.Location = new System.Drawing.Point(12, 9);
            this.buttonAbort.Name = "buttonAbort";
            this.buttonAbort.Size = new System.Drawing.Size(86, 30);
            this.buttonAbort.TabIndex = 6;
            this.buttonAbort.Text = "&Abort";
            this.buttonAbort.UseVisualStyleBackColor = true;
            this.buttonAbort.Click += new System.EventHandler(this.buttonAbort_Click);
            // 
            // buttonIgnore
            // 
            this.buttonIgnore.BackColor = System.Drawing.SystemColors.Control;
            this.buttonIgnore.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonIgnore.Location = new System.Drawing.Point(236, 9);
            this.buttonIgnore.Name = "buttonIgnore";
            this.buttonIgnore.Size = new System.Drawing.Size(86, 30);
            this.buttonIgnore.TabIndex = 5;
            this.buttonIgnore.Text = "&Ignore";
            this.toolTip.SetToolTip(this.buttonIgnore, "Leave the file out of the package");
            this.buttonIgnore.UseVisualStyleBackColor = true;
            this.buttonIgnore.Click += new System.EventHandler(this.buttonIgnore_Click);
            // 
            // buttonRetry
            // 
            this.buttonRetry.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRetry.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonRetry.Location = new System.Drawing.Point(328, 9);
            this.buttonRetry.Name = "buttonRetry";
            this.buttonRetry.Size = new System.Drawing.Size(86, 30);
            this.buttonRetry.TabIndex = 4;
            this.buttonRetry.Text = "&Retry";
            this.buttonRetry.UseVisualStyleBackColor = true;
            this.buttonRetry.Click += new System.EventHandler(this.buttonRetry_Click);
            // 
            // FileLockedForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(426, 227);
            this.Controls.Add(this.Header);
            this.Controls.Add(this.obrabexGradientPanel);
            this.Controls.Add(this.labelFileName);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FileLockedForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "File Locked";
            this.obrabexGradientPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
