/*
 * Single-page workflow for choosing a DataExchangeMechanism from the given active DEMs. A double
 * click on a DEM completes the workflow at once, and SelectedDem and EnableBack read from or write
 * to the page.
 */
using System;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.DemLibrary.Pages;

namespace Obrabex.Sdx.DemLibrary.WorkFlows
{
    class DemSelectionWorkFlow : WorkFlow
    {
        private void DemDoubleClickSelection(object sender, EventArgs e)
        {
            // Completes without waiting for Finish and passes the page's event args on.
            OnComplete(e);
        }

        public DemSelectionWorkFlow(ActiveDEMInfo activeDems)
        {
            _selectionPage = new DemSelectionPage(activeDems);
            Elements.Add(new PageElement(_selectionPage));
            _selectionPage.DemDoubleClick += DemDoubleClickSelection;
        }

        public DataExchangeMechanism SelectedDem
        {
            get {
                return _selectionPage.SelectedItem;
            }
        }

        public bool EnableBack
        {
            get { return _selectionPage.EnableBack; }
            set { _selectionPage.EnableBack = value;}
        }

        private readonly DemSelectionPage _selectionPage;
    }
}
