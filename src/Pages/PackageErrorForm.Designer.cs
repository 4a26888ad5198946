namespace Obrabex.Sdx.DemLibrary.Pages
{
  partial class PackageErrorForm
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackageErrorForm));
      this.labelFileName = new System.Windows.Forms.Label();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.Header = new global::Obrabex.Sdx.ControlsLibrary.DialogHeader.DialogHeader();
      this.obrabexGradientPanel = new Obrabex.Sdx.Controls.GradientPanel();
      this.buttonAbort = new System.Windows.Forms.Button();
      this.buttonSkip = new System.Windows.Forms.Button();
      this.buttonRetry = new System.Windows.Forms.Button();
      this.buttonSkipAll = new System.Windows.Forms.Button();
      this.obrabexGradientPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // labelFileName
      // 
      this.labelFileName.AutoEllipsis = true;
      this.labelFileName.BackColor = System.Drawing.Color.Transparent;
      this.labelFileName.Font = new System.Drawing.Font("Arial", 8.25F);
      this.labelFileName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(145)))), ((int)(((byte)(199)))));
      this.labelFileName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.labelFileName.Location = new System.Drawing.Point(12, 91);
      this.labelFileName.Name = "labelFileName";
      this.labelFileName.Size = new System.Drawing.Size(402, 76);
      this.labelFileName.TabIndex = 9;
      this.labelFileName.Text = "C:\\testfile\\test.exe";
      // 
      // Header
      // 
      this.Header.BackColor = System.Drawing.Color.White;
      this.Header.Dock = System.Windows.Forms.DockStyle.Top;
      this.Header.HeaderDescription = "Obrabex Switch has encountered a problem with a file.";
      this.Header.HeaderImage = ((System.Drawing.Image)(resources.GetObject("Header.HeaderImage")));
      this.Header.HeaderTextColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(145)))), ((int)(((byte)(199)))));
      this.Header.HeaderTitle = "File Error";
      this.Header.Location = new System.Drawing.Point(0, 0);
      this.Header.Name = "Header";
      this.Header.Size = new System.Drawing.Size(426, 74);
      this.Header.TabIndex = 8;
      // 
      // obrabexGradientPanel
      // 
      this.obrabexGradientPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(210)))), ((int)(((byte)(226)))), ((int)(((byte)(242)))));
      this.obrabexGradientPanel.Controls.Add(this.buttonSkipAll);
      this.obrabexGradientPanel.Controls.Add(this.buttonAbort);
      this.obrabexGradientPanel.Controls.Add(this.buttonSkip);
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
      this.buttonAbort.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.buttonAbort.Location = new System.Drawing.Point(12, 9);
      this.buttonAbort.Name = "buttonAbort";
      this.buttonAbort.Size = new System.Drawing.Size(86, 30);
      this.buttonAbort.TabIndex = 6;
      this.buttonAbort.Text = "&Abort";
      this.buttonAbort.UseVisualStyleBackColor = true;
      this.buttonAbort.Click += new System.EventHandler(this.buttonAbort_Click);
      // 
      // buttonSkip
      // 
      this.buttonSkip.BackColor = System.Drawing.SystemColors.Control;
      this.buttonSkip.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonSkip.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.buttonSkip.Location = new System.Drawing.Point(236, 9);
      this.buttonSkip.Name = "buttonSkip";
      this.buttonSkip.Size = new System.Drawing.Size(86, 30);
      this.buttonSkip.TabIndex = 4;
      this.buttonSkip.Text = "&Skip";
      this.buttonSkip.UseVisualStyleBackColor = true;
      this.buttonSkip.Click += new System.EventHandler(this.buttonSkip_Click);
      // 
      // buttonRetry
      // 
      this.buttonRetry.BackColor = System.Drawing.SystemColors.Control;
      this.buttonRetry.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonRetry.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.buttonRetry.Location = new System.Drawing.Point(328, 9);
      this.buttonRetry.Name = "buttonRetry";
      this.buttonRetry.Size = new System.Drawing.Size(86, 30);
      this.buttonRetry.TabIndex = 5;
      this.buttonRetry.Text = "&Retry";
      this.buttonRetry.UseVisualStyleBackColor = true;
      this.buttonRetry.Click += new System.EventHandler(this.buttonRetry_Click);
      // 
      // buttonSkipAll
      // 
      this.buttonSkipAll.BackColor = System.Drawing.SystemColors.Control;
      this.buttonSkipAll.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonSkipAll.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.buttonSkipAll.Location = new System.Drawing.Point(144, 9);
      this.buttonSkipAll.Name = "buttonSkipAll";
      this.buttonSkipAll.Size = new System.Drawing.Size(86, 30);
      this.buttonSkipAll.TabIndex = 7;
      this.buttonSkipAll.Text = "&Skip All";
      this.buttonSkipAll.UseVisualStyleBackColor = true;
      this.buttonSkipAll.Click += new System.EventHandler(this.buttonSkipAll_Click);
      // 
      // PackageErrorForm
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
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "PackageErrorForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "File Error";
      this.obrabexGradientPanel.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Button buttonSkip;
    private global::Obrabex.Sdx.ControlsLibrary.DialogHeader.DialogHeader Header;
    private System.Windows.Forms.Button buttonRetry;
    private Obrabex.Sdx.Controls.GradientPanel obrabexGradientPanel;
    private System.Windows.Forms.Label labelFileName;
    private System.Windows.Forms.Button buttonAbort;
    private System.Windows.Forms.ToolTip toolTip;
    private System.Windows.Forms.Button buttonSkipAll;
  }
}
