/*
 * Fills a list view from the mechanisms of an ActiveDEMInfo once, in the constructor, and keeps
 * each mechanism in its row's Tag so SelectedItem can hand back the object itself rather than find
 * it by name. Each time the page becomes active it sets the wizard header and its buttons. A
 * double-click on a row raises DemDoubleClick, which lets the page's owner treat it as a choice.
 * An empty mechanism list gives an empty page on which SelectedItem stays null.
 */
using System;
using System.Windows.Forms;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.Controls.Wizard;

namespace Obrabex.Sdx.DemLibrary.Pages
{
    /// <summary>
    /// Wizard page for picking how a package is delivered: lists the active mechanisms with their
    /// descriptions, the first one selected.
    /// </summary>
    internal class DemSelectionPage : WizardPage
    {
        private Label labelPrompt;
        private ListView listMechanisms;
        private ColumnHeader columnName;
        private ColumnHeader columnDescription;

        /// <summary>
        /// Raised when the user double-clicks a mechanism.
        /// </summary>
        public event EventHandler DemDoubleClick;

        public DemSelectionPage(ActiveDEMInfo activeDems)
        {
            InitializeComponent();

            // Rows keep the order of activeDems.Mechanisms, and the Tag holds the mechanism that
            // SelectedItem casts back.
            foreach (DataExchangeMechanism mechanism in activeDems.Mechanisms)
            {
                ListViewItem item = new ListViewItem(mechanism.Name) { Tag = mechanism };
                // The description fills the second column; the item's own text, the name, fills
                // the first.
                item.SubItems.Add(mechanism.Description);
                listMechanisms.Items.Add(item);
            }

            // With no mechanisms nothing is selected, so SelectedItem returns null until the list
            // has rows.
            if (listMechanisms.Items.Count > 0)
            {
                // Selecting the first row means SelectedItem returns the first mechanism unless
                // the user picks another.
                listMechanisms.Items[0].Selected = true;
            }
        }

        protected override void OnPageActive(EventArgs args)
        {
            // Next and Cancel are always offered; Back is added only when EnableBack is true.
            WizardButtons buttons = WizardButtons.Next | WizardButtons.Cancel;
            if (EnableBack)
            {
                buttons |= WizardButtons.Back;
            }
            Wizard.SetWizardButtons(buttons);
            Wizard.HeaderTitle = "Delivery Method";
            Wizard.HeaderDescription = "Choose how your package is delivered";

            base.OnPageActive(args);
        }

        void listMechanisms_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Only a double-click on an item counts, not one on the empty part of the list.
            if (listMechanisms.HitTest(e.Location).Item != null && DemDoubleClick != null)
            {
                DemDoubleClick(this, EventArgs.Empty);
            }
        }

        #region Properties

        /// <summary>
        /// The chosen mechanism, or null when the user has cleared the selection.
        /// </summary>
        public DataExchangeMechanism SelectedItem
        {
            get
            {
                // MultiSelect is off, so at most one item is selected and index 0 is that item.
                return listMechanisms.SelectedItems.Count > 0
                           ? (DataExchangeMechanism)listMechanisms.SelectedItems[0].Tag
                           : null;
            }
        }

        /// <summary>
        /// Whether the Back button is offered; true unless set otherwise.
        /// </summary>
        public bool EnableBack { get; set; }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            this.labelPrompt = new System.Windows.Forms.Label();
            this.listMechanisms = new System.Windows.Forms.ListView();
            this.columnName = new System.Windows.Forms.ColumnHeader();
            this.columnDescription = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // labelPrompt
            // 
            this.labelPrompt.AutoSize = true;
            this.labelPrompt.Location = new System.Drawing.Point(40, 30);
            this.labelPrompt.Name = "labelPrompt";
            this.labelPrompt.Size = new System.Drawing.Size(200, 13);
            this.labelPrompt.TabIndex = 0;
            this.labelPrompt.Text = "&Delivery method:";
            // 
            // listMechanisms
            // 
            this.listMechanisms.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.listMechanisms.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnName,
            this.columnDescription});
            this.listMechanisms.FullRowSelect = true;
            this.listMechanisms.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listMechanisms.HideSelection = false;
            this.listMechanisms.Location = new System.Drawing.Point(40, 50);
            this.listMechanisms.MultiSelect = false;
            this.listMechanisms.Name = "listMechanisms";
            this.listMechanisms.Size = new System.Drawing.Size(490, 250);
            this.listMechanisms.TabIndex = 1;
            this.listMechanisms.UseCompatibleStateImageBehavior = false;
            this.listMechanisms.View = System.Windows.Forms.View.Details;
            this.listMechanisms.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listMechanisms_MouseDoubleClick);
            // 
            // columnName
            // 
            this.columnName.Text = "Name";
            this.columnName.Width = 150;
            // 
            // columnDescription
            // 
            this.columnDescription.Text = "Description";
            this.columnDescription.Width = 315;
            // 
            // DemSelectionPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelPrompt);
            this.Controls.Add(this.listMechanisms);
            this.Name = "DemSelectionPage";
            this.Size = new System.Drawing.Size(570, 340);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
