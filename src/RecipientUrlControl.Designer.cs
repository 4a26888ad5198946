namespace Obrabex.Sdx.DemLibrary
{
  partial class RecipientUrlControl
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

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecipientUrlControl));
      this.DownloadLink = new System.Windows.Forms.LinkLabel();
      this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
      this.Icon = new System.Windows.Forms.PictureBox();
      this.CopyLinkButton = new Obrabex.Sdx.Controls.ObrabexButton();
      this.flowLayoutPanel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.Icon)).BeginInit();
      this.SuspendLayout();
      // 
      // DownloadLink
      // 
      this.DownloadLink.AutoEllipsis = true;
      this.DownloadLink.AutoSize = true;
      this.DownloadLink.LinkArea = new System.Windows.Forms.LinkArea(14, 35);
      this.DownloadLink.Location = new System.Drawing.Point(25, 5);
      this.DownloadLink.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
      this.DownloadLink.MaximumSize = new System.Drawing.Size(400, 16);
      this.DownloadLink.Name = "DownloadLink";
      this.DownloadLink.Size = new System.Drawing.Size(397, 16);
      this.DownloadLink.TabIndex = 3;
      this.DownloadLink.TabStop = true;
      this.DownloadLink.Text = "Download from https://files.example/p/dfasdfkjsadfkljsdaklfjklsdfjsdklsdfjklsd/s" +
    "dafsdfsda";
      this.DownloadLink.UseCompatibleTextRendering = true;
      this.DownloadLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.DownloadLink_LinkClicked);
      // 
      // flowLayoutPanel1
      // 
      this.flowLayoutPanel1.AutoSize = true;
      this.flowLayoutPanel1.Controls.Add(this.Icon);
      this.flowLayoutPanel1.Controls.Add(this.DownloadLink);
      this.flowLayoutPanel1.Controls.Add(this.CopyLinkButton);
      this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      this.flowLayoutPanel1.Name = "flowLayoutPanel1";
      this.flowLayoutPanel1.Size = new System.Drawing.Size(833, 347);
      this.flowLayoutPanel1.TabIndex = 4;
      // 
      // Icon
      // 
      this.Icon.Image = ((System.Drawing.Image)(resources.GetObject("Icon.Image")));
      this.Icon.Location = new System.Drawing.Point(3, 3);
      this.Icon.Name = "Icon";
      this.Icon.Size = new System.Drawing.Size(16, 16);
      this.Icon.TabIndex = 0;
      this.Icon.TabStop = false;
      // 
      // CopyLinkButton
      // 
      this.CopyLinkButton.BackColor = System.Drawing.Color.Transparent;
      this.CopyLinkButton.DialogResult = System.Windows.Forms.DialogResult.None;
      this.CopyLinkButton.Icon = null;
      this.CopyLinkButton.Location = new System.Drawing.Point(435, 0);
      this.CopyLinkButton.Margin = new System.Windows.Forms.Padding(10, 0, 3, 0);
      this.CopyLinkButton.Name = "CopyLinkButton";
      this.CopyLinkButton.ShowFocus = false;
      this.CopyLinkButton.Size = new System.Drawing.Size(132, 23);
      this.CopyLinkButton.TabIndex = 2;
      this.CopyLinkButton.Text = "Copy link to clipboard";
      this.CopyLinkButton.Theme = Obrabex.Sdx.Controls.ButtonThemes.BlueEtched;
      this.CopyLinkButton.Click += new System.EventHandler(this.CopyLinkButton_Click);
      // 
      // RecipientUrlControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.flowLayoutPanel1);
      this.Name = "RecipientUrlControl";
      this.Size = new System.Drawing.Size(833, 347);
      this.flowLayoutPanel1.ResumeLayout(false);
      this.flowLayoutPanel1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.Icon)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
    private Obrabex.Sdx.Controls.ObrabexButton CopyLinkButton;
    private System.Windows.Forms.LinkLabel DownloadLink;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
    private System.Windows.Forms.PictureBox Icon;

  }
}
