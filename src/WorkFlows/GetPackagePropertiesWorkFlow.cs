/*
 * Single-page workflow that collects package recipients, a description and a classification. The
 * constructor fills the page with the given recipients and description, then loads classifications
 * from the tray service's policy, hiding that section when there is no policy. The results are
 * read back from the page through the properties.
 */
using System;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.ClientServer.CSLib.cp.v1;
using Obrabex.Sdx.Common;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.Project;
using Obrabex.Sdx.DemLibrary.Pages;

namespace Obrabex.Sdx.DemLibrary.WorkFlows
{
    class GetPackagePropertiesWorkFlow : WorkFlow
    {
        public GetPackagePropertiesWorkFlow(MediaRecipients recipients, string description, string selectedlabelId)
        {
            _page = new PackagePropertiesPage();
            Elements.Add(new PageElement(_page));
            // The page must be created before this call, because the loading writes to it.
            LoadClassifications(selectedlabelId);
            _page.Recipients.AddRange(recipients);
            _page.Description.Text = description;
        }

        private void LoadClassifications(string selectedId)
        {
            ITrayServices trayServices = TrayServiceFactory.CreateService();
            _classificationPolicy = trayServices.ClassificationPolicy;

            if (_classificationPolicy == null) // No policy, hide the controls
            {
                _page.HideClassification(); 
            }
            else
            {
                _page.ShowClassification();
                // A non-empty id is passed to the two-argument overload; a null or empty id uses
                // the policy-only form.
                if (!string.IsNullOrEmpty(selectedId))
                {
                     _page.Classifications.LoadClassifications(_classificationPolicy, selectedId);
                }
                else
                {
                    _page.Classifications.LoadClassifications(_classificationPolicy);
                }
				
				// If no classifications are normally available, don't allow the selection to be changed
                if (_page.Classifications.Items.Count < 1)
                {
                    _page.Classifications.Enabled = false; 
                }
            	else
            	{
            		_page.Classifications.Enabled = true;
            	}
            }
        }

        public MediaRecipients Recipients
        {
            get
            {
                // A new collection is built on every read from the page's current recipients.
                MediaRecipients recipients = new MediaRecipients();
                recipients.AddRange(_page.Recipients.GetRecipients());
                return recipients;
            }
        }

        public string Description
        {
            get { return _page.Description.Text; }
        }


        public SecurityLabel Classification
        {
            get { return _page.Classifications.SelectedLabel; }
        }

        private ClassificationPolicy _classificationPolicy;

        private readonly PackagePropertiesPage _page;
    }
}
