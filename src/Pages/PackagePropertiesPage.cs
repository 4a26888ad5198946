/*
 * Holds the recipients, description and classification controls for a package and hands out the
 * controls themselves through its properties, so the caller fills and reads them directly.
 * RecipientTextBox turns recipients into lines of text and lines back into MediaRecipient objects.
 * ClassificationComboBox lists a policy's packager labels and reports the selected one. The
 * classification row can be hidden or shown again; when the page becomes active only the wizard
 * header is set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.Project;

namespace Obrabex.Sdx.DemLibrary.Pages
{
    /// <summary>
    /// Wizard page for the package's recipients, description and security label.
    /// </summary>
    internal class PackagePropertiesPage : WizardPage
    {
        private Label labelRecipients;
        private RecipientTextBox textRecipients;
        private Label labelDescription;
        private TextBox textDescription;
        private Label labelClassification;
        private ClassificationComboBox comboClassifications;

        public PackagePropertiesPage()
        {
            InitializeComponent();
        }

        protected override void OnPageActive(EventArgs args)
        {
            Wizard.HeaderTitle = "Package Properties";
            Wizard.HeaderDescription = "Enter who may open the package and describe its contents";

            base.OnPageActive(args);
        }

        /// <summary>
        /// Only visibility changes; the combo keeps its items and selection, so SelectedLabel can
        /// still return a label while the row is hidden.
        /// </summary>
        public void HideClassification()
        {
            labelClassification.Visible = comboClassifications.Visible = false;
        }

        public void ShowClassification()
        {
            labelClassification.Visible = comboClassifications.Visible = true;
        }

        #region Properties

        /// <summary>
        /// Returns the live control, not a copy of its text, so changes made through it show on the
        /// page.
        /// </summary>
        public RecipientTextBox Recipients
        {
            get { return textRecipients; }
        }

        public TextBox Description
        {
            get { return textDescription; }
        }

        public ClassificationComboBox Classifications
        {
            get { return comboClassifications; }
        }

        #endregion

        #region Nested controls

        /// <summary>
        /// Multi-line text box holding one recipient address per line.
        /// </summary>
        internal class RecipientTextBox : TextBox
        {
            public RecipientTextBox()
            {
                Multiline = true;
                ScrollBars = ScrollBars.Vertical;
                // With AcceptsReturn, Enter starts a new line in the box instead of pressing the
                // form's default button.
                AcceptsReturn = true;
            }

            /// <summary>
            /// Appends the recipients' addresses, one per line.
            /// </summary>
            public void AddRange(MediaRecipients recipients)
            {
                foreach (MediaRecipient recipient in recipients)
                {
                    // Text is appended to, not replaced, so earlier lines stay; each address ends
                    // with a newline, which leaves a last empty line that GetRecipients skips.
                    Text += recipient.Filter + Environment.NewLine;
                }
            }

            /// <summary>
            /// One recipient per non-blank line, trimmed.
            /// </summary>
            public IEnumerable<MediaRecipient> GetRecipients()
            {
                // Built at call time, so the result reflects the text at that moment; e.g. lines
                // "a@x", "  " and " b@y " give two recipients, "a@x" and "b@y". Duplicate lines
                // are kept.
                List<MediaRecipient> recipients = new List<MediaRecipient>();
                foreach (string line in Lines)
                {
                    string filter = line.Trim();
                    if (filter.Length > 0)
                    {
                        recipients.Add(new MediaRecipient { Filter = filter });
                    }
                }
                return recipients;
            }
        }

        /// <summary>
        /// Drop-down list of the security labels that the packager may show.
        /// </summary>
        internal class ClassificationComboBox : ComboBox
        {
            public ClassificationComboBox()
            {
                // DropDownList lets the user only pick a listed label, never type one.
                DropDownStyle = ComboBoxStyle.DropDownList;
                FormattingEnabled = true;
            }

            /// <summary>
            /// Lists the policy's packager labels and selects its default label.
            /// </summary>
            public void LoadClassifications(ClassificationPolicy policy)
            {
                // Uses the policy's packager default as the label to select.
                LoadClassifications(policy, policy.DefaultLabelId);
            }

            /// <summary>
            /// Lists the policy's packager labels and selects the one with the given id; none is
            /// selected when no listed label has it.
            /// </summary>
            public void LoadClassifications(ClassificationPolicy policy, string selectedId)
            {
                // Clearing first makes a reload replace the list and drop the previous selection.
                Items.Clear();
                foreach (SecurityLabel label in policy.Labels)
                {
                    if (label.ShowInPackager)
                    {
                        Items.Add(label);
                        // SelectedItem is set on each match, so if several listed labels share the
                        // id, the last one stays selected.
                        if (label.Id == selectedId)
                        {
                            SelectedItem = label;
                        }
                    }
                }
            }

            /// <summary>
            /// The chosen label, or null when none is selected.
            /// </summary>
            public SecurityLabel SelectedLabel
            {
                // LoadClassifications adds only SecurityLabel items, which is what this cast
                // expects.
                get { return (SecurityLabel)SelectedItem; }
            }

            protected override void OnFormat(ListControlConvertEventArgs e)
            {
                // The label's Name is shown in place of its ToString text; it is set before
                // base.OnFormat, so Format handlers see it and can still replace it.
                e.Value = ((SecurityLabel)e.ListItem).Name;
                base.OnFormat(e);
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            this.labelRecipients = new System.Windows.Forms.Label();
            this.textRecipients = new RecipientTextBox();
            this.labelDescription = new System.Windows.Forms.Label();
            this.textDescription = new System.Windows.Forms.TextBox();
            this.labelClassification = new System.Windows.Forms.Label();
            this.comboClassifications = new ClassificationComboBox();
            this.SuspendLayout();
            // 
            // labelRecipients
            // 
            this.labelRecipients.AutoSize = true;
            this.labelRecipients.Location = new System.Drawing.Point(40, 20);
            this.labelRecipients.Name = "labelRecipients";
            this.labelRecipients.Size = new System.Drawing.Size(250, 13);
            this.labelRecipients.TabIndex = 0;
            this.labelRecipients.Text = "&Recipients (one e-mail address per line):";
            // 
            // textRecipients
            // 
            this.textRecipients.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textRecipients.Location = new System.Drawing.Point(40, 38);
            this.textRecipients.Name = "textRecipients";
            this.textRecipients.Size = new System.Drawing.Size(490, 140);
            this.textRecipients.TabIndex = 1;
            // 
            // labelDescription
            // 
            this.labelDescription.AutoSize = true;
            this.labelDescription.Location = new System.Drawing.Point(40, 190);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(100, 13);
            this.labelDescription.TabIndex = 2;
            this.labelDescription.Text = "&Description:";
            // 
            // textDescription
            // 
            this.textDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textDescription.Location = new System.Drawing.Point(40, 208);
            this.textDescription.Name = "textDescription";
            this.textDescription.Size = new System.Drawing.Size(490, 20);
            this.textDescription.TabIndex = 3;
            // 
            // labelClassification
            // 
            this.labelClassification.AutoSize = true;
            this.labelClassification.Location = new System.Drawing.Point(40, 240);
            this.labelClassification.Name = "labelClassification";
            this.labelClassification.Size = new System.Drawing.Size(100, 13);
            this.labelClassification.TabIndex = 4;
            this.labelClassification.Text = "&Classification:";
            // 
            // comboClassifications
            // 
            this.comboClassifications.Location = new System.Drawing.Point(40, 258);
            this.comboClassifications.Name = "comboClassifications";
            this.comboClassifications.Size = new System.Drawing.Size(250, 21);
            this.comboClassifications.TabIndex = 5;
            // 
            // PackagePropertiesPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelRecipients);
            this.Controls.Add(this.textRecipients);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.textDescription);
            this.Controls.Add(this.labelClassification);
            this.Controls.Add(this.comboClassifications);
            this.Name = "PackagePropertiesPage";
            this.Size = new System.Drawing.Size(570, 340);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
