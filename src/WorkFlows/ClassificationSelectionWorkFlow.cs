/*
 * Wraps one ClassificationSelectionPage, given the application, in a single-page workflow.
 */
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.DemLibrary.Pages;

namespace Obrabex.Sdx.DemLibrary.WorkFlows
{
    class ClassificationSelectionWorkFlow : WorkFlow
    {
        public ClassificationSelectionWorkFlow(DEMApplication application)
        {
            _page = new ClassificationSelectionPage() { Application = application };
            Elements.Add(new PageElement(_page));
        }

        public SecurityLabel Selected { get 
        { 
            // Read live from the page, so it reflects the current choice.
            return _page.Selected; 
        }}

        private readonly ClassificationSelectionPage _page ;
    }
}
