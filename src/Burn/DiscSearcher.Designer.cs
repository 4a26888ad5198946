namespace Obrabex.Sdx.DemLibrary.Burn
{
	partial class DiscSearcher
	{
		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.labelTitle = new System.Windows.Forms.Label();
			this.pictureBoxDisc = new System.Windows.Forms.PictureBox();
			this.labelAdditional = new System.Windows.Forms.Label();
			this.timerRefresh = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxDisc)).BeginInit();
			this.SuspendLayout();
			// 
			// labelTitle
			// 
			this.labelTitle.AutoEllipsis = true;
			this.labelTitle.AutoSize = true;
			this.labelTitle.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelTitle.ForeColor = System.Drawing.Color.FromArgb(41, 145, 199);
			this.labelTitle.Location = new System.Drawing.Point(41, 10);
			this.labelTitle.Margin = new System.Windows.Forms.Padding(3, 32, 3, 0);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(105, 22);
			this.labelTitle.TabIndex = 57;
			this.labelTitle.Text = "Searching..";
			// 
			// pictureBoxDisc
			// 
			this.pictureBoxDisc.Location = new System.Drawing.Point(3, 3);
			this.pictureBoxDisc.Name = "pictureBoxDisc";
			this.pictureBoxDisc.Size = new System.Drawing.Size(34, 34);
			this.pictureBoxDisc.TabIndex = 56;
			this.pictureBoxDisc.TabStop = false;
			// 
			// labelAdditional
			// 
			this.labelAdditional.AutoSize = true;
			this.labelAdditional.Location = new System.Drawing.Point(3, 40);
			this.labelAdditional.Name = "labelAdditional";
			this.labelAdditional.Size = new System.Drawing.Size(0, 13);
			this.labelAdditional.TabIndex = 58;
			// 
			// timerRefresh
			// 
			this.timerRefresh.Interval = 3500;
			this.timerRefresh.Tick += new System.EventHandler(this.timerRefresh_Tick);
			// 
			// DiscSearcher
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.labelAdditional);
			this.Controls.Add(this.labelTitle);
			this.Controls.Add(this.pictureBoxDisc);
			this.Name = "DiscSearcher";
			this.Size = new System.Drawing.Size(437, 59);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxDisc)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.PictureBox pictureBoxDisc;
		private System.Windows.Forms.Label labelAdditional;
		private System.Windows.Forms.Timer timerRefresh;
	}
}
